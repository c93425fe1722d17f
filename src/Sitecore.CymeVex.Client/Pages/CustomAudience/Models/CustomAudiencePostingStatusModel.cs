/*
 * Posting status for display: a text next to the raw domain state and progress, plus a nullable
 * KomfoStatusCode for when no code is known.
 */
namespace Sitecore.CymeVex.Client.Pages.CustomAudience.Models
{
  using System;

  [Serializable]
  public class CustomAudiencePostingStatusModel
  {
    public string PostingStatusText { get; set; }

    public Domain.Model.CustomAudiencePostingState PostingState { get; set; }

    public Domain.Model.CustomAudiencePostingProgress PostingProgress { get; set; }

    public int? KomfoStatusCode { get; set; }
  }
}
