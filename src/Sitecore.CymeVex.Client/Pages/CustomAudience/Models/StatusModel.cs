/*
 * Status section of a summary: audience status, enabled actions and campaign status. All three are
 * built in the constructor, so nested properties can be set directly.
 */
namespace Sitecore.CymeVex.Client.Pages.CustomAudience.Models
{
  using System;

  [Serializable]
  public class StatusModel
  {
    public StatusModel()
    {
      this.CustomAudienceStatus = new CustomAudienceStatusModel();
      this.CustomAudienceActions = new CustomAudienceActionsModel();
      this.CampaignStatus = new CampaignStatusModel();
    }

    public CustomAudienceStatusModel CustomAudienceStatus { get; set; }

    public CustomAudienceActionsModel CustomAudienceActions { get; set; }

    public CampaignStatusModel CampaignStatus { get; set; }
  }
}
