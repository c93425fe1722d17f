/*
 * Pipeline processor that deletes the audience by id through the repository; it does no lookup or
 * check first.
 */
using Sitecore.CymeVex.Domain.Repositories;

namespace Sitecore.CymeVex.Pipelines.DeleteCustomAudience.Processors
{
  public class DeleteCustomAudience
  {
    public DeleteCustomAudience(ICustomAudienceRepository customAudienceRepository)
    {
      CustomAudienceRepository = customAudienceRepository;
    }
    
    protected ICustomAudienceRepository CustomAudienceRepository { get; private set; }

    public void Process(DeleteCustomAudiencePipelineArgs args)
    {
      CustomAudienceRepository.DeleteCustomAudience(args.CustomAudienceId);
    }
  }
}
