/*
 * Gives each HTTP request, or each thread outside a request, its own ExecutingContext holding
 * configuration, logging and the Sitecore object factory. Current looks for the context in
 * HttpContext.Items while a request is active, and in a named thread data slot otherwise. On first
 * use it creates the matching subclass and stores it there. Subclasses decide where the three
 * services are kept, and can override the Create methods to change the defaults.
 */
using System.Threading;
using System.Web;
using Sitecore.Abstractions;
using Sitecore.CymeVex.Infrastructure.Configuration;
using Sitecore.CymeVex.Infrastructure.Logging;

namespace Sitecore.CymeVex.Infrastructure
{
	public abstract class ExecutingContext
	{
	    /// <summary>
	    /// The same key names both the request item and the thread data slot.
	    /// </summary>
	    private const string ExecutingContextKey =
		        "Sitecore.CymeVex.Infrastructure.ExecutingContext.Current.{1E567EEF-8556-480B-AC20-836946B00E8F}";

		public static ExecutingContext Current
		{
			get
			{
				var ctx = ExecutingContext.GetContext();
				if (ctx != null)
				{
					return ctx;
				}

				// The kind of context depends on whether HttpContext.Current exists at this
				// moment. A thread therefore uses its request context inside a request and its
				// thread-slot context outside one.
				ctx = ExecutingContext.CreateDefaultContext();
				ExecutingContext.SetContext(ctx);
				return ctx;
			}

			// Assigning null clears the stored context, so the next read creates a fresh default.
			set { ExecutingContext.SetContext(value); }
		}

		public abstract IConfigurationFactory Configuration { get; set; }
		public abstract ILogManager Log { get; set; }
		public abstract IFactory IoC { get; set; }


		protected virtual IConfigurationFactory CreateDefaultConfigurationFactory()
		{
		    return new ConfigurationFactory();
		}

		protected virtual ILogManager CreateDefaultLogManager()
		{
			return new LogManager();
		}

		protected virtual IFactory CreateDefaultIoC()
		{
			return new FactoryWrapper();
		}

		private static ExecutingContext CreateDefaultContext()
		{
			if (HttpContext.Current != null)
			{
				return new HttpRequestExecutingContext();
			}

			return new ManagedThreadExecutingContext();
		}

		private static ExecutingContext GetContext()
		{
			if (HttpContext.Current != null)
			{
				return HttpContext.Current.Items[ExecutingContextKey] as ExecutingContext;
			}

			return Thread.GetData(Thread.GetNamedDataSlot(ExecutingContextKey)) as ExecutingContext;
		}

		private static void SetContext(ExecutingContext ctx)
		{
			if (HttpContext.Current != null)
			{
				HttpContext.Current.Items[ExecutingContextKey] = ctx;
				return;
			}

			Thread.SetData(Thread.GetNamedDataSlot(ExecutingContextKey), ctx);
		}
	}
}
