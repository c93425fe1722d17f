/*
 * Root model for a custom audience page, bundling the audience settings, its contact list, its
 * campaign and the status tree. The constructor fills every branch with an empty model, so a new
 * summary serializes with all four sections present.
 */
namespace Sitecore.CymeVex.Client.Pages.CustomAudience.Models
{
  using System;

  [Serializable]
  public class CustomAudienceSummaryModel
  {
    public CustomAudienceSummaryModel()
    {
      this.CustomAudience = new CustomAudienceModel();
      this.ContactList = new ContactListModel();
      this.Campaign = new CampaignModel();
      this.Status = new StatusModel();
    }

    public CustomAudienceModel CustomAudience { get; set; }

    public ContactListModel ContactList { get; set; }

    public CampaignModel Campaign { get; set; }

    public StatusModel Status { get; set; }
  }
}
