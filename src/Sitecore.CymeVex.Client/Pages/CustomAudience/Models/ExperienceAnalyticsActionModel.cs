/*
 * Action flag that also carries the URL of the campaign report to open.
 */
namespace Sitecore.CymeVex.Client.Pages.CustomAudience.Models
{
  using System;

  [Serializable]
  public class ExperienceAnalyticsActionModel : CustomAudienceActionModel
  {
    public string ExperienceAnalyticsCampaignReportUrl { get; set; }
  }
}
