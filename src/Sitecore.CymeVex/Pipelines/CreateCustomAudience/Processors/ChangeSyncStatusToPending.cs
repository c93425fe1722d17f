/*
 * Pipeline processor that records a sync status for the audience, with progress Pending and the
 * schedule marked Active, through the manager.
 */
using Sitecore.CymeVex.Domain;
using Sitecore.CymeVex.Domain.Model;

namespace Sitecore.CymeVex.Pipelines.CreateCustomAudience.Processors
{
  public class ChangeSyncStatusToPending
  {
    public ChangeSyncStatusToPending(ICustomAudienceManager customAudienceManager)
    {
      CustomAudienceManager = customAudienceManager;
    }

    protected ICustomAudienceManager CustomAudienceManager { get; private set; }

    public void Process(CreateCustomAudiencePipelineArgs args)
    {
      // Only the audience id is read from the args, so the audience must be non-null here.
      CustomAudienceManager.UpdateSyncStatus(new CustomAudienceSyncStatus(args.CustomAudience.Id)
      {
        SyncProgress = CustomAudienceSyncProgress.Pending,
        SyncSchedule = CustomAudienceSyncSchedule.Active
      });
    }
  }
}
