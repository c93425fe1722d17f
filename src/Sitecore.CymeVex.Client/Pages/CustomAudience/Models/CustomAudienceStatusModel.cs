/*
 * Combines posting and sync status with facts about the contact list; the constructor creates both
 * nested status objects. NumberOfContacts and ContactListLocked are nullable and can stay unset,
 * while ContactListExists defaults to false.
 */
namespace Sitecore.CymeVex.Client.Pages.CustomAudience.Models
{
  using System;

  [Serializable]
  public class CustomAudienceStatusModel
  {
    public CustomAudienceStatusModel()
    {
      this.PostingStatus = new CustomAudiencePostingStatusModel();
      this.SyncStatus = new CustomAudienceSyncStatusModel();
    }

    public CustomAudiencePostingStatusModel PostingStatus { get; set; }

    public CustomAudienceSyncStatusModel SyncStatus { get; set; }

    public int? NumberOfContacts { get; set; }

    public bool? ContactListLocked { get; set; }

    public bool ContactListExists { get; set; }
  }
}
