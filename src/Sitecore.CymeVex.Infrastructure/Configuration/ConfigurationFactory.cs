/*
 * Hands out configuration objects by type. It reads from the cache first; on a miss it builds the
 * object with the manager named by the ConfigurationManagerAttribute on the requested type, then
 * caches any non-null result.
 */
using System.Linq;
using Sitecore.CymeVex.Infrastructure.Configuration.Managers;
using Sitecore.CymeVex.Infrastructure.Configuration.Model;

namespace Sitecore.CymeVex.Infrastructure.Configuration
{
	public class ConfigurationFactory : IConfigurationFactory
	{
		public ConfigurationFactory() : this(new ConfigurationCache())
		{
		}

	    public ConfigurationFactory(IConfigurationCache configurationCache)
		{
			this.ConfigurationCache = configurationCache;
		}

		protected IConfigurationCache ConfigurationCache { get; set; }

		public T Get<T>() where T : ConfigurationData
		{
			// Exists and Get are separate calls, so an entry that expires between them yields null
			// and falls through to a reload from the manager.
			T result = this.ConfigurationCache.Exists<T>() ? this.ConfigurationCache.Get<T>() : null;
			if (result == null)
			{
				result = this.GetConfigurationFromManager<T>();
				if (result != null)
				{
                    this.ConfigurationCache.Set(result);
				}
			}

			return result;
		}

		private T GetConfigurationFromManager<T>() where T : ConfigurationData
		{
			// First() throws when T carries no ConfigurationManagerAttribute, and CreateInstance
			// needs the manager type to have a public parameterless constructor.
			var attr = typeof(T).GetCustomAttributes(typeof(ConfigurationManagerAttribute), false)
				.Cast<ConfigurationManagerAttribute>().First();

			var configurationManager = (IConfigurationManager)System.Activator.CreateInstance(attr.ManagerType);
			return configurationManager.GetConfigurationData() as T;
		}
	}
}
