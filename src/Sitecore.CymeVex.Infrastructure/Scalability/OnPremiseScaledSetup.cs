/*
 * Multi-instance setup that raises remote events and lets only the named instance run scheduling
 * agents.
 */
using Sitecore.CymeVex.Infrastructure.Logging;

namespace Sitecore.CymeVex.Infrastructure.Scalability
{
    public class OnPremiseScaledSetup : EnvironmentSetup
    {
        public OnPremiseScaledSetup()
        {
            this.TriggerRemoteEvents = true;
        }

        public override bool RunSchedulingAgentsAllowed()
        {
            // A missing name logs a warning on every call and returns false, so no instance runs
            // the agents.
            if (string.IsNullOrEmpty(InstanceNameToRunSchedulingAgents))
            {
                Sitecore.CymeVex.Infrastructure.ExecutingContext.Current.Log.LogMessage("The instance name to run scheduling agents is not defined.", Logging.LogLevel.Warning, this);
                return false;
            }

            // The comparison ignores case, so CM1 matches cm1.
            return string.Compare(InstanceNameToRunSchedulingAgents, Sitecore.Configuration.Settings.InstanceName, System.StringComparison.InvariantCultureIgnoreCase) == 0;
        }
    }
}
