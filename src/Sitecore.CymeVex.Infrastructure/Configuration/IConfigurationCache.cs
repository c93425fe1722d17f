/*
 * Stores ConfigurationData objects and retrieves or checks for them by their type parameter T.
 */
using Sitecore.CymeVex.Infrastructure.Configuration.Model;

namespace Sitecore.CymeVex.Infrastructure.Configuration
{
    public interface IConfigurationCache
    {
        T Get<T>() where T : ConfigurationData;

        void Set(ConfigurationData data);

        bool Exists<T>() where T : ConfigurationData;
    }
}
