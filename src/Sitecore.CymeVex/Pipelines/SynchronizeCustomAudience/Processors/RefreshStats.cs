/*
 * Refreshes the statistics of a custom audience during synchronization. It marks the audience as
 * retrieving stats, stops if a cancel request is pending, then asks the remote ads service for the
 * audience status with polling, through a gateway built for the audience's client id and account
 * credentials. The gateway call is made synchronous by blocking on its task, so failures arrive
 * wrapped and are unwrapped before rethrowing. The response's invalid-entry count and approximate
 * size are then written into the stored sync status.
 */
namespace Sitecore.CymeVex.Pipelines.SynchronizeCustomAudience.Processors
{
    using System;
    using KomfoSharp.Sessions.Authenticated;
    using KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.CustomAudience.Fluent;
    using KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.CustomAudience.Status;
    using KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.CustomAudience.Status.Fluent;
    using KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.Fluent;
    using KomfoSharp.Sessions.Authenticated.Requests.Ads.Fluent;
    using KomfoSharp.Sessions.Authenticated.Requests.Fluent;
    using Sitecore.Diagnostics;
    using Sitecore.CymeVex.Domain;
    using Sitecore.CymeVex.Domain.Model;
    using Sitecore.CymeVex.Infrastructure;
    using Sitecore.CymeVex.Infrastructure.Logging;
    using Sitecore.CymeVex.KomfoGateway;
    using Sitecore.CymeVex.Requests;

    /// <summary>
    /// The base class supplies the gateway factory, request priority and request timeout that
    /// Process uses.
    /// </summary>
    public class RefreshStats : KomfoRequestProcessor, ICustomAudienceSynchronizeProcessor
    {
        #region [Constructors]

        /// <summary>
        /// Defaults to medium request priority and a two-minute request timeout.
        /// </summary>
        public RefreshStats([NotNull]ICustomAudienceSyncCancelRequests customAudienceSyncCancelRequests, [NotNull]ICustomAudienceManager customAudienceManager,
            [NotNull]IKomfoGatewayFactory komfoGatewayFactory)
            : this(
                customAudienceSyncCancelRequests, customAudienceManager, komfoGatewayFactory, KomfoRequestPriority.Medium,
                TimeSpan.FromMinutes(2))
        {
        }

        public RefreshStats([NotNull]ICustomAudienceSyncCancelRequests customAudienceSyncCancelRequests, [NotNull]ICustomAudienceManager customAudienceManager,
            [NotNull]IKomfoGatewayFactory komfoGatewayFactory, KomfoRequestPriority komfoRequestPriority, TimeSpan komfoRequestTimeout)
            : base(komfoGatewayFactory, komfoRequestPriority, komfoRequestTimeout)
        {
            this.CustomAudienceSyncCancelRequests = customAudienceSyncCancelRequests;
            this.CustomAudienceManager = customAudienceManager;
        }

        #endregion

        #region [Properties]

        [NotNull]
        protected ICustomAudienceSyncCancelRequests CustomAudienceSyncCancelRequests { get; private set; }

        [NotNull]
        protected ICustomAudienceManager CustomAudienceManager { get; private set; }

        #endregion

        #region [Methods]

        /// <summary>
        /// Expects args.CustomAudience to be set. The credential and external-id assertions run
        /// only after the state change and the cancel check.
        /// </summary>
        public void Process([NotNull]SynchronizeCustomAudiencePipelineArgs args)
        {
            // The state is entered before the cancel check and the assertions, so an audience that
            // is cancelled or missing data is already marked as retrieving stats when the
            // exception is thrown.
            CustomAudienceSynchronizeProcessor.EnterState(
                this, args.CustomAudience.Id, SynchronizeCustomAudienceStates.StatsRetrieving(CustomAudienceSync.States), this.CustomAudienceManager);
            // Throws if a cancel was requested for this audience id, so no remote request is sent
            // for a cancelled sync.
            this.CustomAudienceSyncCancelRequests.ThrowIfAdded(args.CustomAudience.Id);

            Assert.IsNotNull(args.AccountCredentials, "args.AccountCredentials != null");
            Assert.IsFalse(args.CustomAudience.KomfoClientId == Guid.Empty, "args.CustomAudience.KomfoClientId == Guid.Empty");
            Assert.IsNotNull(args.CustomAudience.ExternalData, "args.CustomAudience.ExternalData != null");
            Assert.IsNotNullOrEmpty(
                args.CustomAudience.ExternalData.ExternalCustomAudienceId, "args.CustomAudience.ExternalData.ExternalCustomAudienceId is not null or empty");
            IKomfoGateway komfoGateway = this.KomfoGatewayFactory.GetKomfoGateway(args.CustomAudience.KomfoClientId, args.AccountCredentials);

            ICustomAudienceStatusResponse statusResponse;

            try
            {
                // Reading Result blocks until the prioritized request finishes or fails, and any
                // failure reaches the caller as an AggregateException.
                statusResponse = komfoGateway.ExecuteByPriority(
                    async komfoSession =>
                    {
                        ICustomAudienceStatusRequest statusRequest =
                            komfoSession.Requests.Ads.CustomAudiences.CustomAudienceId(
                                args.CustomAudience.ExternalData.ExternalCustomAudienceId)
                                .Status.WithPolling().Create();
                        ExecutingContext.Current.Log.LogObject(statusRequest, "Executing request", LogLevel.Trace, this);
                        return await komfoSession.ExecuteAsync(statusRequest);
                    }, this.KomfoRequestPriority, this.KomfoRequestTimeout).Result;
            }
            catch (AggregateException exception)
            {
                // Flatten merges nested aggregates so that their inner exceptions sit at one
                // level, and the first of them is thrown in place of the wrapper.
                AggregateException flatAggregateException = exception.Flatten();
                if (flatAggregateException.InnerException == null)
                {
                    // With no inner exception there is nothing to unwrap, so the original
                    // aggregate is rethrown unchanged.
                    throw;
                }

                throw flatAggregateException.InnerException;
            }

            ExecutingContext.Current.Log.LogObject(statusResponse, "Received response", LogLevel.Trace, this);

            CustomAudienceSyncStatus syncStatus = this.CustomAudienceManager.GetSyncStatus(
                args.CustomAudience.Id);
            // A stored status must already exist for this audience. Only the two stat fields below
            // are overwritten, and every other field keeps its stored value.
            Assert.IsFalse(syncStatus.IsEmpty, "syncStatus.IsEmpty");
            syncStatus.InvalidEntries = statusResponse.Data.InvalidEntries;
            syncStatus.ApproximateSize = statusResponse.Data.ApproximateSize;
            this.CustomAudienceManager.UpdateSyncStatus(syncStatus);
        }

        #endregion
    }
}
