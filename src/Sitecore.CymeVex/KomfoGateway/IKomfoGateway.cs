/*
 * Defines the contract for running a caller's function against an authenticated session, ordered
 * by a priority and limited by a timeout.
 */
using System;
using System.Threading.Tasks;
using KomfoSharp.Sessions.Authenticated;

namespace Sitecore.CymeVex.KomfoGateway
{
  public interface IKomfoGateway
  {
    Task<TResponse> ExecuteByPriority<TResponse>(Func<IAuthenticatedSession, Task<TResponse>> executeFunc, KomfoRequestPriority priority, TimeSpan timeout);
  }
}
