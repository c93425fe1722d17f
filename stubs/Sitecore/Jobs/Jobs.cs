// Stand-in for Sitecore CMS (Sitecore.Kernel): background jobs with a status.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Sitecore.Configuration;
using Sitecore.Diagnostics;
using Sitecore.SecurityModel;
using Sitecore.Sites;

namespace Sitecore.Jobs
{
    public class JobOptions
    {
        public JobOptions(string jobName, string category, string siteName, object target, string methodName)
        {
            JobName = jobName;
            Category = category;
            SiteName = siteName;
            Target = target;
            MethodName = methodName;
        }

        public string JobName { get; }

        public string Category { get; }

        public string SiteName { get; }

        public object Target { get; }

        public string MethodName { get; }

        public bool EnableSecurity { get; set; } = true;

        public bool WriteToLog { get; set; } = true;
    }

    public class JobStatus
    {
        public bool Failed { get; set; }

        public List<string> Messages { get; } = new List<string>();

        public long Total { get; set; }

        public long Processed { get; set; }
    }

    public class Job
    {
        public Job(JobOptions options)
        {
            Options = options;
        }

        public JobOptions Options { get; }

        public JobStatus Status { get; } = new JobStatus();

        public bool IsDone { get; internal set; }

        internal void Run()
        {
            var log = Options.WriteToLog;
            try
            {
                using (new SiteContextSwitcher(SiteContext.GetSite(Options.SiteName)))
                using (Options.EnableSecurity ? null : new SecurityDisabler())
                {
                    if (log)
                    {
                        Log.Info("Job started: " + Options.JobName, this);
                    }

                    // Only a method without parameters is called; these options carry no parameter
                    // array, unlike Sitecore's JobOptions.
                    Factory.Invoke(() => Factory.FindMethod(Options.Target, Options.MethodName, 0).Invoke(Options.Target, null));
                }

                if (log)
                {
                    Log.Info("Job ended: " + Options.JobName, this);
                }
            }
            catch (Exception ex)
            {
                Status.Failed = true;
                Status.Messages.Add(ex.Message);
                Log.Error("Job failed: " + Options.JobName, ex, GetType());
            }
            finally
            {
                IsDone = true;
            }
        }
    }

    public static class JobManager
    {
        private static readonly ConcurrentDictionary<string, Job> Jobs = new ConcurrentDictionary<string, Job>();

        internal static void Reset()
        {
            Jobs.Clear();
        }

        public static Job GetJob(string jobName)
        {
            return Jobs.TryGetValue(jobName, out var job) ? job : null;
        }

        public static void Start(Job job)
        {
            Jobs[job.Options.JobName] = job;
            // Every job gets a new background thread and starts at once, whereas Sitecore runs
            // jobs on its managed thread pool.
            new Thread(job.Run) { IsBackground = true, Name = job.Options.JobName }.Start();
        }
    }
}
