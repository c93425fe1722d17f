/*
 * Contract for a component that supplies one ConfigurationData instance on request.
 */
using Sitecore.CymeVex.Infrastructure.Configuration.Model;

namespace Sitecore.CymeVex.Infrastructure.Configuration.Managers
{
    public interface IConfigurationManager
    {
        ConfigurationData GetConfigurationData();
    }
}
