namespace Sitecore.CymeVex.Domain.Model
{
  using System;

  /// <summary>
  ///   Represents external data resources.
  /// </summary>
  [Serializable]
  public class CustomAudienceExternalData
  {
    /// <summary>
    /// Gets or sets the external custom audience id.
    /// </summary>
    /// <value>
    /// The external custom audience unique identifier.
    /// </value>
    public string ExternalCustomAudienceId { get; set; }

    /// <summary>
    /// Gets or sets the external campaign id.
    /// </summary>
    /// <value>
    /// The external campaign unique identifier.
    /// </value>
    public string ExternalCampaignId { get; set; }
  }
}
