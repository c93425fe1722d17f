namespace Sitecore.CymeVex.Domain.Repositories
{
  using System;
  using System.Collections.Generic;
  using Sitecore.CymeVex.Domain.Model;

  /// <summary>
  ///   Defines users repository.
  /// </summary>
  public interface ICustomAudienceEntryRepository
  {
    /// <summary>
    /// Gets the entries count for given Custom Audience.
    /// </summary>
    /// <param name="customAudienceId">The custom audience identifier.</param>
    /// <returns>
    /// Number of entries for Custom Audience.
    /// </returns>
    int GetEntriesCount(Guid customAudienceId);

    /// <summary>
    /// Inserts the entries.
    /// </summary>
    /// <param name="customAudienceId">The custom audience identifier.</param>
    /// <param name="entries">The entries.</param>
    void InsertEntries(Guid customAudienceId, IEnumerable<CustomAudienceEntry> entries);

    /// <summary>
    /// Merges the entries.
    /// </summary>
    /// <param name="customAudienceId">The custom audience identifier.</param>
    /// <param name="entries">The entries.</param>
    void MergeEntries(Guid customAudienceId, IEnumerable<CustomAudienceEntry> entries);

    /// <summary>
    /// Moves  data from New column to Current.
    /// </summary>
    /// <param name="customAudienceId">The custom audience identifier.</param>
    void MoveNewDataToCurrentData(Guid customAudienceId);

    /// <summary>
    /// Deletes all rows containing empty data.
    /// </summary>
    /// <param name="customAudienceId">The custom audience identifier.</param>
    void DeleteEmptyEntries(Guid customAudienceId);

    /// <summary>
    /// Deletes the entries.
    /// </summary>
    /// <param name="customAudienceId">The custom audience identifier.</param>
    void DeleteEntries(Guid customAudienceId);
  }
}
