namespace Sitecore.CymeVex.Domain
{
  using System;
  using System.Collections.Generic;
  using Sitecore.CymeVex.Domain.Model;

  /// <summary>
  ///   Defines methods managing custom audiences.
  /// </summary>
  public interface ICustomAudienceManager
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
    /// Gets the posting status.
    /// </summary>
    /// <param name="customAudienceId">The custom audience identifier.</param>
    /// <returns>
    /// The custom audience posting status.
    /// </returns>
    CustomAudiencePostingStatus GetPostingStatus(Guid customAudienceId);

    /// <summary>
    /// Updates the posting status.
    /// </summary>
    /// <param name="postingStatus">The posting status.</param>
    void UpdatePostingStatus(CustomAudiencePostingStatus postingStatus);

    /// <summary>
    /// Gets the sync status.
    /// </summary>
    /// <param name="customAudienceId">The custom audience identifier.</param>
    /// <returns>
    /// The custom audience sync status.
    /// </returns>
    CustomAudienceSyncStatus GetSyncStatus(Guid customAudienceId);

    /// <summary>
    /// Updates the sync status.
    /// </summary>
    /// <param name="syncStatus">The sync status.</param>
    void UpdateSyncStatus(CustomAudienceSyncStatus syncStatus);

    /// <summary>
    /// Posts the custom audiences.
    /// </summary>
    /// <param name="komfoClientId">The Komfo client identifier.</param>
    /// <param name="accountCredentials">The account credentials.</param>
    void PostCustomAudiences(Guid komfoClientId, AccountCredentials accountCredentials);

    /// <summary>
    /// Posts the custom audience.
    /// </summary>
    /// <param name="customAudience">The custom audience.</param>
    /// <param name="accountCredentials">The account credentials.</param>
    void PostCustomAudience(CustomAudience customAudience, AccountCredentials accountCredentials);

    /// <summary>
    /// Syncs the custom audiences.
    /// </summary>
    /// <param name="komfoClientId">The Komfo client identifier.</param>
    /// <param name="accountCredentials">The account credentials.</param>
    void SyncCustomAudiences(Guid komfoClientId, AccountCredentials accountCredentials);

    /// <summary>
    /// Indicates whether sync against custom audience is allowed.
    /// </summary>
    /// <param name="postingStatus">The posting status.</param>
    /// <param name="syncStatus">The sync status.</param>
    /// <returns>
    ///   The result of the execution.
    /// </returns>
    bool SyncCustomAudienceAllowed(CustomAudiencePostingStatus postingStatus, CustomAudienceSyncStatus syncStatus);

    /// <summary>
    /// Syncs the custom audience.
    /// </summary>
    /// <param name="customAudience">The custom audience.</param>
    /// <param name="accountCredentials">The account credentials.</param>
    void SyncCustomAudience(CustomAudience customAudience, AccountCredentials accountCredentials);

    /// <summary>
    /// Searches the by name.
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
    /// Indicates whether deleting a custom audience is allowed.
    /// </summary>
    /// <param name="postingStatus">The posting status.</param>
    /// <param name="syncStatus">The sync status.</param>
    /// <returns>
    ///   The result of the execution.
    /// </returns>
    bool DeleteCustomAudienceAllowed(CustomAudiencePostingStatus postingStatus, CustomAudienceSyncStatus syncStatus);

    /// <summary>
    /// Deletes the custom audience.
    /// </summary>
    /// <param name="customAudienceId">The custom audience identifier.</param>
    void DeleteCustomAudience(Guid customAudienceId);

    /// <summary>
    /// Indicates whether canceling custom audience deletion is allowed.
    /// </summary>
    /// <param name="postingStatus">The posting status.</param>
    /// <returns>
    ///   The result of the execution.
    /// </returns>
    bool CancelCustomAudienceDeleteAllowed(CustomAudiencePostingStatus postingStatus);

    /// <summary>
    /// Cancels the custom audience delete.
    /// </summary>
    /// <param name="customAudienceId">The custom audience identifier.</param>
    void CancelCustomAudienceDelete(Guid customAudienceId);

    /// <summary>
    /// Indicates whether canceling custom audience sync is allowed.
    /// </summary>
    /// <param name="postingStatus">The posting status.</param>
    /// <param name="syncStatus">The sync status.</param>
    /// <returns>
    ///   The result of the execution.
    /// </returns>
    bool CancelCustomAudienceSyncAllowed(CustomAudiencePostingStatus postingStatus, CustomAudienceSyncStatus syncStatus);

    /// <summary>
    /// Cancels the custom audience sync.
    /// </summary>
    /// <param name="customAudienceId">The custom audience identifier.</param>
    void CancelCustomAudienceSync(Guid customAudienceId);

    /// <summary>
    /// Indicates whether pushing custom audience sync is allowed.
    /// </summary>
    /// <param name="postingStatus">The posting status.</param>
    /// <param name="syncStatus">The sync status.</param>
    /// <returns>
    ///   The result of the execution.
    /// </returns>
    bool PushCustomAudienceSyncAllowed(CustomAudiencePostingStatus postingStatus, CustomAudienceSyncStatus syncStatus);

    /// <summary>
    /// Pushes the custom audience sync.
    /// </summary>
    /// <param name="customAudienceId">The custom audience identifier.</param>
    void PushCustomAudienceSync(Guid customAudienceId);

    /// <summary>
    /// Indicates whether pausing custom audience sync is allowed.
    /// </summary>
    /// <param name="postingStatus">The posting status.</param>
    /// <param name="syncStatus">The sync status.</param>
    /// <returns>
    ///   The result of the execution.
    /// </returns>
    bool PauseCustomAudienceSyncAllowed(CustomAudiencePostingStatus postingStatus, CustomAudienceSyncStatus syncStatus);

    /// <summary>
    /// Pauses the custom audience sync.
    /// </summary>
    /// <param name="customAudienceId">The custom audience identifier.</param>
    void PauseCustomAudienceSync(Guid customAudienceId);

    /// <summary>
    /// Indicates whether resuming custom audience sync is allowed.
    /// </summary>
    /// <param name="postingStatus">The posting status.</param>
    /// <param name="syncStatus">The sync status.</param>
    /// <returns>
    ///   The result of the execution.
    /// </returns>
    bool ResumeCustomAudienceSyncAllowed(CustomAudiencePostingStatus postingStatus, CustomAudienceSyncStatus syncStatus);

    /// <summary>
    /// Resumes the custom audience sync.
    /// </summary>
    /// <param name="customAudienceId">The custom audience identifier.</param>
    void ResumeCustomAudienceSync(Guid customAudienceId);
  }
}
