/*
 * An ExecutingContext whose configuration factory, log manager and IoC factory are created on
 * first read by the base class's CreateDefault methods and can be replaced through the setters.
 */
using Sitecore.Abstractions;
using Sitecore.CymeVex.Infrastructure.Configuration;
using Sitecore.CymeVex.Infrastructure.Logging;

namespace Sitecore.CymeVex.Infrastructure
{
    public class ManagedThreadExecutingContext : ExecutingContext
    {
        private IConfigurationFactory configurationFactory;
        private ILogManager logManager;
        private IFactory factory;

        public override IConfigurationFactory Configuration
        {
            get
            {
                // Assigning null resets the property, so the next read builds a fresh default; Log
                // and IoC follow the same pattern.
                return configurationFactory ?? (configurationFactory = CreateDefaultConfigurationFactory());
            }
            set
            {
                configurationFactory = value;
            }
        }

        public override ILogManager Log
        {
            get
            {
                return logManager ?? (logManager = CreateDefaultLogManager());
            }
            set
            {
                logManager = value;
            }
        }

        public override IFactory IoC
        {
            get
            {
                return factory ?? (factory = CreateDefaultIoC());
            }
            set
            {
                factory = value;
            }
        }
    }
}
