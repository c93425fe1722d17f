/*
 * Hands out one cached gateway per client id from a static dictionary that every factory instance
 * shares. A cached gateway is reused while its access token equals the one supplied, and it is
 * replaced when the token differs. The lock makes the lookup and replacement one step, so
 * concurrent calls for the same client and token get the same instance.
 */
using System;
using System.Collections.Concurrent;
using KomfoSharp;
using Sitecore.CymeVex.Domain.Model;

namespace Sitecore.CymeVex.KomfoGateway
{
  public class InMemoryKomfoGatewayFactory : IKomfoGatewayFactory
  {
    public InMemoryKomfoGatewayFactory(IKomfoSessions komfoSessions)
    {
      KomfoSessions = komfoSessions;
    }

    protected IKomfoSessions KomfoSessions { get; private set; }
    
    private static readonly object syncRoot = new object();
    /// <summary>
    /// Static, so the cache outlives any single factory; no entry is ever removed here, only
    /// overwritten.
    /// </summary>
    private static readonly ConcurrentDictionary<Guid, InMemoryKomfoGateway> komfoGateways = new ConcurrentDictionary<Guid, InMemoryKomfoGateway>();

    public IKomfoGateway GetKomfoGateway(Guid komfoClientId, AccountCredentials accountCredentials)
    {
      lock (syncRoot)
      {
        InMemoryKomfoGateway komfoGateway;
        if (komfoGateways.TryGetValue(komfoClientId, out komfoGateway) && komfoGateway.AccessToken == accountCredentials.AccessToken)
        {
          return komfoGateway;
        }

        komfoGateway = new InMemoryKomfoGateway(komfoClientId, accountCredentials, KomfoSessions);
        // The old gateway drops out of the cache, but its in-flight requests keep their own queue.
        // They are not ranked against requests on the new gateway.
        komfoGateways[komfoClientId] = komfoGateway;
        return komfoGateway;
      }
    }
  }
}
