/*
 * Contract that returns a configuration object of the requested ConfigurationData subtype.
 */
using Sitecore.CymeVex.Infrastructure.Configuration.Model;


namespace Sitecore.CymeVex.Infrastructure.Configuration
{
    public interface IConfigurationFactory
    {
        T Get<T>() where T : ConfigurationData;
    }
}
