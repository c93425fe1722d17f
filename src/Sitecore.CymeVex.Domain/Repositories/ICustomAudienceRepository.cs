namespace Sitecore.CymeVex.Domain.Repositories
{
  using System;
  using System.Collections.Generic;
  using Sitecore.CymeVex.Domain.Model;

  /// <summary>
  ///   Defines users repository.
  /// </summary>
  public interface ICustomAudienceRepository
  {
    /// <summary>
    /// Gets the custom audiences.
    /// </summary>
    /// <returns>
    /// The collection of custom audiences.
    /// </returns>
    IEnumerable<CustomAudience> GetCustomAudiences();

    /// <summary>
    /// Gets the custom audiences.
    /// </summary>
    /// <param name="komfoClientId">The Komfo client identifier.</param>
    /// <returns>
    /// The collection of custom audiences.
    /// </returns>
    IEnumerable<CustomAudience> GetCustomAudiences(Guid komfoClientId);

    /// <summary>
    /// Gets the custom audiences count.
    /// </summary>
    /// <param name="komfoClientId">The Komfo client identifier.</param>
    /// <returns>
    /// The count.
    /// </returns>
    int GetCustomAudiencesCount(Guid komfoClientId);

    /// <summary>
    /// Gets the custom audience.
    /// </summary>
    /// <param name="customAudienceId">The custom audience identifier.</param>
    /// <returns>
    /// The custom audience.
    /// </returns>
    CustomAudience GetCustomAudience(Guid customAudienceId);

    /// <summary>
    /// Creates the custom audience.
    /// </summary>
    /// <param name="customAudience">The custom audience.</param>
    void CreateCustomAudience(CustomAudience customAudience);

    /// <summary>
    /// Updates the external data.
    /// </summary>
    /// <param name="customAudienceId">The custom audience identifier.</param>
    /// <param name="externalData">The external data.</param>
    void UpdateExternalData(Guid customAudienceId, CustomAudienceExternalData externalData);

    /// <summary>
    /// Updates the posting status.
    /// </summary>
    /// <param name="postingStatus">The posting status.</param>
    void UpdatePostingStatus(CustomAudiencePostingStatus postingStatus);

    /// <summary>
    /// Backup the posting status.
    /// </summary>
    /// <param name="customAudienceId">The custom audience identifier.</param>
    void BackupPostingStatus(Guid customAudienceId);

    /// <summary>
    /// Restores the posting status.
    /// </summary>
    /// <param name="customAudienceId">The custom audience identifier.</param>
    void RestorePostingStatus(Guid customAudienceId);

    /// <summary>
    /// Gets the posting status.
    /// </summary>
    /// <param name="customAudienceId">The custom audience identifier.</param>
    /// <returns>
    /// The posting state.
    /// </returns>
    CustomAudiencePostingStatus GetPostingStatus(Guid customAudienceId);

    /// <summary>
    /// Gets the sync status.
    /// </summary>
    /// <param name="customAudienceId">The custom audience identifier.</param>
    /// <returns>
    /// The sync state.
    /// </returns>
    CustomAudienceSyncStatus GetSyncStatus(Guid customAudienceId);

    /// <summary>
    /// Updates the sync status.
    /// </summary>
    /// <param name="syncStatus">The sync status.</param>
    void UpdateSyncStatus(CustomAudienceSyncStatus syncStatus);

    /// <summary>
    /// Searches by name.
    /// </summary>
    /// <param name="searchText">The search text.</param>
    /// <param name="pageNumber">The page number.</param>
    /// <param name="pageSize">Size of the page.</param>
    /// <param name="totalCount">The total count.</param>
    /// <returns>
    /// The collection of custom audiences.
    /// </returns>
    IEnumerable<CustomAudience> SearchByName(string searchText, int pageNumber, int pageSize, out int totalCount);

    /// <summary>
    /// Searches the by name.
    /// </summary>
    /// <param name="searchText">The search text.</param>
    /// <returns>
    /// The collection of custom audiences.
    /// </returns>
    IEnumerable<CustomAudience> SearchByName(string searchText);

    /// <summary>
    /// Deletes the custom audience.
    /// </summary>
    /// <param name="customAudienceId">The custom audience identifier.</param>
    void DeleteCustomAudience(Guid customAudienceId);
  }
}
