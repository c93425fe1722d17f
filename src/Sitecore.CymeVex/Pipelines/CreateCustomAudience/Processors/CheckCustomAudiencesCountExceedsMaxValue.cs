/*
 * Guard step for audience creation. It counts the audiences that already exist for the audience's
 * client and throws CustomAudiencesCountExceedsMaxValueException once that count has reached the
 * limit. The exception leaves Process, so any later step is not reached from here. The limit comes
 * from SettingsConfiguration by default, or it is passed directly to the second constructor.
 */
using System.Globalization;
using Sitecore.CymeVex.Domain;
using Sitecore.CymeVex.Domain.Repositories;
using Sitecore.CymeVex.Infrastructure;
using Sitecore.CymeVex.Infrastructure.Configuration.Model;
using Sitecore.CymeVex.Infrastructure.Logging;

namespace Sitecore.CymeVex.Pipelines.CreateCustomAudience.Processors
{
  public class CheckCustomAudiencesCountExceedsMaxValue
  {
    /// <summary>
    /// The limit is read once, at construction, so a settings change made later does not reach an
    /// existing instance.
    /// </summary>
    public CheckCustomAudiencesCountExceedsMaxValue(ICustomAudienceRepository customAudienceRepository)
      : this(customAudienceRepository, ExecutingContext.Current.Configuration.Get<SettingsConfiguration>().MaxCustomAudiencesCountPerKomfoClient)
    {
    }
    
    public CheckCustomAudiencesCountExceedsMaxValue(ICustomAudienceRepository customAudienceRepository, int maxCustomAudiencesCountPerKomfoClient)
    {
      CustomAudienceRepository = customAudienceRepository;
      MaxCustomAudiencesCountPerKomfoClient = maxCustomAudiencesCountPerKomfoClient;
    }
    
    protected int MaxCustomAudiencesCountPerKomfoClient { get; private set; }

    protected ICustomAudienceRepository CustomAudienceRepository { get; private set; }

    public void Process(CreateCustomAudiencePipelineArgs args)
    {
      var customAudiencesCount = CustomAudienceRepository.GetCustomAudiencesCount(args.CustomAudience.KomfoClientId);
      ExecutingContext.Current.Log.LogMessage(string.Format(CultureInfo.InvariantCulture, "Custom audiences count: {0}. Max count: {1}", customAudiencesCount, MaxCustomAudiencesCountPerKomfoClient), LogLevel.Debug, this);
      // With a limit of 10, a client holding 9 audiences passes and may gain a tenth, while one
      // holding 10 throws. A limit of zero or less rejects every creation.
      if (customAudiencesCount >= MaxCustomAudiencesCountPerKomfoClient)
      {
        throw new CustomAudiencesCountExceedsMaxValueException(args.CustomAudience.KomfoClientId);
      }
    }
  }
}
