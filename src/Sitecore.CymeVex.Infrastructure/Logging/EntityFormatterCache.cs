/*
 * Thread-safe map from entity type to its formatter. The dictionary is static, so every
 * EntityFormatterCache instance shares the same entries for the process.
 */
using System;
using System.Collections.Concurrent;

namespace Sitecore.CymeVex.Infrastructure.Logging
{
	public class EntityFormatterCache : IEntityFormatterCache
	{
		private static readonly ConcurrentDictionary<Type, IEntityFormatter> dictionary;

		static EntityFormatterCache()
		{
			dictionary = new ConcurrentDictionary<Type, IEntityFormatter>();
		}

		public IEntityFormatter Get(Type type)
		{
			IEntityFormatter result;

			// Returns null for an unknown type; use Exists to tell a miss apart.
			dictionary.TryGetValue(type, out result);

			return result;
		}

		public void Set(Type type, IEntityFormatter entityFormatter)
		{
			// Replaces any formatter already stored for the type.
			dictionary.AddOrUpdate(type, entityFormatter, (t, formatter) => entityFormatter);
		}

		public bool Exists(Type type)
		{
			IEntityFormatter result;
			return dictionary.TryGetValue(type, out result);
		}
	}
}
