namespace Sitecore.CymeVex.Domain.Model
{
  using System;

  /// <summary>
  ///   Provides most common Custom Audience sync states.
  /// </summary>
  public class CustomAudienceSyncStates
  {
    #region Fields

    /// <summary>
    /// The empty state
    /// </summary>
    private static readonly CustomAudienceSyncState emptyState = new CustomAudienceSyncState(Guid.Empty);

    /// <summary>
    /// The synchronized state
    /// </summary>
    private static readonly CustomAudienceSyncState synchronizedState = new CustomAudienceSyncState(Guid.Parse("{4E42F7E5-5786-4FB5-9E62-0149E5BAD12E}"));

    #endregion

    #region Methods

    /// <summary>
    /// Returns an empty sync state.
    /// </summary>
    /// <returns>
    /// The empty sync state.
    /// </returns>
    public CustomAudienceSyncState Empty()
    {
      // Every call returns the same static instance, shared across all CustomAudienceSyncStates
      // objects.
      return emptyState;
    }

    /// <summary>
    /// Returns a synchronized sync state.
    /// </summary>
    /// <returns>
    /// The synchronized sync state.
    /// </returns>
    public CustomAudienceSyncState Synchronized()
    {
      // Same shared static instance on each call, built once from a fixed GUID, so every caller
      // sees one object.
      return synchronizedState;
    }

    #endregion
  }
}
