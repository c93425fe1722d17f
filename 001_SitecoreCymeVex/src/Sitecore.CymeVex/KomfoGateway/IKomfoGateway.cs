using System;
using System.Threading.Tasks;

using KomfoSharp.Sessions.Authenticated;

namespace Sitecore.CymeVex.KomfoGateway
{
  public enum KomfoRequestPriority
  {
    High = 1,
    Medium = 2,
    Low = 3,
  }

  public interface IKomfoGateway
  {
    Task<TResponse> ExecuteByPriority<TResponse>(Func<IAuthenticatedSession, Task<TResponse>> executeFunc, KomfoRequestPriority priority, TimeSpan timeout);
  }

  public interface IKomfoGatewayFactory
  {
    IKomfoGateway GetKomfoGateway(Guid komfoClientId, Domain.Model.AccountCredentials accountCredentials);
  }
}
