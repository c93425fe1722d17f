namespace Sitecore.CymeVex.Domain.Model
{
  using System;

  /// <summary>
  ///   Contains Komfo Custom Audience Batch Types.
  /// </summary>
  [Serializable]
  public enum CustomAudienceBatchType
  {
    /// <summary>
    /// The add
    /// </summary>
    DeltaPlus = 1,

    /// <summary>
    /// The remove
    /// </summary>
    DeltaMinus = 2
  }
}
