/*
 * Sends a custom audience's pending batches to the remote ads service and records each one as
 * sent. Process checks its arguments and counts the pending batches, then opens one gateway. For
 * each field set in FieldsToBeMatched (email, phone number, Facebook uid), it drains that schema's
 * DeltaMinus batches and then its DeltaPlus batches. For each batch, the entries are loaded and
 * turned into an add-users or remove-users request with polling, which runs through the gateway at
 * the configured priority and timeout. The entry count the service reports is then stored on the
 * batch through the repository.
 */
namespace Sitecore.CymeVex.Pipelines.SynchronizeCustomAudience.Processors
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;

    using KomfoSharp.Sessions;
    using KomfoSharp.Sessions.Authenticated;
    using KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.CustomAudience.Users.Update;
    using KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.CustomAudience.Users.Update.Add;
    using KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.CustomAudience.Users.Update.Fluent;
    using KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.CustomAudience.Users.Update.Remove;
    using KomfoSharp.Sessions.Authenticated.Requests.Fluent;
    using KomfoSharp.Sessions.Configuration;
    using KomfoSharp.Sessions.Fluent;

    using Sitecore.Diagnostics;
    using Sitecore.CymeVex.Domain;
    using Sitecore.CymeVex.Domain.Model;
    using Sitecore.CymeVex.Domain.Repositories;
    using Sitecore.CymeVex.Infrastructure;
    using Sitecore.CymeVex.Infrastructure.Logging;
    using Sitecore.CymeVex.KomfoGateway;
    using Sitecore.CymeVex.Requests;

    /// <summary>
    /// Pipeline processor for the synchronize-custom-audience pipeline. The base class supplies
    /// KomfoGatewayFactory, KomfoRequestPriority and KomfoRequestTimeout, which Process and
    /// SendBatch use.
    /// </summary>
    public class SendCustomAudienceBatches :
        KomfoRequestProcessor, ICustomAudienceSynchronizeProcessor
    {
        /// <summary>
        /// Uses the defaults: medium request priority and a two-minute request timeout.
        /// </summary>
        public SendCustomAudienceBatches(
            ICustomAudienceSyncCancelRequests customAudienceSyncCancelRequests, 
            ICustomAudienceManager customAudienceManager, 
            ICustomAudienceBatchRepository customAudienceBatchRepository,
            IKomfoGatewayFactory komfoGatewayFactory)
            : this(
                customAudienceSyncCancelRequests, 
                customAudienceManager, 
                customAudienceBatchRepository,
                komfoGatewayFactory,
                KomfoRequestPriority.Medium,
                TimeSpan.FromMinutes(2))
        {
        }

        /// <summary>
        /// The base constructor keeps the gateway factory, priority and timeout. The three
        /// collaborators are stored here and are only read afterwards.
        /// </summary>
        public SendCustomAudienceBatches(
            ICustomAudienceSyncCancelRequests customAudienceSyncCancelRequests, 
            ICustomAudienceManager customAudienceManager, 
            ICustomAudienceBatchRepository customAudienceBatchRepository,
            IKomfoGatewayFactory komfoGatewayFactory, 
            KomfoRequestPriority komfoRequestPriority, 
            TimeSpan komfoRequestTimeout)
            : base(komfoGatewayFactory, komfoRequestPriority, komfoRequestTimeout)
        {
            this.CustomAudienceSyncCancelRequests = customAudienceSyncCancelRequests;
            this.CustomAudienceManager = customAudienceManager;
            this.CustomAudienceBatchRepository = customAudienceBatchRepository;
        }

        protected ICustomAudienceSyncCancelRequests CustomAudienceSyncCancelRequests { get; private set; }

        protected ICustomAudienceManager CustomAudienceManager { get; private set; }

        protected ICustomAudienceBatchRepository CustomAudienceBatchRepository { get; private set; }

        /// <summary>
        /// Runs one synchronization step for args.CustomAudience. It does nothing remote when no
        /// pending batches exist.
        /// </summary>
        public void Process(SynchronizeCustomAudiencePipelineArgs args)
        {
            // The audience enters the Synchronizing state before the cancel check and the
            // assertions, so the state is set even if the run stops on either of them.
            CustomAudienceSynchronizeProcessor.EnterState(this, args.CustomAudience.Id, SynchronizeCustomAudienceStates.Synchronizing(CustomAudienceSync.States), this.CustomAudienceManager);

            this.CustomAudienceSyncCancelRequests.ThrowIfAdded(args.CustomAudience.Id);

            // Preconditions for talking to the service: credentials and a client id to get a
            // gateway, at least one field to match, and the external audience id that every
            // request targets.
            Assert.IsNotNull(args.AccountCredentials, "args.AccountCredentials != null");
            Assert.IsFalse(args.CustomAudience.KomfoClientId == Guid.Empty, "args.CustomAudience.KomfoClientId == Guid.Empty");
            Assert.IsFalse(args.CustomAudience.FieldsToBeMatched == CustomAudienceSyncFields.None, "args.CustomAudience.FieldsToBeMatched == CustomAudienceSyncFields.None");
            Assert.IsNotNull(args.CustomAudience.ExternalData, "args.CustomAudience.ExternalData != null");
            Assert.IsNotNullOrEmpty(args.CustomAudience.ExternalData.ExternalCustomAudienceId, "args.CustomAudience.ExternalData.ExternalCustomAudienceId is not null or empty");

            // Counts the audience's batches, passing false as the repository flag. When the count
            // is 0, the run ends with an info log, and no gateway is created.
            int totalBatchesCount = this.CustomAudienceBatchRepository.GetBatchesCount(args.CustomAudience.Id, false);

            if (totalBatchesCount == 0)
            {
                ExecutingContext.Current.Log.LogMessage(
                    string.Format(CultureInfo.InvariantCulture, "Cannot send batches of the custom audience {0}: not sent batches are not found.", args.CustomAudience.Id), LogLevel.Info, this);

                return;
            }

            // One gateway, built from the client id and account credentials, is shared by every
            // batch of every schema in this run.
            IKomfoGateway gateway = this.KomfoGatewayFactory.GetKomfoGateway(args.CustomAudience.KomfoClientId, args.AccountCredentials);

            // The fields are tested as flags, so several schemas can be sent in one run. For
            // example, Email|FacebookUid sends the email batches, skips phone numbers, and then
            // sends the Facebook uid batches.
            if (args.CustomAudience.FieldsToBeMatched.HasFlag(CustomAudienceSyncFields.Email))
            {
                this.SendBatches(args.CustomAudience, gateway, CustomAudienceBatchSchema.Emails);
            }

            if (args.CustomAudience.FieldsToBeMatched.HasFlag(CustomAudienceSyncFields.PhoneNumber))
            {
                this.SendBatches(args.CustomAudience, gateway, CustomAudienceBatchSchema.PhoneNumbers);
            }

            if (args.CustomAudience.FieldsToBeMatched.HasFlag(CustomAudienceSyncFields.FacebookUid))
            {
                this.SendBatches(args.CustomAudience, gateway, CustomAudienceBatchSchema.FacebookUids);
            }
        }

        /// <summary>
        /// For each schema, removals (DeltaMinus) are sent before additions (DeltaPlus).
        /// </summary>
        protected void SendBatches(CustomAudience customAudience, IKomfoGateway komfoGateway, CustomAudienceBatchSchema batchSchema)
        {
            this.SendBatches(customAudience, komfoGateway, batchSchema, CustomAudienceBatchType.DeltaMinus);
            this.SendBatches(customAudience, komfoGateway, batchSchema, CustomAudienceBatchType.DeltaPlus);
        }

        /// <summary>
        /// Asks the repository for the next batch of this type and schema again and again, until it
        /// returns a batch with IsEmpty set. The loop's progress depends on SendBatch setting
        /// IsSent and saving the batch through UpdateBatch.
        /// </summary>
        protected void SendBatches(CustomAudience customAudience, IKomfoGateway komfoGateway, CustomAudienceBatchSchema batchSchema, CustomAudienceBatchType batchType)
        {
            while (true)
            {
                CustomAudienceBatch customAudienceBatch = this.CustomAudienceBatchRepository.GetBatch(customAudience.Id, batchType, batchSchema, false);

                if (customAudienceBatch.IsEmpty)
                {
                    break;
                }

                this.SendBatch(customAudienceBatch, customAudience, komfoGateway);
            }
        }

        protected void SendBatch(
            CustomAudienceBatch customAudienceBatch,
            CustomAudience customAudience,
            IKomfoGateway komfoGateway)
        {
            // The cancel-request check runs once before the entries are loaded.
            this.CustomAudienceSyncCancelRequests.ThrowIfAdded(customAudience.Id);

            // ToList loads the entries once. BuildUsersData then gets a list, so its IList cast
            // succeeds and the query is not run a second time.
            var batchEntries = this.CustomAudienceBatchRepository.GetBatchEntriesData(customAudienceBatch).ToList();

            // A batch with no entry data gets no request, and it is neither marked nor updated
            // here.
            if (batchEntries.Count == 0)
            {
                return;
            }

            // The cancel check runs again after the entries are loaded, just before the remote
            // call.
            this.CustomAudienceSyncCancelRequests.ThrowIfAdded(customAudience.Id);

            UpdateUsersInCustomAudienceResponseData responseData;

            try
            {
                // Blocks on the task's Result until the gateway finishes the request at this
                // processor's priority and timeout. A failure from the task arrives wrapped in an
                // AggregateException.
                responseData =
                    komfoGateway.ExecuteByPriority(
                        komfoSession => this.ExecuteUpdateUsersInCustomAudienceRequestAsync(
                            komfoSession, customAudienceBatch.BatchType, customAudienceBatch.BatchSchema, customAudience.ExternalData.ExternalCustomAudienceId, batchEntries),
                        this.KomfoRequestPriority, 
                        this.KomfoRequestTimeout).Result;
            }
            catch (AggregateException aggregateException)
            {
                // Flatten merges nested aggregates into one level. Its first inner exception is
                // rethrown so callers see the underlying error instead of the wrapper. If there is
                // no inner exception, the original aggregate is rethrown.
                AggregateException flattenedException = aggregateException.Flatten();

                if (flattenedException.InnerException == null)
                {
                    throw;
                }

                throw flattenedException.InnerException;
            }

            // Marks the batch sent and records EntriesReceived from the service's response, which
            // is not the local entry count. UpdateBatch saves both values.
            customAudienceBatch.IsSent = true;
            customAudienceBatch.EntriesSent = responseData.EntriesReceived;

            this.CustomAudienceBatchRepository.UpdateBatch(customAudienceBatch);
        }

        /// <summary>
        /// Chooses the request by batch type: DeltaPlus adds users and DeltaMinus removes them. Any
        /// other type throws NotSupportedException before a request is built.
        /// </summary>
        protected async Task<UpdateUsersInCustomAudienceResponseData> ExecuteUpdateUsersInCustomAudienceRequestAsync(
            IAuthenticatedSession komfoSession,
            CustomAudienceBatchType batchType, 
            CustomAudienceBatchSchema batchSchema,
            string externalCustomAudienceId, 
            IEnumerable<CustomAudienceEntryData> batchEntries)
        {
            switch (batchType)
            {
                case CustomAudienceBatchType.DeltaPlus:
                    return await this.ExecuteAddUsersToCustomAudienceRequestAsync(komfoSession, batchSchema, externalCustomAudienceId, batchEntries);
                case CustomAudienceBatchType.DeltaMinus:
                    return await this.ExecuteRemoveUsersFromCustomAudienceRequestAsync(komfoSession, batchSchema, externalCustomAudienceId, batchEntries);
                default:
                    throw new NotSupportedException(
                        string.Format(CultureInfo.InvariantCulture, "Custom audience batch type {0} is not supported.", batchType));
            }
        }

        protected async Task<UpdateUsersInCustomAudienceResponseData> ExecuteAddUsersToCustomAudienceRequestAsync(
            IAuthenticatedSession komfoSession,
            CustomAudienceBatchSchema batchSchema,
            string externalCustomAudienceId, 
            IEnumerable<CustomAudienceEntryData> batchEntries)
        {
            // Builds an add-users request aimed at the external audience id. The users data comes
            // from BuildUsersData, and WithPolling is set on the request.
            IAddUsersToCustomAudienceRequest addUsersToCustomAudienceRequest = 
                komfoSession.Requests.Ads.CustomAudiences
                    .CustomAudienceId(externalCustomAudienceId)
                    .Users
                    .Add(builder => this.BuildUsersData(builder, batchSchema, batchEntries))
                    .WithPolling()
                    .Create();

            ExecutingContext.Current.Log.LogMessage(
                string.Format(CultureInfo.InvariantCulture, "Executing add users to custom audience request. External custom audience ID: {0}, batch schema: {1}", externalCustomAudienceId, Enum.GetName(typeof(CustomAudienceBatchSchema), batchSchema)), 
                LogLevel.Debug, 
                this);

            // Awaits the session's execution of the request. The whole response is logged at debug
            // level, and only its Data goes back to SendBatch.
            IAddUsersToCustomAudienceResponse addUsersToCustomAudienceResponse = await komfoSession.ExecuteAsync(addUsersToCustomAudienceRequest);

            ExecutingContext.Current.Log.LogObject(
                addUsersToCustomAudienceResponse, 
                "Received the response", 
                LogLevel.Debug, 
                this);

            return addUsersToCustomAudienceResponse.Data;
        }

        protected async Task<UpdateUsersInCustomAudienceResponseData> ExecuteRemoveUsersFromCustomAudienceRequestAsync(
            IAuthenticatedSession komfoSession,
            CustomAudienceBatchSchema batchSchema,
            string externalCustomAudienceId, 
            IEnumerable<CustomAudienceEntryData> batchEntries)
        {
            // Same as the add path, but it builds a remove-users request for the same audience,
            // using the same users data from BuildUsersData.
            IRemoveUsersFromCustomAudienceRequest removeUsersFromCustomAudienceRequest =
                komfoSession.Requests.Ads.CustomAudiences
                    .CustomAudienceId(externalCustomAudienceId)
                    .Users
                    .Remove(builder => this.BuildUsersData(builder, batchSchema, batchEntries))
                    .WithPolling()
                    .Create();

            ExecutingContext.Current.Log.LogMessage(
                string.Format(CultureInfo.InvariantCulture, "Executing remove users from custom audience request. External custom audience ID: {0}, batch schema: {1}", externalCustomAudienceId, Enum.GetName(typeof(CustomAudienceBatchSchema), batchSchema)),
                LogLevel.Debug,
                this);

            IRemoveUsersFromCustomAudienceResponse removeUsersFromCustomAudienceResponse =
                await komfoSession.ExecuteAsync(removeUsersFromCustomAudienceRequest);

            ExecutingContext.Current.Log.LogObject(
                                removeUsersFromCustomAudienceResponse,
                "Received the response",
                                LogLevel.Debug,
                                this);

            return removeUsersFromCustomAudienceResponse.Data;
        }

        /// <summary>
        /// Fills the builder with the values for the schema and returns it ready for Create. An
        /// unknown schema throws NotSupportedException.
        /// </summary>
        protected ICreateCalling<UpdateUsersInCustomAudienceConfiguration> BuildUsersData(
            IUpdateUsersInCustomAudienceBuilder builder, CustomAudienceBatchSchema batchSchema, IEnumerable<CustomAudienceEntryData> batchEntries)
        {
            // Uses the sequence directly when it is already a list and materializes it otherwise.
            // This lets the Facebook uid case enumerate the entries twice without running the
            // source twice.
            IList<CustomAudienceEntryData> batchEntriesList = batchEntries as IList<CustomAudienceEntryData> ?? batchEntries.ToList();
            switch (batchSchema)
            {
                case CustomAudienceBatchSchema.Emails:
                    // Sends EmailHash values with WithHashing(true). The phone number case below
                    // does the same with PhoneNumberHash.
                    return builder.Emails(batchEntriesList.Select(batchEntry => batchEntry.EmailHash)).WithHashing(true);
                case CustomAudienceBatchSchema.PhoneNumbers:
                    return builder.PhoneNumbers(batchEntriesList.Select(batchEntry => batchEntry.PhoneNumberHash)).WithHashing(true);
                case CustomAudienceBatchSchema.FacebookUids:
                    // Facebook uids are sent together with the distinct application ids of the
                    // batch. For example, entries with app ids A, A and B pass only A and B, while
                    // all three uids are passed. This case does not call WithHashing.
                    return builder.FacebookIds(batchEntriesList.Select(batchEntry => batchEntry.FacebookUid)).FacebookApplicationsIds(batchEntriesList.Select(batchEntry => batchEntry.FacebookAppId).Distinct());
                default:
                    throw new NotSupportedException(
                       string.Format(CultureInfo.InvariantCulture, "Custom audience batch schema {0} is not supported.", batchSchema));
            }
        }
    }
}
