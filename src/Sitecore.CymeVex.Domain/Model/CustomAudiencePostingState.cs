namespace Sitecore.CymeVex.Domain.Model
{
  using System;

  /// <summary>
  ///   Represents Komfo Custom Audience posting state.
  /// </summary>
  [Serializable]
  public enum CustomAudiencePostingState
  {
    /// <summary>
    /// The unknown
    /// </summary>
    None = 0,

    /// <summary>
    /// The creation requested
    /// </summary>
    CreationRequested = 1,

    /// <summary>
    /// The deletion requested
    /// </summary>
    DeletionRequested = 2,

    /// <summary>
    /// The posted
    /// </summary>
    Posted = 3
  }

  /// <summary>
  /// Represents a Komfo Custom Audience posting status.
  /// </summary>
  [Serializable]
  public class CustomAudiencePostingStatus
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="CustomAudiencePostingStatus" /> class.
    /// </summary>
    /// <param name="customAudienceId">The custom audience identifier.</param>
    public CustomAudiencePostingStatus(Guid customAudienceId)
    {
      CustomAudienceId = customAudienceId;
      // A new status starts at None for both state and progress, the zero members of each enum.
      // That matches the value an unset enum field would hold anyway.
      PostingState = CustomAudiencePostingState.None;
      PostingProgress = CustomAudiencePostingProgress.None;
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
      // This class defines no equality operator, so this is a reference comparison. Only the
      // shared Empty instance reports empty; a separately built status with the same identifier
      // does not.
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
    public CustomAudiencePostingState PostingState { get; set; }

    /// <summary>
    /// Gets or sets the progress.
    /// </summary>
    /// <value>
    /// The progress.
    /// </value>
    public CustomAudiencePostingProgress PostingProgress { get; set; }

    /// <summary>
    /// Gets or sets the timeout.
    /// </summary>
    /// <value>
    /// The timeout.
    /// </value>
    public DateTime? PostingTimeout { get; set; }

    /// <summary>
    /// Gets or sets the posted date.
    /// </summary>
    /// <value>
    /// The posted date.
    /// </value>
    public DateTime? PostedDate { get; set; }

    /// <summary>
    /// Gets or sets the Komfo's status code.
    /// </summary>
    /// <value>
    /// The Komfo's status code.
    /// </value>
    public int? KomfoStatusCode { get; set; }

    #endregion

    /// <summary>
    /// The empty
    /// </summary>
    public static readonly CustomAudiencePostingStatus Empty = new CustomAudiencePostingStatus(Guid.Empty);
  }
}
