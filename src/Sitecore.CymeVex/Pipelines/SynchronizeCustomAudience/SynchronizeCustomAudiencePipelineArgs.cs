using System;
using Sitecore.CymeVex.Domain.Model;
using Sitecore.Pipelines;

namespace Sitecore.CymeVex.Pipelines.SynchronizeCustomAudience
{
    /// <summary>
    /// The synchronize custom audience pipeline args.
    /// </summary>
    [Serializable]
    public class SynchronizeCustomAudiencePipelineArgs : PipelineArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SynchronizeCustomAudiencePipelineArgs" /> class.
        /// </summary>
        /// <param name="customAudience">The custom audience.</param>
        /// <param name="accountCredentials">The account credentials.</param>
        public SynchronizeCustomAudiencePipelineArgs(CustomAudience customAudience, AccountCredentials accountCredentials)
          : this(customAudience, accountCredentials, false, CustomAudienceSync.States.Empty())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SynchronizeCustomAudiencePipelineArgs"/> class.
        /// </summary>
        /// <param name="customAudience">The custom audience.</param>
        /// <param name="accountCredentials">The account credentials.</param>
        /// <param name="resumeFailedSync"><c>true</c> if the synchronization should be continued; otherwise, <c>false</c>.</param>
        /// <param name="previousFailedSyncState">The last failed sync state</param>
        public SynchronizeCustomAudiencePipelineArgs(
            CustomAudience customAudience, 
            AccountCredentials accountCredentials, 
            bool resumeFailedSync, 
            CustomAudienceSyncState previousFailedSyncState)
        {
            // Stored as given, with no null checks. The two-argument constructor passes false and
            // an empty state, so a fresh sync never carries a null previous state from that path.
            this.CustomAudience = customAudience;
            this.AccountCredentials = accountCredentials;
            // The resume flag is fixed here, because its setter is private. The previous state, by
            // contrast, has a public setter, so later pipeline steps may replace it while the flag
            // stays unchanged.
            this.ResumeFailedSync = resumeFailedSync;
            this.PreviousFailedSyncState = previousFailedSyncState;
        }

        /// <summary>
        /// Gets a value indicating whether the last synchronize custom audience process should be resumed.
        /// </summary>
        /// <value>
        /// <c>true</c> if the synchronization should be continued; otherwise, <c>false</c>.
        /// </value>
        public bool ResumeFailedSync { get; private set; }

        /// <summary>
        /// Gets the sync state.
        /// </summary>
        /// <returns>The synchronize audience state.</returns>
        public CustomAudienceSyncState PreviousFailedSyncState { get; set; }

        /// <summary>
        /// Gets the komfo credentials that was used to upload data.
        /// </summary>
        /// <value>
        /// The account credentials.
        /// </value>
        public AccountCredentials AccountCredentials { get; private set; }

        /// <summary>
        /// Gets the custom audience to upload.
        /// </summary>
        /// <value>
        /// The custom audience.
        /// </value>
        public CustomAudience CustomAudience { get; private set; }
    }
}
