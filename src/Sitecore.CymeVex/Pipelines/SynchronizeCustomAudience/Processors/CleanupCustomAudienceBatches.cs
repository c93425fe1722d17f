/*
 * Records the Cleanup sync state, then removes the audience's batches, promotes newly read entry
 * data to current data and deletes entries that are left empty. A cancel check comes before each
 * of the three steps, so cancellation can stop cleanup between steps.
 */
using Sitecore.Diagnostics;
using Sitecore.CymeVex.Domain;
using Sitecore.CymeVex.Domain.Model;
using Sitecore.CymeVex.Domain.Repositories;
using Sitecore.CymeVex.Requests;

namespace Sitecore.CymeVex.Pipelines.SynchronizeCustomAudience.Processors
{
    public class CleanupCustomAudienceBatches : ICustomAudienceSynchronizeProcessor
    {
        public CleanupCustomAudienceBatches(ICustomAudienceSyncCancelRequests customAudienceSyncCancelRequests, ICustomAudienceManager customAudienceManager, ICustomAudienceEntryRepository customAudienceEntryRepository, ICustomAudienceBatchRepository customAudienceBatchRepository)
        {
            CustomAudienceSyncCancelRequests = customAudienceSyncCancelRequests;
            CustomAudienceManager = customAudienceManager;
            CustomAudienceEntryRepository = customAudienceEntryRepository;
            CustomAudienceBatchRepository = customAudienceBatchRepository;
        }

        protected ICustomAudienceSyncCancelRequests CustomAudienceSyncCancelRequests { get; private set; }

        protected ICustomAudienceManager CustomAudienceManager { get; private set; }

        protected ICustomAudienceEntryRepository CustomAudienceEntryRepository { get; private set; }

        protected ICustomAudienceBatchRepository CustomAudienceBatchRepository { get; private set; }

        public void Process(SynchronizeCustomAudiencePipelineArgs args)
        {
            // The state is recorded first, so a cancelled cleanup is still shown as the stage
            // reached.
            this.EnterState(
                args.CustomAudience.Id, 
                SynchronizeCustomAudienceStates.Cleanup(CustomAudienceSync.States), 
                CustomAudienceManager);

            CustomAudienceSyncCancelRequests.ThrowIfAdded(args.CustomAudience.Id);

            // Batches are removed before entry data is promoted.
            CustomAudienceBatchRepository.DeleteBatches(args.CustomAudience.Id);

            CustomAudienceSyncCancelRequests.ThrowIfAdded(args.CustomAudience.Id);

            // The new entry data is promoted before empty entries are deleted, so the deletion
            // sees the promoted values.
            CustomAudienceEntryRepository.MoveNewDataToCurrentData(args.CustomAudience.Id);

            CustomAudienceSyncCancelRequests.ThrowIfAdded(args.CustomAudience.Id);

            // Final step. Entries with no data left after the promotion are removed.
            CustomAudienceEntryRepository.DeleteEmptyEntries(args.CustomAudience.Id);
        }
    }
}
