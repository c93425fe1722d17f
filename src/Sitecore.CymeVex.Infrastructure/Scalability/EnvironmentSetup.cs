/*
 * Base settings for a deployment: connection string names for the CymeVex database and crypto
 * keys, the content management database name, and whether remote events are raised. Each subclass
 * decides whether the current instance may run scheduling agents.
 */
using Sitecore.CymeVex.Infrastructure.Logging;

namespace Sitecore.CymeVex.Infrastructure.Scalability
{
    public abstract class EnvironmentSetup : IEnvironmentSetup
    {
        public string InstanceNameToRunSchedulingAgents { get; set; }

        public string CymeVexDatabaseConnectionStringName { get; set; }

        public string CymeVexCryptoKeysConnectionStringName { get; set; }

        public string CymeVexCryptoKeysExpiredConnectionStringName { get; set; }

        public string ContentManagementDatabaseName { get; set; }

        public bool TriggerRemoteEvents { get; set; }

        protected EnvironmentSetup()
        {
            // Defaults that subclasses or configuration can overwrite;
            // InstanceNameToRunSchedulingAgents gets none and stays null.
            this.ContentManagementDatabaseName = "master";
            this.CymeVexDatabaseConnectionStringName = "cymevex.database";
            this.CymeVexCryptoKeysConnectionStringName = "cymevex.cryptokeys";
            this.CymeVexCryptoKeysExpiredConnectionStringName = "cymevex.cryptokeys.expired";
            this.TriggerRemoteEvents = false;
        }

        public abstract bool RunSchedulingAgentsAllowed();
    }
}
