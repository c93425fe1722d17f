/*
 * Defines the sync states used by the synchronize processors as fixed GUID-identified values and
 * exposes each one as an extension method on the shared states collection. Every call returns the
 * same static instance, so the states compare consistently across processors.
 */
using System;
using Sitecore.CymeVex.Domain.Model;

namespace Sitecore.CymeVex.Pipelines.SynchronizeCustomAudience
{
    public static class SynchronizeCustomAudienceStates
    {
        /// <summary>
        /// Each state is built once with a constant GUID as its identity. Changing a GUID changes
        /// the identity under which that state is stored and compared.
        /// </summary>
        private static readonly CustomAudienceSyncState resumeFailedSyncState =
            new CustomAudienceSyncState(Guid.Parse("{B6F6D98B-C617-47EA-913A-C4E9EEB54804}"));

        private static readonly CustomAudienceSyncState readingState =
            new CustomAudienceSyncState(Guid.Parse("{2E96C27D-363D-4D25-A04D-2BBF872A444A}"));

        private static readonly CustomAudienceSyncState batchingState =
            new CustomAudienceSyncState(Guid.Parse("{F86F81AA-64C1-43CC-BD58-D3D075EC80DF}"));

        private static readonly CustomAudienceSyncState synchronizingState =
            new CustomAudienceSyncState(Guid.Parse("{72F6A3F7-6086-4368-8445-0CD9E57134CE}"));

        private static readonly CustomAudienceSyncState cleanupState =
            new CustomAudienceSyncState(Guid.Parse("{AAFF46B4-2837-47D6-A092-0A3D8C339983}"));

        private static readonly CustomAudienceSyncState statsRetrievingState =
            new CustomAudienceSyncState(Guid.Parse("{E0BAFD2A-0207-484D-9E7C-519C5CAC030B}"));

        /// <summary>
        /// The receiver is never used. It only lets callers write
        /// CustomAudienceSync.States.ResumeFailedSync() alongside the other states.
        /// </summary>
        public static CustomAudienceSyncState ResumeFailedSync(this CustomAudienceSyncStates customAudienceSyncStates)
        {
            return resumeFailedSyncState;
        }

        public static CustomAudienceSyncState Reading(this CustomAudienceSyncStates customAudienceSyncStates)
        {
            return readingState;
        }

        public static CustomAudienceSyncState Batching(this CustomAudienceSyncStates customAudienceSyncStates)
        {
            return batchingState;
        }

        /// <summary>
        /// The same pattern holds here and for the remaining states: the shared instance is
        /// returned whatever receiver is passed.
        /// </summary>
        public static CustomAudienceSyncState Synchronizing(this CustomAudienceSyncStates customAudienceSyncStates)
        {
            return synchronizingState;
        }

        public static CustomAudienceSyncState Cleanup(this CustomAudienceSyncStates customAudienceSyncStates)
        {
            return cleanupState;
        }

        public static CustomAudienceSyncState StatsRetrieving(this CustomAudienceSyncStates customAudienceSyncStates)
        {
            return statsRetrievingState;
        }
    }
}
