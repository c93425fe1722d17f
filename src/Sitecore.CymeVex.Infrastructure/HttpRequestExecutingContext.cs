/*
 * Execution context used while an HTTP request is active. Though one is created per request, it
 * keeps its configuration factory, log manager and object factory in HttpApplicationState, so
 * every request in the application shares one instance of each. Each getter creates the default
 * service on first read and stores it under its own key. Each setter replaces the shared instance
 * for all requests.
 */
using System.Web;
using Sitecore.Abstractions;
using Sitecore.CymeVex.Infrastructure.Configuration;
using Sitecore.CymeVex.Infrastructure.Logging;

namespace Sitecore.CymeVex.Infrastructure
{
	public class HttpRequestExecutingContext : ExecutingContext
	{
		public const string ConfigurationApplicationKey =
			"Sitecore.CymeVex.Infrastructure.HttpRequestExecutingContext.Configuration.{CDDE15F8-4640-4C9D-A2C6-4D0AB9590B4F}";

		public override IConfigurationFactory Configuration
		{
			get
			{
				// Reads HttpContext.Current directly, so this class works only while a request is
				// active, which is when ExecutingContext chooses it.
				var configuration = HttpContext.Current.Application[HttpRequestExecutingContext.ConfigurationApplicationKey] as IConfigurationFactory;
				if (configuration != null)
				{
					return configuration;
				}

				configuration = this.CreateDefaultConfigurationFactory();

                // Lock and UnLock bracket the write to application state so it does not interleave
                // with other writers.
                HttpContext.Current.Application.Lock();
				HttpContext.Current.Application[HttpRequestExecutingContext.ConfigurationApplicationKey] = configuration;
				HttpContext.Current.Application.UnLock();

				return configuration;
			}

			set
			{
                // The assigned value replaces the configuration for every request, not only this
                // one; null makes the next read create a new default.
                HttpContext.Current.Application.Lock();
                HttpContext.Current.Application[HttpRequestExecutingContext.ConfigurationApplicationKey] = value;
				HttpContext.Current.Application.UnLock();
			}
		}

		public const string LogApplicationKey =
			"Sitecore.CymeVex.Infrastructure.HttpRequestExecutingContext.Log.{75380705-B685-4F38-80A3-8B719314C0A2}";

		public override ILogManager Log
		{
			get
			{
				var log = HttpContext.Current.Application[HttpRequestExecutingContext.LogApplicationKey] as ILogManager;
				if (log != null)
				{
					return log;
				}

				// Same lazy pattern as Configuration, stored under the log key.
				log = this.CreateDefaultLogManager();

                HttpContext.Current.Application.Lock();
				HttpContext.Current.Application[HttpRequestExecutingContext.LogApplicationKey] = log;
				HttpContext.Current.Application.UnLock();

				return log;
			}

			set
			{
                // Replaces the log manager for the whole application; null makes the next read
                // create a new default.
                HttpContext.Current.Application.Lock();
                HttpContext.Current.Application[HttpRequestExecutingContext.LogApplicationKey] = value;
				HttpContext.Current.Application.UnLock();
			}
		}

		public const string IoCApplicationKey =
			"Sitecore.CymeVex.Infrastructure.HttpRequestExecutingContext.IoC.{6E2D8309-1834-490B-A502-91B6D104930E}";

		public override IFactory IoC
		{
			get
			{
				var factory = HttpContext.Current.Application[HttpRequestExecutingContext.IoCApplicationKey] as IFactory;
				if (factory != null)
				{
					return factory;
				}

                // Same pattern again; the default is the FactoryWrapper from CreateDefaultIoC,
                // shared by all requests once stored.
                factory = this.CreateDefaultIoC();

                HttpContext.Current.Application.Lock();
				HttpContext.Current.Application[HttpRequestExecutingContext.IoCApplicationKey] = factory;
				HttpContext.Current.Application.UnLock();

				return factory;
			}

			set
			{
                HttpContext.Current.Application.Lock();
                HttpContext.Current.Application[HttpRequestExecutingContext.IoCApplicationKey] = value;
				HttpContext.Current.Application.UnLock();
			}
		}
	}
}
