/*
 * Enable flags for the four sync controls: cancel, pause, push and resume. Each starts as a new
 * action with IsEnabled false. CustomAudienceActionsModel creates this group in its constructor.
 */
namespace Sitecore.CymeVex.Client.Pages.CustomAudience.Models
{
  using System;

  [Serializable]
  public class CustomAudienceSyncActionGroupModel
  {
    public CustomAudienceSyncActionGroupModel()
    {
      this.Cancel = new CustomAudienceActionModel();
      this.Pause = new CustomAudienceActionModel();
      this.Push = new CustomAudienceActionModel();
      this.Resume = new CustomAudienceActionModel();
    }

    public CustomAudienceActionModel Cancel { get; set; }

    public CustomAudienceActionModel Pause { get; set; }

    public CustomAudienceActionModel Push { get; set; }

    public CustomAudienceActionModel Resume { get; set; }
  }
}
