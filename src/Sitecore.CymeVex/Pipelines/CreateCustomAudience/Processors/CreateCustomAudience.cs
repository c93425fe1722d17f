/*
 * Pipeline processor that logs the audience at debug level and then saves it through the
 * repository.
 */
using Sitecore.CymeVex.Domain.Repositories;
using Sitecore.CymeVex.Infrastructure;
using Sitecore.CymeVex.Infrastructure.Logging;

namespace Sitecore.CymeVex.Pipelines.CreateCustomAudience.Processors
{
  public class CreateCustomAudience
  {
    public CreateCustomAudience(ICustomAudienceRepository customAudienceRepository)
    {
      CustomAudienceRepository = customAudienceRepository;
    }
    
    protected ICustomAudienceRepository CustomAudienceRepository { get; private set; }

    public void Process(CreateCustomAudiencePipelineArgs args)
    {
      ExecutingContext.Current.Log.LogObject(args.CustomAudience, "Create custom audience", LogLevel.Debug, this);
      // The log entry comes first, so the audience is recorded even when the save throws.
      CustomAudienceRepository.CreateCustomAudience(args.CustomAudience);
    }
  }
}
