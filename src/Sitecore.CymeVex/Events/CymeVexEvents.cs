namespace Sitecore.CymeVex.Events
{
  /// <summary>
  /// The Komfo connnector event names
  /// </summary>
  public static class CymeVexEvents
  {
    /// <summary>
    /// Occurs when push custom audience to Komfo is starting.
    /// </summary>
    public const string CustomAudienceSyncPushing = "cymevex:customaudience:sync:pushing";
    /// <summary>
    /// Occurs when push custom audience to Komfo is starting on remote instances.
    /// </summary>
    public const string CustomAudienceSyncPushingRemote = "cymevex:customaudience:sync:pushing:remote";

    /// <summary>
    /// Occurs when push custom audience to Komfo the is canceling.
    /// </summary>
    public const string CustomAudienceSyncCanceling = "cymevex:customaudience:sync:canceling";
    /// <summary>
    /// Occurs when push custom audience to Komfo the is canceling on remote instances.
    /// </summary>
    public const string CustomAudienceSyncCancelingRemote = "cymevex:customaudience:sync:canceling:remote";
  }
}
