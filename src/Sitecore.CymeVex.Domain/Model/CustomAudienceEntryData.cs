namespace Sitecore.CymeVex.Domain.Model
{
  using System;

  /// <summary>
  ///   Represents Komfo Custom Audience Entry Data.
  /// </summary>
  [Serializable]
  public class CustomAudienceEntryData
  {
    /// <summary>
    /// Gets or sets the email hash.
    /// </summary>
    /// <value>
    /// The email hash.
    /// </value>
    public string EmailHash { get; set; }

    /// <summary>
    /// Gets or sets the phone number SHA256 hash.
    /// </summary>
    /// <value>
    /// The phone number hash.
    /// </value>
    public string PhoneNumberHash { get; set; }

    /// <summary>
    /// Gets or sets the facebook uid.
    /// </summary>
    /// <value>
    /// The facebook uid.
    /// </value>
    public string FacebookUid { get; set; }

    /// <summary>
    /// Gets or sets the facebook application identifier.
    /// </summary>
    /// <value>
    /// The facebook application identifier.
    /// </value>
    public string FacebookAppId { get; set; }
  }
}
