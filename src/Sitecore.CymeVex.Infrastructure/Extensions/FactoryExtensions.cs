/*
 * Resolves a service by interface type through ConfigurationMappings. It throws ArgumentException
 * for unmapped types and passes assert on to the factory's CreateObject.
 */
using System;
using Sitecore.Abstractions;
using Sitecore.CymeVex.Infrastructure.Configuration;

namespace Sitecore.CymeVex.Infrastructure.Extensions
{
	public static class FactoryExtensions
	{
		public static T Get<T>(this IFactory factory, bool assert = true)
		{
			if (!ConfigurationMappings.Mappings.ContainsKey(typeof(T)))
			{
				throw new ArgumentException(string.Format("There is no mapping for the {0} type.", typeof(T).FullName));
			}

			return (T)factory.CreateObject(ConfigurationMappings.Mappings[typeof(T)], assert);
		}
	}
}
