/*
 * Serializable description of one campaign for the custom audience pages; its dates and status are
 * held as preformatted strings, not date or enum types.
 */
namespace Sitecore.CymeVex.Client.Pages.CustomAudience.Models
{
  using System;

  [Serializable]
  public class CampaignModel
  {
    public Guid CampaignId { get; set; }

    public string Name { get; set; }

    public string StartDate { get; set; }

    public string EndDate { get; set; }

    public string Group { get; set; }

    public string Channel { get; set; }

    public string Status { get; set; }
  }
}
