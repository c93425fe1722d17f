/*
 * Keeps loaded configuration objects in the process-wide MemoryCache, keyed by the full name of
 * their runtime type, so each ConfigurationData subclass has at most one cached entry. Entries
 * expire after ten minutes without access.
 */
using System;
using System.Runtime.Caching;
using Sitecore.CymeVex.Infrastructure.Configuration.Model;

namespace Sitecore.CymeVex.Infrastructure.Configuration
{
	public class ConfigurationCache : IConfigurationCache
	{
		public ConfigurationCache()
		{
			this.Cache = MemoryCache.Default;
		}

		protected ObjectCache Cache { get; set; }

		private readonly TimeSpan slidingExpiration = new TimeSpan(0, 10, 0);

		public T Get<T>() where T : ConfigurationData
		{
			// Set keys by the runtime type, so a Get with a base type such as ConfigurationData
			// finds nothing and returns null.
			return this.Cache.Get(typeof(T).FullName) as T;
		}

		public void Set(ConfigurationData data)
		{
			var policy = new CacheItemPolicy { SlidingExpiration = this.slidingExpiration };
			this.Cache.Set(data.GetType().FullName, data, policy);
		}

		public bool Exists<T>() where T : ConfigurationData
		{
			return this.Cache.Contains(typeof (T).FullName);
		}
	}
}
