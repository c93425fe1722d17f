/*
 * Creates a new custom audience in Komfo from the local audience's name and description, then
 * stores the returned Komfo ID in `args.CustomAudience.ExternalData.ExternalCustomAudienceId`. A
 * resumed posting that already holds such an ID skips creation, so no duplicate remote audience is
 * made. The call goes through the gateway's priority executor and blocks on its result, unwrapping
 * `AggregateException` as the add-to-campaign processor does.
 */
using System;
using KomfoSharp.Model;
using KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.New;
using Sitecore.CymeVex.KomfoGateway;

namespace Sitecore.CymeVex.Pipelines.PostNewCustomAudience.Processors
{
  public class CreateCustomAudienceInKomfo : KomfoRequestProcessor
  {
    public CreateCustomAudienceInKomfo(IKomfoGatewayFactory komfoGatewayFactory)
      : this(komfoGatewayFactory, KomfoRequestPriority.High, TimeSpan.FromMinutes(2))
    {
    }

    public CreateCustomAudienceInKomfo(IKomfoGatewayFactory komfoGatewayFactory, KomfoRequestPriority komfoRequestPriority, TimeSpan komfoRequestTimeout)
      : base(komfoGatewayFactory, komfoRequestPriority, komfoRequestTimeout)
    {
    }

    public void Process(PostNewCustomAudiencePipelineArgs args)
    {
      // The skip needs both conditions. On a resume with a null or empty ID, the audience is
      // created anew. On a non-resume run, creation always happens, even if an ID is already set.
      if (args.ResumeFailedPosting && !string.IsNullOrEmpty(args.CustomAudience.ExternalData.ExternalCustomAudienceId))
      {
        Infrastructure.ExecutingContext.Current.Log.LogMessage("Resume posting: external custom audience ID exists. Skip custom audience creation in Komfo.", Infrastructure.Logging.LogLevel.Debug, this);
        return;
      }

      var komfoGateway = KomfoGatewayFactory.GetKomfoGateway(args.CustomAudience.KomfoClientId, args.AccountCredentials);
      INewCustomAudienceResponse newCustomAudienceResponse;
      try
      {
        newCustomAudienceResponse = komfoGateway.ExecuteByPriority(
          async komfoSession =>
          {
            var newCustomAudienceRequest = komfoSession.Requests.Ads.CustomAudiences.New(builder => builder
              .Name(args.CustomAudience.Name)
              .Description(args.CustomAudience.Description))
              .WithPolling(_ => null).Create();
            Infrastructure.ExecutingContext.Current.Log.LogObject(newCustomAudienceRequest, "Execute request", Infrastructure.Logging.LogLevel.Debug, this);
            return await komfoSession.ExecuteAsync(newCustomAudienceRequest);
          }, KomfoRequestPriority, KomfoRequestTimeout).Result;
      }
      catch (AggregateException ex)
      {
        // Rethrows the first real exception rather than the wrapper; if there is none, the
        // aggregate itself is rethrown.
        var flatten = ex.Flatten();
        if (flatten.InnerException == null)
        {
          throw;
        }
        throw flatten.InnerException;
      }
      
      Infrastructure.ExecutingContext.Current.Log.LogObject(newCustomAudienceResponse, "Received response", Infrastructure.Logging.LogLevel.Debug, this);
      // Saving the new ID lets a later resume skip creation, and gives the add-to-campaign step
      // the ID it reads.
      args.CustomAudience.ExternalData.ExternalCustomAudienceId = newCustomAudienceResponse.Data.CustomAudienceId;
    }
  }
}
