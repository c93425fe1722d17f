/*
 * Holds one queued gateway call: a new unique id, its priority, and its UTC creation time. It also
 * holds the absolute UTC deadline after which the request is neither ranked nor allowed to keep
 * waiting.
 */
using System;

namespace Sitecore.CymeVex.KomfoGateway
{
  [Serializable]
  public class InMemoryKomfoRequest
  {
    public InMemoryKomfoRequest(KomfoRequestPriority priority, DateTime timeoutDate)
    {
      Id = Guid.NewGuid();
      Priority = priority;
      TimeoutDate = timeoutDate;
      // The creation time breaks ties between requests of equal priority, so the earlier one runs
      // first.
      CreatedDate = DateTime.UtcNow;
    }

    public Guid Id { get; private set; }

    public KomfoRequestPriority Priority { get; private set; }

    public DateTime CreatedDate { get; private set; }

    public DateTime TimeoutDate { get; private set; }
  }
}
