namespace Sitecore.CymeVex.Domain.Model
{
  using System;

  /// <summary>
  ///   Represents Komfo Custom Audience sync progress.
  /// </summary>
  [Serializable]
  public enum CustomAudienceSyncProgress
  {
    /// <summary>
    /// The empty
    /// </summary>
    None = 0,

    /// <summary>
    /// The pending
    /// </summary>
    Pending = 1,

    /// <summary>
    /// The in progress
    /// </summary>
    InProgress = 2,

    /// <summary>
    /// The failed
    /// </summary>
    Failed = 3,

    /// <summary>
    /// The successful
    /// </summary>
    Succeeded = 4
  }
}
