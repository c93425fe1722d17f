/*
 * Creates the Komfo campaign for a newly posted custom audience and writes the returned campaign
 * id into args.CustomAudience.ExternalData. On a resumed posting that already has an external
 * campaign id, it logs the fact and returns. Otherwise it loads the campaign activity definition,
 * builds a polling new-campaign request from the analytics query-string key setting, the
 * ShortID-encoded campaign id and the definition's name and description, and runs it through the
 * client's gateway. It blocks on that request and unwraps any failure before storing the id.
 */
namespace Sitecore.CymeVex.Pipelines.PostNewCustomAudience.Processors
{
    using System;
    using System.Globalization;
    using Abstractions;
    using Data;
    using Diagnostics;
    using Infrastructure;
    using Infrastructure.Logging;
    using Marketing.Definitions;
    using Marketing.Definitions.Campaigns;
    using KomfoSharp.Sessions.Authenticated.Requests.Ads.Campaigns.New;

    public class CreateCampaignInKomfo : KomfoRequestProcessor
    {
        #region Public constructors

        /// <summary>
        /// Uses the default definition manager for campaign activities, High priority and a
        /// two-minute timeout.
        /// </summary>
        public CreateCampaignInKomfo(
            KomfoGateway.IKomfoGatewayFactory komfoGatewayFactory,
            ISettings settings
        ) : this(
            komfoGatewayFactory,
            settings,
            DefinitionManagerFactory.Default.GetDefinitionManager<ICampaignActivityDefinition>(),
            KomfoGateway.KomfoRequestPriority.High,
            TimeSpan.FromMinutes(2)
        )
        { }

        public CreateCampaignInKomfo(
           KomfoGateway.IKomfoGatewayFactory komfoGatewayFactory,
           ISettings settings,
           IDefinitionManager<ICampaignActivityDefinition> campaignDefinitionManager,
           KomfoGateway.KomfoRequestPriority komfoRequestPriority,
           TimeSpan komfoRequestTimeout
        ) : base (komfoGatewayFactory, komfoRequestPriority, komfoRequestTimeout)
        {
            Settings = settings;
            CampaignDefinitionManager = campaignDefinitionManager;
        }

        #endregion

        #region Protected properties

        protected IDefinitionManager<ICampaignActivityDefinition> CampaignDefinitionManager { get; private set; }
        protected ISettings Settings { get; private set; }

        #endregion

        #region Public methods

        public void Process(PostNewCustomAudiencePipelineArgs args)
        {
            // A campaign is created on a fresh posting, and also on a resume when no external
            // campaign id was saved. A retried posting therefore does not create a second campaign
            // once the id from the first attempt has been stored.
            if (args.ResumeFailedPosting &&
                !string.IsNullOrEmpty(args.CustomAudience.ExternalData.ExternalCampaignId)
            )
            {
                ExecutingContext.Current.Log.LogMessage(
                    "Resume posting: external campaign ID exists. Skip campaign creation in Komfo.", LogLevel.Info, this
                );

                return;
            }

            // The definition is always read in the "en" culture, whatever the current context
            // culture is. The assert below throws when no definition exists for the campaign id.
            var campaignActivityDefinition = this.CampaignDefinitionManager.Get(
                new ID(args.CustomAudience.CampaignId), CultureInfo.GetCultureInfo("en")
            );

            Assert.IsNotNull(campaignActivityDefinition, "campaignActivityDefinition != null");

            var komfoGateway = KomfoGatewayFactory.GetKomfoGateway(
                args.CustomAudience.KomfoClientId, args.AccountCredentials
            );

            INewCampaignResponse newCampaignResponse;

            try
            {
                newCampaignResponse = komfoGateway
                    .ExecuteByPriority(
                        async komfoSession => // Create
                        {
                            // The external campaign key comes from the
                            // Analytics.CampaignQueryStringKey setting, and the external id is the
                            // ShortID encoding of the campaign id.
                            var campaignRequest = komfoSession.Requests.Ads.Campaigns.New((newCampaign) =>
                                newCampaign
                                .ExternalCampaignKey(Settings.GetSetting("Analytics.CampaignQueryStringKey"))
                                .ExternalCampaignId(ShortID.Encode(args.CustomAudience.CampaignId))
                                .Name(campaignActivityDefinition.Name)
                                .Description(campaignActivityDefinition.Description)
                            )
                            .WithPolling()
                            .Create();

                            Sitecore.CymeVex.Infrastructure.ExecutingContext.Current.Log.LogObject(
                                campaignRequest, "Execute request", LogLevel.Info, this
                            );

                            return await komfoSession.ExecuteAsync(campaignRequest);
                        },
                        KomfoRequestPriority,
                        KomfoRequestTimeout
                    ).Result;
            }
            catch (AggregateException aggregateException)
            {
                // Flatten unwraps nested AggregateExceptions so that the first inner exception
                // from the gateway or session reaches the caller.
                var exception = aggregateException.Flatten();

                if (exception.InnerException != null)
                    throw exception.InnerException;

                throw;
            }

            ExecutingContext.Current.Log.LogObject(
                newCampaignResponse, "Received response", LogLevel.Info, this
            );

            // Writing the id onto the shared audience object is what the resume check at the top
            // of Process reads on a later retry.
            args.CustomAudience.ExternalData.ExternalCampaignId = newCampaignResponse.Data.CampaignId;
        }

        #endregion
    }
}
