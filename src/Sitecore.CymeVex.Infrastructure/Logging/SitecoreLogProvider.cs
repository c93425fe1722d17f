/*
 * Maps each LogLevel to the matching Sitecore.Diagnostics.Log call.
 */
using Sitecore.Diagnostics;
using Sitecore.CymeVex.Infrastructure.Logging;
using System;

namespace Sitecore.CymeVex.Infrastructure.Logging
{
    public class SitecoreLogProvider : ILogProvider
    {
        public void LogMessage(string message, LogLevel logLevel, object owner, Exception exception = null)
        {
            Assert.IsNotNull(message, "message");
            Assert.IsNotNull(owner, "owner");

            // Error and Fatal receive a Type, so an owner that is already a Type is passed on as
            // is instead of yielding typeof(Type).
            var ownerType = owner is Type ? (Type)owner : owner.GetType();

            // Debug drops the owner and exception, and Info and Trace drop the exception. Trace is
            // written as Info with a [TRACE] prefix, and a level outside these six writes nothing.
            switch (logLevel)
            {
                case LogLevel.Debug:
                    Log.Debug(message);
                    break;
                case LogLevel.Info:
                    Log.Info(message, owner);
                    break;
                case LogLevel.Trace:
                    Log.Info(string.Format("[TRACE] {0}", message), owner);
                    break;
                case LogLevel.Warning:
                    Log.Warn(message, exception, owner);
                    break;
                case LogLevel.Error:
                    Log.Error(message, exception, ownerType);
                    break;
                case LogLevel.Fatal:
                    Log.Fatal(message, exception, ownerType);
                    break;
            }
        }
    }
}
