/*
 * First records the Batching sync state, then splits a custom audience's stored entries into
 * batches, one pass per field selected for matching. It stops early when cancellation is requested
 * or when no entries exist. The batch size comes from configuration or is passed in directly.
 */
using System.Globalization;
using Sitecore.Diagnostics;
using Sitecore.CymeVex.Domain;
using Sitecore.CymeVex.Domain.Model;
using Sitecore.CymeVex.Domain.Repositories;
using Sitecore.CymeVex.Infrastructure;
using Sitecore.CymeVex.Infrastructure.Logging;
using Sitecore.CymeVex.Requests;
using KomfoSharp.Configuration.Providers;

namespace Sitecore.CymeVex.Pipelines.SynchronizeCustomAudience.Processors
{
    public class BatchCustomAudienceEntries : ICustomAudienceSynchronizeProcessor
    {
        /// <summary>
        /// Takes the batch size from the configured MaxEntriesPerCall of the custom audience users
        /// endpoint. Configuration is read once, at construction.
        /// </summary>
        public BatchCustomAudienceEntries(
            ICustomAudienceSyncCancelRequests customAudienceSyncCancelRequests,
            ICustomAudienceManager customAudienceManager,
            ICustomAudienceEntryRepository customAudienceEntryRepository, 
            ICustomAudienceBatchRepository customAudienceBatchRepository,
            IConfigurationProvider configurationProvider)
            : this(
            customAudienceSyncCancelRequests,
            customAudienceManager,
            customAudienceEntryRepository, 
            customAudienceBatchRepository,
            configurationProvider.GetConfiguration().EndpointsConfiguration.CustomAudienceUsers.MaxEntriesPerCall)
        {
        }

        /// <summary>
        /// Uses the given batch size as is. No range check is done here.
        /// </summary>
        public BatchCustomAudienceEntries(
            ICustomAudienceSyncCancelRequests customAudienceSyncCancelRequests,
            ICustomAudienceManager customAudienceManager,
            ICustomAudienceEntryRepository customAudienceEntryRepository, 
            ICustomAudienceBatchRepository customAudienceBatchRepository, 
            int batchSize)
        {
            CustomAudienceSyncCancelRequests = customAudienceSyncCancelRequests;
            CustomAudienceManager = customAudienceManager;
            CustomAudienceEntryRepository = customAudienceEntryRepository;
            CustomAudienceBatchRepository = customAudienceBatchRepository;
            BatchSize = batchSize;
        }

        protected ICustomAudienceSyncCancelRequests CustomAudienceSyncCancelRequests { get; private set; }

        /// <summary>
        /// Settable after construction. The value current at Process time is passed to every
        /// BatchEntries call.
        /// </summary>
        public int BatchSize { get; set; }

        protected ICustomAudienceManager CustomAudienceManager { get; private set; }

        protected ICustomAudienceEntryRepository CustomAudienceEntryRepository { get; private set; }

        protected ICustomAudienceBatchRepository CustomAudienceBatchRepository { get; private set; }

        public void Process(SynchronizeCustomAudiencePipelineArgs args)
        {
            // The state is recorded before the first cancel check, so a cancelled run still shows
            // Batching as its last stage.
            this.EnterState(
                args.CustomAudience.Id, 
                SynchronizeCustomAudienceStates.Batching(CustomAudienceSync.States), 
                CustomAudienceManager);

            CustomAudienceSyncCancelRequests.ThrowIfAdded(args.CustomAudience.Id);

            // At least one matching field must be selected. Otherwise no schema would be batched.
            Assert.IsFalse(
                args.CustomAudience.FieldsToBeMatched == CustomAudienceSyncFields.None,
                "args.CustomAudience.FieldsToBeMatched == CustomAudienceSyncFields.None");

            var entriesCount = CustomAudienceEntryRepository.GetEntriesCount(
                args.CustomAudience.Id);

            // An audience with zero entries is logged at Info level and left without batches. The
            // method returns normally rather than failing.
            if (entriesCount == 0)
            {
                ExecutingContext.Current.Log.LogMessage(
                    string.Format(
                        CultureInfo.InvariantCulture, 
                        "Cannot batch the custom audience {0}: no entries are found.",
                        args.CustomAudience.Id),
                    LogLevel.Info,
                    this);

                return;
            }

            // Each selected flag is handled on its own with its own schema. For example,
            // Email|FacebookUid gives two BatchEntries calls, Emails then FacebookUids, and
            // PhoneNumbers is skipped.
            if (args.CustomAudience.FieldsToBeMatched.HasFlag(CustomAudienceSyncFields.Email))
            {
                // Checking for cancellation before each schema lets a request stop the work
                // between passes, without waiting for all schemas.
                CustomAudienceSyncCancelRequests.ThrowIfAdded(args.CustomAudience.Id);
                CustomAudienceBatchRepository.BatchEntries(
                    args.CustomAudience.Id,
                    CustomAudienceBatchSchema.Emails, 
                    BatchSize);
            }

            if (args.CustomAudience.FieldsToBeMatched.HasFlag(CustomAudienceSyncFields.PhoneNumber))
            {
                CustomAudienceSyncCancelRequests.ThrowIfAdded(args.CustomAudience.Id);
                CustomAudienceBatchRepository.BatchEntries(
                    args.CustomAudience.Id,
                    CustomAudienceBatchSchema.PhoneNumbers,
                    BatchSize);
            }

            if (args.CustomAudience.FieldsToBeMatched.HasFlag(CustomAudienceSyncFields.FacebookUid))
            {
                CustomAudienceSyncCancelRequests.ThrowIfAdded(args.CustomAudience.Id);
                CustomAudienceBatchRepository.BatchEntries(
                    args.CustomAudience.Id,
                    CustomAudienceBatchSchema.FacebookUids,
                    BatchSize);
            }
        }
    }
}
