/*
 * Single-instance setup in which scheduling agents are always allowed to run.
 */
namespace Sitecore.CymeVex.Infrastructure.Scalability
{
    public class OnPremiseStandaloneSetup : EnvironmentSetup
    {
        public override bool RunSchedulingAgentsAllowed()
        {
            return true;
        }
    }
}
