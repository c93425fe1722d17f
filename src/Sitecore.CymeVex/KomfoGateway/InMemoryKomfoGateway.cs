/*
 * Runs callers' functions on one shared authenticated session, one priority slot at a time. Each
 * call adds a request to a concurrent dictionary and polls every 100 ms until it is the top-ranked
 * live request. It then runs the function and removes its entry in a finally block. Ranking uses
 * enum order (High first) and then creation time, and requests past their deadline are left out of
 * the ranking. A running request stays in the dictionary until it finishes, so it holds back equal
 * or lower ranks. A higher-priority newcomer, or the running request passing its own deadline,
 * lets another request start alongside it.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using KomfoSharp;
using KomfoSharp.Model;
using KomfoSharp.Sessions.Authenticated;
using Sitecore.Diagnostics;
using Sitecore.CymeVex.Domain.Model;
using Sitecore.CymeVex.Infrastructure;
using Sitecore.CymeVex.Infrastructure.Extensions;
using Sitecore.CymeVex.Infrastructure.Logging;

namespace Sitecore.CymeVex.KomfoGateway
{
  public class InMemoryKomfoGateway : IKomfoGateway
  {
    /// <summary>
    /// Gets the session source from the executing context's container and passes it to the full
    /// constructor.
    /// </summary>
    public InMemoryKomfoGateway(Guid komfoClientId, AccountCredentials accountCredentials)
      : this(komfoClientId, accountCredentials, ExecutingContext.Current.IoC.Get<IKomfoSessions>(true))
    {
    }

    public InMemoryKomfoGateway(Guid komfoClientId, AccountCredentials accountCredentials, IKomfoSessions komfoSessions)
    {
      KomfoClientId = komfoClientId;
      AccessToken = accountCredentials.AccessToken;
      // The session is built once from the token, and every call through this gateway shares it.
      KomfoSession = komfoSessions.Authenticated
        .Token(new Token { AccessToken = accountCredentials.AccessToken, ExpiresIn = accountCredentials.ExpiresIn })
        .Create();
      ExecutingContext.Current.Log.LogMessage(
        $"Create Komfo gateway for the Komfo Client {komfoClientId}.", LogLevel.Debug, this);
    }

    protected Guid KomfoClientId { get; private set; }

    internal string AccessToken { get; private set; }

    protected IAuthenticatedSession KomfoSession { get; private set; }

    /// <summary>
    /// This holds the pending and running requests of this gateway only; requests in other gateway
    /// instances are never ranked against them.
    /// </summary>
    protected ConcurrentDictionary<Guid, InMemoryKomfoRequest> KomfoRequests { get; private set; } = new ConcurrentDictionary<Guid, InMemoryKomfoRequest>();

    public async Task<TResponse> ExecuteByPriority<TResponse>(Func<IAuthenticatedSession, Task<TResponse>> executeFunc, KomfoRequestPriority priority, TimeSpan timeout)
    {
      var komfoRequest = new InMemoryKomfoRequest(priority, DateTime.UtcNow.Add(timeout));
      // The entry has to exist before waiting starts, because the wait loop ranks only requests
      // that are in the dictionary.
      KomfoRequests.TryAdd(komfoRequest.Id, komfoRequest);
      try
      {
        ExecutingContext.Current.Log.LogMessage($"Wait for execution allowed. Priority: {priority}. Timeout: {timeout}", LogLevel.Debug, this);
        await WaitForExecutionAllowed(komfoRequest);
        ExecutingContext.Current.Log.LogMessage($"Execution allowed. Execute request. Priority: {priority}. Timeout: {timeout}", LogLevel.Debug, this);
        return await executeFunc(KomfoSession);
      }
      finally
      {
        // Removal runs on success, on an exception from the function and on a timeout, so a
        // finished or failed request stops blocking others.
        KomfoRequests.TryRemove(komfoRequest.Id, out komfoRequest);
      }
    }

    protected async Task WaitForExecutionAllowed(InMemoryKomfoRequest komfoRequest)
    {
      while (true)
      {
        // Example: a Medium request created at 10:00 and a High request created at 10:01 are both
        // live, so the High one wins. Between two Medium requests, the one created earlier wins.
        var requestWithHighestPriority = KomfoRequests.Values
          .Where(request => request.TimeoutDate > DateTime.UtcNow)
          .OrderBy(request => request.Priority)
          .ThenBy(request => request.CreatedDate)
          .FirstOrDefault();

        // The result is null when every request has expired. The comparison is then false, and the
        // loop keeps waiting until this request's own deadline check throws.
        if (requestWithHighestPriority?.Id == komfoRequest.Id)
        {
          break;
        }

        // Polling means a request can start up to about 100 ms after the one ahead of it is
        // removed.
        await Task.Delay(TimeSpan.FromMilliseconds(100));

        // The deadline is checked only after sleeping. For example, a zero timeout gives a
        // deadline that is not later than now, so the request is never ranked and throws after one
        // delay.
        if (DateTime.UtcNow < komfoRequest.TimeoutDate)
        {
          continue;
        }

        throw new TimeoutException();
      }
    }
  }
}
