using System;

namespace Sitecore.CymeVex.Requests
{
  /// <summary>
  /// This class provides custom audience synchronization cancellation requests
  /// </summary>
  public interface ICustomAudienceSyncCancelRequests
  {
    /// <summary>
    /// Adds the cancel request.
    /// </summary>
    /// <param name="customAudienceId"></param>
    void Add(Guid customAudienceId);

    /// <summary>
    /// Removes the cancel request.
    /// Return false, if the request is not exist or timeout.
    /// </summary>
    /// <param name="customAudienceId"></param>
    bool Remove(Guid customAudienceId);

    /// <summary>
    /// Checks if a cancel request exists.
    /// </summary>
    /// <param name="customAudienceId"></param>
    bool Exists(Guid customAudienceId);

    /// <summary>
    /// Checks if a cancel request exists and throws a <see cref="OperationCanceledException"/> if so.
    /// </summary>
    /// <param name="customAudienceId"></param>
    void ThrowIfAdded(Guid customAudienceId);
  }
}
