// Stand-in for Sitecore CMS (Sitecore.Kernel): start-up glue for the host and tests (config, stores, initialize, hooks, scheduler).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Sitecore.Configuration;
using Sitecore.Diagnostics;
using Sitecore.Eventing;
using Sitecore.Events;
using Sitecore.Events.Hooks;
using Sitecore.Jobs;
using Sitecore.Pipelines;

namespace Sitecore.StandIn
{
    public static class SitecoreStandIn
    {
        private static readonly List<Timer> Timers = new List<Timer>();

        public static string WebRoot { get; private set; }

        public static void Start(string webRoot)
        {
            Stop();
            WebRoot = Path.GetFullPath(webRoot);
            var logs = Path.Combine(WebRoot, "App_Data", "logs");
            Directory.CreateDirectory(logs);
            Log.FilePath = Path.Combine(logs, "log.txt");
            CorePipeline.Reset();
            Event.Reset();
            EventManager.Reset();
            JobManager.Reset();
            Factory.Load(WebRoot);
            ItemStore.Load(WebRoot);
            MarketingStore.Load(WebRoot);
            System.Web.Routing.RouteTable.Routes.Clear();
            CorePipeline.Run("initialize", new PipelineArgs());
            foreach (XmlElement hook in Factory.Root.SelectNodes("hooks/hook"))
            {
                ((IHook)Factory.CreateObject(hook)).Initialize();
            }

            Log.Info("Sitecore stand-in started in " + WebRoot, typeof(SitecoreStandIn));
        }

        public static void StartScheduler()
        {
            foreach (XmlElement agent in Factory.Root.SelectNodes("scheduling/agent"))
            {
                var interval = TimeSpan.Parse(agent.GetAttribute("interval"), CultureInfo.InvariantCulture);
                if (interval <= TimeSpan.Zero)
                {
                    continue;
                }

                var target = Factory.CreateObject(agent);
                var method = Factory.FindMethod(target, agent.GetAttribute("method"), 0);
                var busy = new int[1];
                lock (Timers)
                {
                    Timers.Add(new Timer(async _ =>
                    {
                        if (Interlocked.Exchange(ref busy[0], 1) == 1)
                        {
                            return;
                        }

                        try
                        {
                            if (Factory.Invoke(() => method.Invoke(target, null)) is Task task)
                            {
                                await task.ConfigureAwait(false);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error("Scheduled agent failed: " + target.GetType().FullName, ex, typeof(SitecoreStandIn));
                        }
                        finally
                        {
                            Interlocked.Exchange(ref busy[0], 0);
                        }
                    }, null, interval, interval));
                }
            }
        }

        public static void Stop()
        {
            lock (Timers)
            {
                Timers.ForEach(t => t.Dispose());
                Timers.Clear();
            }
        }
    }
}
