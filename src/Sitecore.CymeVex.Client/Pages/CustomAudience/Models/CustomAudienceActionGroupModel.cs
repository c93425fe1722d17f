/*
 * Enable flags for actions on the custom audience itself: the Experience Analytics report, delete
 * and cancel-delete. The constructor creates all three, so callers can set IsEnabled without null
 * checks.
 */
namespace Sitecore.CymeVex.Client.Pages.CustomAudience.Models
{
  using System;

  [Serializable]
  public class CustomAudienceActionGroupModel
  {
    public CustomAudienceActionGroupModel()
    {
      this.Delete = new CustomAudienceActionModel();
      this.CancelDelete = new CustomAudienceActionModel();
      this.ExperienceAnalytics = new ExperienceAnalyticsActionModel();
    }

    public ExperienceAnalyticsActionModel ExperienceAnalytics { get; set; }

    public CustomAudienceActionModel Delete { get; set; }

    public CustomAudienceActionModel CancelDelete { get; set; }
  }
}
