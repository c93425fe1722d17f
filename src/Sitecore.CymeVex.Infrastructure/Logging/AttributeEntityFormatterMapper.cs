/*
 * Picks an IEntityFormatter for a given entity type. Formatter types are found once per process by
 * loading the assemblies listed in LoggingConfiguration and collecting every type assignable to
 * IEntityFormatter. A type matches when its FormatterForAttribute names the entity type or a base
 * of it. The chosen formatter, or a DefaultEntityFormatter when nothing matches, is stored in the
 * formatter cache under the requested type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Sitecore.Configuration;
using Sitecore.CymeVex.Infrastructure.Configuration.Model;
using Sitecore.CymeVex.Infrastructure.Configuration.Model.Logging;
using Sitecore.CymeVex.Infrastructure.Logging.Formatters;
using Sitecore.Reflection;

namespace Sitecore.CymeVex.Infrastructure.Logging
{
	public class AttributeEntityFormatterMapper : IEntityFormatterMapper
	{
		/// <summary>
		/// Static, so all instances share the scanned list, which is built once and not rebuilt for
		/// the life of the process.
		/// </summary>
		private static List<Type> entityFormatterTypesList;
		private readonly IEntityFormatterCache cache;

		private static object sync = new object();

		public AttributeEntityFormatterMapper()
			: this(new EntityFormatterCache())
		{
		}

		public AttributeEntityFormatterMapper(IEntityFormatterCache cache)
		{
			this.cache = cache;
		}

		protected List<Type> EntityFormatterTypesCache
		{
			get
			{
				// Double-checked locking: the outer test skips the lock once the list exists, and
				// the inner test stops a thread that waited on the lock from scanning again.
				if (AttributeEntityFormatterMapper.entityFormatterTypesList == null)
				{
					lock (sync)
					{
						if (AttributeEntityFormatterMapper.entityFormatterTypesList == null)
						{
							var entityFormatterTypes = new List<Type>();

							// Reading configuration here goes through ExecutingContext.Current, so
							// the first lookup also loads and caches LoggingConfiguration.
							var loggingSettings = ExecutingContext.Current.Configuration.Get<LoggingConfiguration>();
                            if (!loggingSettings.IsEmpty)
							{
                                foreach (var assemblySettings in loggingSettings.EntityFormatterAssemblies
									.Where(a => !string.IsNullOrEmpty(a.Name)))
								{
									var assembly = ReflectionUtil.LoadAssembly(assemblySettings.Name);

									if (assembly != null)
									{
										entityFormatterTypes.AddRange(
											assembly.GetTypes().Where(x => typeof(IEntityFormatter).IsAssignableFrom(x)));
									}
								}
							}

							// The list is assigned only after it is complete, so readers outside
							// the lock never see it half built. An empty configuration still
							// stores an empty list, after which every lookup falls back to the
							// default formatter.
							AttributeEntityFormatterMapper.entityFormatterTypesList = entityFormatterTypes;
						}
					}
				}

				return AttributeEntityFormatterMapper.entityFormatterTypesList;
			}
		}

		public IEntityFormatter GetEntityFormatter(Type type)
		{
			if (this.cache.Exists(type))
			{
				// try to get the formatter instance from the dictionary
				return this.cache.Get(type);
			}

			IEntityFormatter entityFormatter;

			// The first match in scan order wins. If one assembly has formatters for both object
			// and User, a User entity gets whichever comes first in assembly and type order, not
			// the closer one.
			var returnedType = this.EntityFormatterTypesCache.FirstOrDefault(x =>
			{
				var attribute = Attribute.GetCustomAttribute(x, typeof(FormatterForAttribute));
				return attribute != null && ((FormatterForAttribute)attribute).EntityType.IsAssignableFrom(type);
			});

			if (returnedType != null)
			{
				entityFormatter = (IEntityFormatter)ReflectionUtil.CreateObject(returnedType);
			}
			else
			{
				entityFormatter = new DefaultEntityFormatter();
			}

			// The fallback is cached too, so a type with no formatter is searched for only once.
			this.cache.Set(type, entityFormatter);
			return entityFormatter;
		}
	}
}
