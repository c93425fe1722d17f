/*
 * Sync status for display: a text plus the raw domain progress, and update times as strings.
 * NumberOfFailures defaults to 0, and the status code and approximate size are nullable for when
 * they are unknown.
 */
namespace Sitecore.CymeVex.Client.Pages.CustomAudience.Models
{
  using System;

  [Serializable]
  public class CustomAudienceSyncStatusModel
  {
    public string SyncStatusText { get; set; }

    public Domain.Model.CustomAudienceSyncProgress SyncProgress { get; set; }

    public string PreviousUpdate { get; set; }

    public string ApproximateNextUpdate { get; set; }

    public int? KomfoStatusCode { get; set; }

    public int NumberOfFailures { get; set; }

    public int? ApproximateSize { get; set; }
  }
}
