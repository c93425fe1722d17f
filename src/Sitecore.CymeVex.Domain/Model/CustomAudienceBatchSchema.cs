namespace Sitecore.CymeVex.Domain.Model
{
  using System;

  /// <summary>
  ///   Represents a Komfo Custom Audience Batch schemas.
  /// </summary>
  [Serializable]
  public enum CustomAudienceBatchSchema
  {
    /// <summary>
    /// The emails
    /// </summary>
    Emails = 1,

    /// <summary>
    /// The phone numbers
    /// </summary>
    PhoneNumbers = 2,

    /// <summary>
    /// The facebook uids
    /// </summary>
    FacebookUids = 3
  }
}
