/*
 * Declares six log levels; their implicit values run from 0 (Info) to 5 (Trace), in the order
 * declared.
 */
namespace Sitecore.CymeVex.Infrastructure.Logging
{
    public enum LogLevel
    {
        Info,
        Warning,    
        Error,
        Fatal,
        Debug,
        Trace
    }
}
