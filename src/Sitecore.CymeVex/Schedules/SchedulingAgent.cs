using Sitecore.CymeVex.Infrastructure.Scalability;

namespace Sitecore.CymeVex.Schedules
{
    /// <summary>
    /// The scheduling agent.
    /// </summary>
    public abstract class SchedulingAgent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SchedulingAgent" /> class.
        /// </summary>
        /// <param name="environmentSetup">The environment setup.</param>
        protected SchedulingAgent(IEnvironmentSetup environmentSetup)
        {
            // Stored once with no null check. The private setter lets derived agents read the
            // setup but never replace it.
            this.EnvironmentSetup = environmentSetup;
        }

        /// <summary>
        /// Gets the environment setup.
        /// </summary>
        /// <value>
        /// The environment setup.
        /// </value>
        protected IEnvironmentSetup EnvironmentSetup { get; private set; }
    }
}
