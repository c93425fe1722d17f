/*
 * Campaign status block with dates as strings; CampaignExists records whether the linked campaign
 * was found.
 */
namespace Sitecore.CymeVex.Client.Pages.CustomAudience.Models
{
  using System;

  [Serializable]
  public class CampaignStatusModel
  {
    public string StartDate { get; set; }

    public string EndDate { get; set; }

    public string CreatedDate { get; set; }

    public string CreatedBy { get; set; }

    public bool CampaignExists { get; set; }
  }
}
