namespace Sitecore.CymeVex.Infrastructure.Logging
{
    public enum LogLevel
    {
        Info,
        Warn,    
        Error,
        Fatal,
        Debug,
        Trace
    }
}
