/*
 * Serializable snapshot of job progress, raised by CryptoToolProcess and returned to the browser
 * by GetProgress.
 */
using System;

namespace Sitecore.CymeVex.Maintenance.Client.Model
{
    [Serializable]
    public class Progress
    {
        /// <summary>
        /// Only GetProgress passes true for jobHasFailed, when the job status is marked failed.
        /// </summary>
        public Progress(string description, long total, long current, bool jobHasFailed = false)
        {
            Description = description;
            Total = total;
            Current = current;
            JobFailed = jobHasFailed;
        }

        public string Description { get; set; }

        public long Total { get; protected set; }

        public long Current { get; protected set; }

        public bool JobFailed { get; protected set; }
    }
}
