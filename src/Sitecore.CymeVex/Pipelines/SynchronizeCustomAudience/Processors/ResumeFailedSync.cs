/*
 * Records the ResumeFailedSync state, then, only when the args ask to resume a failed sync,
 * deletes the audience's batches and entries so that the later steps start from scratch. A cancel
 * check comes before the deletions and another between them.
 */
using Sitecore.Diagnostics;
using Sitecore.CymeVex.Domain;
using Sitecore.CymeVex.Domain.Model;
using Sitecore.CymeVex.Domain.Repositories;
using Sitecore.CymeVex.Requests;

namespace Sitecore.CymeVex.Pipelines.SynchronizeCustomAudience.Processors
{
    public class ResumeFailedSync : ICustomAudienceSynchronizeProcessor
    {
        public ResumeFailedSync(
            ICustomAudienceSyncCancelRequests customAudienceSyncCancelRequests, 
            ICustomAudienceManager customAudienceManager, 
            ICustomAudienceEntryRepository customAudienceEntryRepository, 
            ICustomAudienceBatchRepository customAudienceBatchRepository)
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
            // The state is recorded on every run, including runs where nothing is deleted.
            this.EnterState(args.CustomAudience.Id, CustomAudienceSync.States.ResumeFailedSync(), CustomAudienceManager);

            CustomAudienceSyncCancelRequests.ThrowIfAdded(args.CustomAudience.Id);

            // Without the resume flag, this step only records the state and checks for
            // cancellation.
            if (args.ResumeFailedSync)
            {
                // Batches are deleted first. A cancel request between the two deletions leaves the
                // entries in place.
                CustomAudienceBatchRepository.DeleteBatches(args.CustomAudience.Id);
                CustomAudienceSyncCancelRequests.ThrowIfAdded(args.CustomAudience.Id);
                CustomAudienceEntryRepository.DeleteEntries(args.CustomAudience.Id);
            }
        }
    }
}
