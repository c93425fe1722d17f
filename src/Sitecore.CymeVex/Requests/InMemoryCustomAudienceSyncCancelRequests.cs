using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Sitecore.CymeVex.Requests
{
  /// <summary>
  /// This class provides custom audience synchronization cancellation requests
  /// </summary>
  public class InMemoryCustomAudienceSyncCancelRequests : ICustomAudienceSyncCancelRequests
  {
    /// <summary>
    /// Gets this class's sync root.
    /// </summary>
    private static readonly object SyncRoot = new object();
    /// <summary>
    /// Static, so all instances in the process share one list. Expired entries are purged only when
    /// Add is called.
    /// </summary>
    private static readonly List<CustomAudienceSyncCancelRequest> CancelRequests = new List<CustomAudienceSyncCancelRequest>();

    /// <summary>
    /// Initializes a new instance of the <see cref="InMemoryCustomAudienceSyncCancelRequests"/> class.
    /// </summary>
    public InMemoryCustomAudienceSyncCancelRequests()
    {
      Timeout = TimeSpan.FromMinutes(1);
    }

    /// <summary>
    /// Sets the cancel timeout period.
    /// </summary>
    public string CancelTimeoutPeriod
    {
      get
      {
        return Timeout.ToString();
      }

      set
      {
        // Parsed with the invariant culture, so "00:01:00" means one minute. An unparsable value
        // throws and leaves Timeout unchanged.
        Timeout = TimeSpan.Parse(value, CultureInfo.InvariantCulture);
      }
    }

    /// <summary>
    /// Gets the cancel timeout period.
    /// </summary>
    protected TimeSpan Timeout { get; private set; }

    /// <summary>
    /// Adds the cancel request.
    /// </summary>
    /// <param name="customAudienceId"></param>
    public void Add(Guid customAudienceId)
    {
      lock (SyncRoot)
      {
        // Purging first keeps the list from growing with requests that were never removed.
        CancelRequests.RemoveAll(x => x.TimeoutDate <= DateTime.UtcNow);

        var request = CancelRequests.FirstOrDefault(x => x.CustomAudienceId == customAudienceId);
        // At most one entry per id: a repeated Add extends the deadline instead of adding a
        // duplicate.
        if (request != null)
        {
          request.TimeoutDate = DateTime.UtcNow.Add(Timeout);
          return;
        }

        CancelRequests.Add(new CustomAudienceSyncCancelRequest(customAudienceId, DateTime.UtcNow.Add(Timeout)));
      }
    }

    /// <summary>
    /// Removes the cancel request.
    /// Return false, if the request is not exist or timeout.
    /// </summary>
    /// <param name="customAudienceId"></param>
    public bool Remove(Guid customAudienceId)
    {
      lock (SyncRoot)
      {
        var request = CancelRequests.FirstOrDefault(x => x.CustomAudienceId == customAudienceId);
        if (request == null)
        {
          return false;
        }

        // The entry is dropped even if it has expired, but the result is then false.
        CancelRequests.Remove(request);

        return request.TimeoutDate > DateTime.UtcNow;
      }
    }

    /// <summary>
    /// Checks if a cancel request exists.
    /// </summary>
    /// <param name="customAudienceId"></param>
    public bool Exists(Guid customAudienceId)
    {
      lock (SyncRoot)
      {
        // Expired entries that have not been purged yet count as absent.
        return CancelRequests.Any(x => x.CustomAudienceId == customAudienceId && x.TimeoutDate > DateTime.UtcNow);
      }
    }

    /// <summary>
    /// Checks if a cancel request exists and throws a <see cref="OperationCanceledException"/> if so.
    /// </summary>
    /// <param name="customAudienceId"></param>
    public void ThrowIfAdded(Guid customAudienceId)
    {
      lock (SyncRoot)
      {
        if (CancelRequests.Any(x => x.CustomAudienceId == customAudienceId && x.TimeoutDate > DateTime.UtcNow))
        {
          throw new OperationCanceledException(string.Format(CultureInfo.InvariantCulture, "Custom audience {0} synchronization has been canceled.", customAudienceId));
        }
      }
    }
  }
}
