namespace Sitecore.CymeVex.Domain.Model
{
  using System;

  /// <summary>
  /// Represents a Komfo Custom Audience sync status.
  /// </summary>
  [Serializable]
  public class CustomAudienceSyncStatus
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="CustomAudienceSyncStatus" /> class.
    /// </summary>
    /// <param name="customAudienceId">The custom audience identifier.</param>
    public CustomAudienceSyncStatus(Guid customAudienceId)
    {
      // The identifier is fixed at construction and has a private setter. A status cannot be moved
      // to another audience after creation.
      CustomAudienceId = customAudienceId;
      SyncState = CustomAudienceSync.States.Empty();
      // Progress and schedule start at their zero None members until a sync is set up.
      SyncProgress = CustomAudienceSyncProgress.None;
      SyncSchedule = CustomAudienceSyncSchedule.None;
      // NumberOfFailures is not nullable and starts at zero, unlike the size and entry counters,
      // which stay null until set.
      NumberOfFailures = 0;
    }

    #region Properties

    /// <summary>
    /// Gets a value indicating whether this instance is empty.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is empty; otherwise, <c>false</c>.
    /// </value>
    public bool IsEmpty
    {
      // There is no equality operator on this class, so this compares references. Only the shared
      // Empty instance is empty, not another status built with the same identifier.
      get { return (this == Empty); }
    }

    /// <summary>
    /// Gets the custom audience identifier.
    /// </summary>
    /// <value>
    /// The identifier.
    /// </value>
    public Guid CustomAudienceId { get; private set; }

    /// <summary>
    /// Gets or sets the state.
    /// </summary>
    /// <value>
    /// The state.
    /// </value>
    public CustomAudienceSyncState SyncState { get; set; }

    /// <summary>
    /// Gets or sets the progress.
    /// </summary>
    /// <value>
    /// The progress.
    /// </value>
    public CustomAudienceSyncProgress SyncProgress { get; set; }

    /// <summary>
    /// Gets or sets the timeout.
    /// </summary>
    /// <value>
    /// The timeout.
    /// </value>
    public DateTime? SyncTimeout { get; set; }

    /// <summary>
    /// Gets or sets the previous update date.
    /// </summary>
    /// <value>
    /// The previous update date.
    /// </value>
    public DateTime? PreviousUpdate { get; set; }

    /// <summary>
    /// Gets or sets the approximate next update date.
    /// </summary>
    /// <value>
    /// The approximate next update date.
    /// </value>
    public DateTime? ApproximateNextUpdate { get; set; }

    /// <summary>
    /// Gets or sets the sync schedule.
    /// </summary>
    /// <value>
    /// The sync schedule.
    /// </value>
    public CustomAudienceSyncSchedule SyncSchedule { get; set; }

    /// <summary>
    /// Gets or sets the approximate size.
    /// </summary>
    /// <value>
    /// The approximate size.
    /// </value>
    public int? ApproximateSize { get; set; }

    /// <summary>
    /// Gets or sets the invalid entries.
    /// </summary>
    /// <value>
    /// The invalid entries.
    /// </value>
    public int? InvalidEntries { get; set; }

    /// <summary>
    /// Gets or sets the total entries.
    /// </summary>
    /// <value>
    /// The total entries.
    /// </value>
    public int? TotalEntries { get; set; }

    /// <summary>
    /// Gets or sets the Komfo's status code.
    /// </summary>
    /// <value>
    /// The Komfo's status code.
    /// </value>
    public int? KomfoStatusCode { get; set; }

    /// <summary>
    /// Gets or sets the number of failures.
    /// </summary>
    /// <value>
    /// The number of failures.
    /// </value>
    public int NumberOfFailures { get; set; }

    #endregion

    /// <summary>
    /// The empty
    /// </summary>
    public static readonly CustomAudienceSyncStatus Empty = new CustomAudienceSyncStatus(Guid.Empty);
  }
}
