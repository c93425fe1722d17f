using System;

namespace Sitecore.CymeVex.Infrastructure.Logging
{
    /// <summary>
    /// Provides methods for logging feature. Inspired by NLog and Log4Net.
    /// </summary>
    /// <remarks>
    /// The idea is to provide low-level implementation (this interface),
    /// a diagnostics object (<see cref="ILogger"/>) and a manager object 
    /// (API for logging operations) I.e.:
    /// <code>
    /// LogManager (implements ILogManager, probably directly backed by ILogProvider) - API
    ///  | - Loggers (implement ILogger, backed by ILogger) - components that write to log
    ///  | |- LogProvider (implements ILogProvider) - actual implementation that writes to log
    /// </code>
    /// </remarks>
    public interface ILogProvider
    {
        /// <summary>
        /// The single low-level write that the manager and loggers build on; exception defaults to
        /// null, so a plain message can omit it.
        /// </summary>
        void LogMessage(string message, LogLevel logLevel, object owner, Exception exception = null);
    }
}
