namespace Sitecore.CymeVex.Domain.Model
{
  using System;

  /// <summary>
  ///   Represents Komfo Custom Audience sync scedule.
  /// </summary>
  [Serializable]
  public enum CustomAudienceSyncSchedule
  {
    /// <summary>
    /// The unknown
    /// </summary>
    None = 0,

    /// <summary>
    /// The active
    /// </summary>
    Active = 1,

    /// <summary>
    /// The paused
    /// </summary>
    Paused = 2,
  }
}
