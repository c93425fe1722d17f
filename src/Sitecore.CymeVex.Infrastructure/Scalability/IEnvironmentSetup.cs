/*
 * Holds per-instance environment settings, such as connection string names, a database name, a
 * remote-events flag and the instance name tied to scheduling agents. It also offers a check,
 * without arguments, of whether agents may run.
 */
namespace Sitecore.CymeVex.Infrastructure.Scalability
{
    public interface IEnvironmentSetup
    {
        string InstanceNameToRunSchedulingAgents { get; set; }
        string CymeVexDatabaseConnectionStringName { get; set; }
        string CymeVexCryptoKeysConnectionStringName { get; set; }
        string CymeVexCryptoKeysExpiredConnectionStringName { get; set; }
        string ContentManagementDatabaseName { get; set; }
        bool TriggerRemoteEvents { get; set; }

        bool RunSchedulingAgentsAllowed();
    }
}
