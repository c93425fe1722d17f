/*
 * Top-level action flags for a custom audience, split into audience actions and synchronization
 * actions; the constructor builds both groups.
 */
namespace Sitecore.CymeVex.Client.Pages.CustomAudience.Models
{
  using System;

  [Serializable]
  public class CustomAudienceActionsModel
  {
    public CustomAudienceActionsModel()
    {
      this.CustomAudience = new CustomAudienceActionGroupModel();
      this.Synchronization = new CustomAudienceSyncActionGroupModel();
    }

    public CustomAudienceActionGroupModel CustomAudience { get; set; }

    public CustomAudienceSyncActionGroupModel Synchronization { get; set; }
  }
}
