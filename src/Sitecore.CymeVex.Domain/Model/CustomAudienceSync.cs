namespace Sitecore.CymeVex.Domain.Model
{
  /// <summary>
  ///   Provides access to Custom Audience sync states.
  /// </summary>
  public static class CustomAudienceSync
  {
    /// <summary>
    /// The sync states
    /// </summary>
    public static readonly CustomAudienceSyncStates States = new CustomAudienceSyncStates();
  }
}
