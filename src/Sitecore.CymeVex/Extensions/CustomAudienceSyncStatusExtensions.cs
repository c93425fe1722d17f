/*
 * Named checks on a custom audience's sync status, covering its state, progress, Komfo status code
 * and schedule.
 */
using KomfoSharp.Provider;

namespace Sitecore.CymeVex.Extensions
{
    using Sitecore.CymeVex.Domain.Model;

    public static class CustomAudienceSyncStatusExtensions
    {
        #region CustomAudienceSyncStatus

        /// <summary>
        /// Requires both the synchronized state and succeeded progress.
        /// </summary>
        public static bool IsSynchronizedSucceeded(this CustomAudienceSyncStatus syncStatus)
        {
            return syncStatus.SyncState == CustomAudienceSync.States.Synchronized() &&
                   syncStatus.SyncProgress == CustomAudienceSyncProgress.Succeeded;
        }

        /// <summary>
        /// Looks only at progress, so these checks hold whatever the sync state is.
        /// </summary>
        public static bool IsPending(this CustomAudienceSyncStatus syncStatus)
        {
            return syncStatus.SyncProgress == CustomAudienceSyncProgress.Pending;
        }

        public static bool IsInProgress(this CustomAudienceSyncStatus syncStatus)
        {
            return syncStatus.SyncProgress == CustomAudienceSyncProgress.InProgress;
        }

        public static bool IsFailed(this CustomAudienceSyncStatus syncStatus)
        {
            return syncStatus.SyncProgress == CustomAudienceSyncProgress.Failed;
        }

        /// <summary>
        /// A null Komfo status code gives false even when progress is Failed.
        /// </summary>
        public static bool IsFailed(this CustomAudienceSyncStatus syncStatus, KomfoStatusCode komfoStatusCode)
        {
            return syncStatus.IsFailed() && syncStatus.KomfoStatusCode != null &&
                   syncStatus.KomfoStatusCode.Value == (int)komfoStatusCode;
        }

        /// <summary>
        /// Only the schedule field is read; progress and state are ignored.
        /// </summary>
        public static bool IsScheduleActive(this CustomAudienceSyncStatus syncStatus)
        {
            return syncStatus.SyncSchedule == CustomAudienceSyncSchedule.Active;
        }

        public static bool IsSchedulePaused(this CustomAudienceSyncStatus syncStatus)
        {
            return syncStatus.SyncSchedule == CustomAudienceSyncSchedule.Paused;
        }
        #endregion
    }
}
