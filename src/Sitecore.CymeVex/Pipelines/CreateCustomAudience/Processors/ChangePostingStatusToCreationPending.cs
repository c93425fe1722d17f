/*
 * Pipeline processor that records a posting status of CreationRequested with progress Pending for
 * the audience, through the manager.
 */
using Sitecore.CymeVex.Domain;
using Sitecore.CymeVex.Domain.Model;

namespace Sitecore.CymeVex.Pipelines.CreateCustomAudience.Processors
{
  public class ChangePostingStatusToCreationPending
  {
    public ChangePostingStatusToCreationPending(ICustomAudienceManager customAudienceManager)
    {
      CustomAudienceManager = customAudienceManager;
    }

    protected ICustomAudienceManager CustomAudienceManager { get; private set; }

    public void Process(CreateCustomAudiencePipelineArgs args)
    {
      // The status is keyed only by the audience id, so args.CustomAudience must be non-null when
      // this step runs.
      CustomAudienceManager.UpdatePostingStatus(new CustomAudiencePostingStatus(args.CustomAudience.Id)
      {
        PostingState = CustomAudiencePostingState.CreationRequested,
        PostingProgress = CustomAudiencePostingProgress.Pending
      });
    }
  }
}
