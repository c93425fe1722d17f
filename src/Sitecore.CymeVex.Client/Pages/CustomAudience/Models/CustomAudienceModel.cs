/*
 * Input for a custom audience, checked by data annotations: a name of at most 100 characters, a
 * description of at most 500, and client, contact list and campaign IDs.
 */
namespace Sitecore.CymeVex.Client.Pages.CustomAudience.Models
{
  using System;
  using System.ComponentModel.DataAnnotations;

  [Serializable]
  public class CustomAudienceModel
  {
    [MaxLength(100)]
    [Required]
    public string Name { get; set; }

    [Required]
    [MaxLength(500)]
    public string Description { get; set; }

    [Required]
    public Guid KomfoClientId { get; set; }

    [Required]
    public Guid ContactListId { get; set; }

    [Required]
    public Guid CampaignId { get; set; }

    [Required]
    public bool UpdateFrequencyEnabled { get; set; }

    /// <summary>
    /// Not marked Required, so the frequency and its period may stay null.
    /// </summary>
    public int? UpdateFrequency { get; set; }

    /// <summary>
    /// Range(1, 255) rejects only 0, since a byte cannot exceed 255.
    /// </summary>
    [Required]
    [Range(1, 255)]
    public byte FieldsToBeMatched { get; set; }

    public int? UpdateFrequencyPeriod { get; set; }
  }
}
