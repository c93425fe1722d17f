/*
 * Provides the EnterState extension that synchronize processors use to record the stage they are
 * in. It rejects the empty state, loads the audience's sync status, asserts that it exists, sets
 * the new state on it and saves it back through the manager.
 */
using System;
using Sitecore.Diagnostics;
using Sitecore.CymeVex.Domain;
using Sitecore.CymeVex.Domain.Model;

namespace Sitecore.CymeVex.Pipelines.SynchronizeCustomAudience
{
    public static class CustomAudienceSynchronizeProcessor
    {
        public static void EnterState(this ICustomAudienceSynchronizeProcessor syncStateProcessor, 
            Guid customAudienceId, CustomAudienceSyncState syncState, 
            ICustomAudienceManager customAudienceManager)
        {
            Assert.IsFalse(
                syncState == CustomAudienceSync.States.Empty(),
                "syncState == CustomAudienceSync.States.Empty()");

            var syncStatus = customAudienceManager.GetSyncStatus(customAudienceId);

            Assert.IsFalse(syncStatus.IsEmpty, "syncStatus.IsEmpty");

            // Only SyncState is changed on the loaded status. Its other values are saved back as
            // they were read.
            syncStatus.SyncState = syncState;

            customAudienceManager.UpdateSyncStatus(syncStatus);
        }
    }
}
