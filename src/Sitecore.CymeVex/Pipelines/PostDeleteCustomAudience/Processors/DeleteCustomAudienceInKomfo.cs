/*
 * Removes a custom audience from Komfo as one step of the post-delete pipeline. Process first
 * asserts that the credentials, the Komfo client id, the external data and the external audience
 * id are present. It then gets a gateway for that client and runs a polling delete request through
 * it at the configured priority and timeout, blocking until the request finishes. If Komfo reports
 * the row as not found, the audience counts as already gone and the response is null. Any other
 * provider error is rethrown to the pipeline, and the response, which may be null, is logged at
 * the end.
 */
namespace Sitecore.CymeVex.Pipelines.PostDeleteCustomAudience.Processors
{
    using System;
    using Diagnostics;
    using Infrastructure;
    using Infrastructure.Logging;
    using KomfoSharp.Provider;

    public class DeleteCustomAudienceInKomfo : KomfoRequestProcessor
    {
        #region Public constructors

        /// <summary>
        /// Defaults to High priority and a two-minute timeout for the Komfo request.
        /// </summary>
        public DeleteCustomAudienceInKomfo(
            KomfoGateway.IKomfoGatewayFactory komfoGatewayFactory
        ) : this(
            komfoGatewayFactory, KomfoGateway.KomfoRequestPriority.High, TimeSpan.FromMinutes(2)
        )
        { }

        public DeleteCustomAudienceInKomfo(
            KomfoGateway.IKomfoGatewayFactory komfoGatewayFactory,
            KomfoGateway.KomfoRequestPriority komfoRequestPriority,
            TimeSpan komfoRequestTimeout
        ) : base (
            komfoGatewayFactory, komfoRequestPriority, komfoRequestTimeout
        )
        { }

        #endregion

        #region Public methods

        public void Process(
            PostDeleteCustomAudiencePipelineArgs args
        )
        {
            Assert.IsNotNull(args.AccountCredentials, "args.AccountCredentials != null");

            Assert.IsFalse(
                args.CustomAudience.KomfoClientId == Guid.Empty, "args.CustomAudience.KomfoClientId == Guid.Empty"
            );

            Assert.IsNotNull(args.CustomAudience.ExternalData, "args.CustomAudience.ExternalData != null");

            Assert.IsNotNullOrEmpty(
                args.CustomAudience.ExternalData.ExternalCustomAudienceId,
                "args.CustomAudience.ExternalData.ExternalCustomAudienceId is not null or empty"
            );

            // The gateway is chosen by client id and credentials, so both were asserted before
            // this point.
            var komfoGateway = KomfoGatewayFactory.GetKomfoGateway(
                args.CustomAudience.KomfoClientId, args.AccountCredentials
            );

            KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.CustomAudience.
                ICustomAudienceDeleteResponse
                customAudienceResponse;

            try
            {
                // Reading .Result blocks the pipeline thread until the async delegate completes,
                // and any failure inside it arrives wrapped in an AggregateException.
                customAudienceResponse = komfoGateway
                    .ExecuteByPriority(
                        async komfoSession => // Delete custom audience
                        {
                            var customAudienceRequest = komfoSession.Requests.Ads
                                .CustomAudiences
                                .CustomAudienceId(args.CustomAudience.ExternalData.ExternalCustomAudienceId)
                                .Delete()
                                .WithPolling()
                                .Create();

                            ExecutingContext.Current.Log.LogObject(
                                customAudienceRequest, "Execute request", LogLevel.Info, this
                            );

                            try
                            {
                                return await komfoSession.ExecuteAsync(customAudienceRequest);
                            }
                            catch (KomfoProviderException ex)
                            {
                                // A missing remote row means the audience has already been
                                // deleted, so the step succeeds with a null response instead of
                                // failing. Every other status keeps the original exception.
                                if (ex.KomfoStatusCode == KomfoSharp.Provider.KomfoStatusCode.RowNotFound)
                                    return null;
                                else
                                    throw;
                            }
                        },
                        KomfoRequestPriority,
                        KomfoRequestTimeout
                    ).Result;
            }
            catch (AggregateException aggregateException)
            {
                // Flatten merges nested AggregateExceptions so that the first real exception, such
                // as a KomfoProviderException, reaches the caller instead of the wrapper. A bare
                // rethrow is used only when there is no inner exception.
                var exception = aggregateException.Flatten();

                if (exception.InnerException != null)
                    throw exception.InnerException;

                throw;
            }

            ExecutingContext.Current.Log.LogObject(
                customAudienceResponse, "Received response", LogLevel.Info, this
            );
        }

        #endregion
    }
}
