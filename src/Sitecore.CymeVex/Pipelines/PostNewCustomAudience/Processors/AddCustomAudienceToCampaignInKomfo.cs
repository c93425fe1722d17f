/*
 * Adds an existing custom audience to a campaign in Komfo, using the campaign and audience IDs
 * already stored in `args.CustomAudience.ExternalData`. Each remote call is built inside a lambda
 * and handed to the gateway's `ExecuteByPriority` with the priority and timeout kept by the base
 * class. The caller blocks on `.Result`, and failures are unwrapped from `AggregateException`
 * before being rethrown. When a failed posting is being resumed, the campaign's current audiences
 * are fetched first, and the add is skipped if the audience is already attached.
 */
using System;
using System.Linq;
using KomfoSharp.Sessions.Authenticated.Requests.Ads.Campaigns.Campaign.CustomAudiences;
using KomfoSharp.Sessions.Authenticated.Requests.Ads.Campaigns.Campaign.CustomAudiences.Update.Add;
using Sitecore.CymeVex.KomfoGateway;
using Sitecore.CymeVex.Infrastructure.Logging;

namespace Sitecore.CymeVex.Pipelines.PostNewCustomAudience.Processors
{
  public class AddCustomAudienceToCampaignInKomfo : KomfoRequestProcessor
  {
    /// <summary>
    /// Defaults to high priority and a two-minute timeout per request.
    /// </summary>
    public AddCustomAudienceToCampaignInKomfo(IKomfoGatewayFactory komfoGatewayFactory)
      : this(komfoGatewayFactory, KomfoRequestPriority.High, TimeSpan.FromMinutes(2))
    {
    }

    public AddCustomAudienceToCampaignInKomfo(IKomfoGatewayFactory komfoGatewayFactory, KomfoRequestPriority komfoRequestPriority, TimeSpan komfoRequestTimeout)
      : base(komfoGatewayFactory, komfoRequestPriority, komfoRequestTimeout)
    {
    }

    public void Process(PostNewCustomAudiencePipelineArgs args)
    {
      var komfoGateway = KomfoGatewayFactory.GetKomfoGateway(args.CustomAudience.KomfoClientId, args.AccountCredentials);
      // The membership check runs only on resume, so that re-running a half-finished posting does
      // not add the audience to the campaign a second time.
      if (args.ResumeFailedPosting)
      {
        ICampaignCustomAudiencesResponse campaignCustomAudiences;
        try
        {
          // `.Result` blocks this thread until the gateway task finishes, so any failure arrives
          // wrapped in an `AggregateException`.
          campaignCustomAudiences = komfoGateway.ExecuteByPriority(async komfoSession =>
          {
            var campaignCustomAudiencesRequest = komfoSession.Requests.Ads
              .Campaigns.CampaignId(args.CustomAudience.ExternalData.ExternalCampaignId)
              .CustomAudiences.WithPolling(_ => null).Create();
            Infrastructure.ExecutingContext.Current.Log.LogObject(campaignCustomAudiencesRequest, "Execute request", Infrastructure.Logging.LogLevel.Debug, this);
            return await komfoSession.ExecuteAsync(campaignCustomAudiencesRequest);
          }, KomfoRequestPriority, KomfoRequestTimeout).Result;
        }
        catch (AggregateException ex)
        {
          // `Flatten` merges nested aggregates so that the first real exception can be rethrown
          // and callers see its own type. If there is no inner exception, the original aggregate
          // is rethrown unchanged.
          var flatten = ex.Flatten();
          if (flatten.InnerException == null)
          {
            throw;
          }
          throw flatten.InnerException;
        }
        
        Infrastructure.ExecutingContext.Current.Log.LogObject(campaignCustomAudiences, "Received response", Infrastructure.Logging.LogLevel.Debug, this);
        // Uses a case-sensitive invariant-culture match. For example, a listed ID "123" equals the
        // stored "123" (Compare returns 0), so posting stops here; "ABC" against "abc" does not
        // match, and the add still runs.
        if (campaignCustomAudiences.Data.Any(audience => string.Compare(audience.Id, args.CustomAudience.ExternalData.ExternalCustomAudienceId, StringComparison.InvariantCulture) == 0))
        {
          Infrastructure.ExecutingContext.Current.Log.LogMessage("Resume posting: custom audience is already added to campaign in Komfo.", LogLevel.Debug, this);
          return;
        }
      }

      // Reached on a fresh posting, or on a resume where the audience was not found in the
      // campaign.
      IAddCustomAudienceToCampaignResponse addCustomAudienceResponse;
      try
      {
        addCustomAudienceResponse = komfoGateway.ExecuteByPriority(
          async komfoSession =>
          {
            var addCustomAudienceRequest = komfoSession.Requests.Ads
              .Campaigns.CampaignId(args.CustomAudience.ExternalData.ExternalCampaignId)
              .CustomAudiences.Add(builder => builder
              .CustomAudienceId(args.CustomAudience.ExternalData.ExternalCustomAudienceId))
              .WithPolling(_ => null).Create();
            Infrastructure.ExecutingContext.Current.Log.LogObject(addCustomAudienceRequest, "Execute request", Infrastructure.Logging.LogLevel.Debug, this);
            return await komfoSession.ExecuteAsync(addCustomAudienceRequest);
          }, KomfoRequestPriority, KomfoRequestTimeout).Result;
      }
      catch (AggregateException ex)
      {
        var flatten = ex.Flatten();
        if (flatten.InnerException == null)
        {
          throw;
        }
        throw flatten.InnerException;
      }
      
      // The response is only logged; nothing from it is written back to the args.
      Infrastructure.ExecutingContext.Current.Log.LogObject(addCustomAudienceResponse, "Received response", Infrastructure.Logging.LogLevel.Debug, this);
    }
  }
}
