namespace Sitecore.CymeVex.Domain.Model
{
  using System;

  /// <summary>
  /// Represents what user data is used for matching contacts in Komfo.
  /// </summary>
  [Serializable]
  [Flags]
  public enum CustomAudienceSyncFields : byte
  {
    /// <summary>
    /// The none
    /// </summary>
    None = 0,

    /// <summary>
    /// The email
    /// </summary>
    Email = 1,

    /// <summary>
    /// The phone number
    /// </summary>
    PhoneNumber = 2,

    /// <summary>
    /// The facebook uids
    /// </summary>
    FacebookUid = 4,

    /// <summary>
    /// The all
    /// </summary>
    All = 7
  }
}
