namespace Sitecore.CymeVex.Domain.Model
{
  using System;

  /// <summary>
  ///   Represents Komfo Custom Audience Batch.
  /// </summary>
  [Serializable]
  public class CustomAudienceBatch
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="CustomAudienceBatch" /> class.
    /// </summary>
    protected CustomAudienceBatch()
    {
      // The protected constructor leaves the audience ID, type and schema at their defaults. The
      // shared Empty instance is built this way.
      IsSent = false;
      EntriesSent = 0;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CustomAudienceBatch" /> class.
    /// </summary>
    /// <param name="customAudienceId">The custom audience identifier.</param>
    /// <param name="batchType">Type of the batch.</param>
    /// <param name="batchSchema">The batch schema.</param>
    public CustomAudienceBatch(Guid customAudienceId, CustomAudienceBatchType batchType, CustomAudienceBatchSchema batchSchema)
      : this()
    {
      // These three have private setters, so this constructor is the only place outside the class
      // that fixes them.
      CustomAudienceId = customAudienceId;
      BatchType = batchType;
      BatchSchema = batchSchema;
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
      // This compares references, so only the shared Empty instance reports true. A batch with an
      // empty Guid and default type is still not empty.
      get { return (this == Empty); }
    }

    /// <summary>
    /// Gets or sets the unique identifier.
    /// </summary>
    /// <value>
    /// The identifier.
    /// </value>
    public Guid Id { get; set; }

    /// <summary>
    /// Gets the custom audience identifier.
    /// </summary>
    /// <value>
    /// The custom audience identifier.
    /// </value>
    public Guid CustomAudienceId { get; private set; }

    /// <summary>
    /// Gets the type of the batch.
    /// </summary>
    /// <value>
    /// The type of the batch.
    /// </value>
    public CustomAudienceBatchType BatchType { get; private set; }

    /// <summary>
    /// Gets the custom audience schema.
    /// </summary>
    /// <value>
    /// The custom audience schema.
    /// </value>
    public CustomAudienceBatchSchema BatchSchema { get; private set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is sent.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is sent; otherwise, <c>false</c>.
    /// </value>
    public bool IsSent { get; set; }

    /// <summary>
    /// Gets a value indicating how many entries were stored in this batch.
    /// </summary>
    /// <value>
    /// The custom audience entries sent.
    /// </value>
    public int EntriesSent { get; set; }

    #endregion

    /// <summary>
    /// The empty
    /// </summary>
    public static readonly CustomAudienceBatch Empty = new CustomAudienceBatch();
  }
}
