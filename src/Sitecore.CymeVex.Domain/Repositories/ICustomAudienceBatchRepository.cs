namespace Sitecore.CymeVex.Domain.Repositories
{
  using System;
  using System.Collections.Generic;
  using Sitecore.CymeVex.Domain.Model;

  /// <summary>
  /// Defines repository for custom audience batch.
  /// </summary>
  public interface ICustomAudienceBatchRepository
  {
    /// <summary>
    /// Gets the batches count.
    /// </summary>
    /// <param name="customAudienceId">The custom audience identifier.</param>
    /// <param name="isSent">if set to <c>true</c> [is sent].</param>
    /// <returns>
    /// Count of batches.
    /// </returns>
    int GetBatchesCount(Guid customAudienceId, bool isSent);

    /// <summary>
    /// Get custom audience entries data for given batch.
    /// </summary>
    /// <param name="customAudienceBatch">The custom audience batch.</param>
    /// <returns>
    /// Custom audience entries.
    /// </returns>
    IEnumerable<CustomAudienceEntryData> GetBatchEntriesData(CustomAudienceBatch customAudienceBatch);

    /// <summary>
    /// Gets the batch.
    /// </summary>
    /// <param name="customAudienceId">The custom audience identifier.</param>
    /// <param name="batchType">Type of the batch.</param>
    /// <param name="batchSchema">The batch schema.</param>
    /// <param name="isSent">Determines whether is batch sent?</param>
    /// <returns>
    /// Custom audience batch.
    /// </returns>
    CustomAudienceBatch GetBatch(Guid customAudienceId, CustomAudienceBatchType batchType, CustomAudienceBatchSchema batchSchema, bool isSent);

    /// <summary>
    /// Updates the batch.
    /// </summary>
    /// <param name="customAudienceBatch">The custom audience batch.</param>
    void UpdateBatch(CustomAudienceBatch customAudienceBatch);

    /// <summary>
    /// Deletes the batches.
    /// </summary>
    /// <param name="customAudienceId">The custom audience identifier.</param>
    void DeleteBatches(Guid customAudienceId);

    /// <summary>
    /// Batches the entries.
    /// </summary>
    /// <param name="customAudienceId">The custom audience identifier.</param>
    /// <param name="batchSchema">The batch schema.</param>
    /// <param name="batchSize">Size of the batch.</param>
    void BatchEntries(Guid customAudienceId, CustomAudienceBatchSchema batchSchema, int batchSize);
  }
}
