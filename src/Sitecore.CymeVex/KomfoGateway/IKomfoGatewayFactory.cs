/*
 * Defines the contract for getting the gateway of one client from that client's id and account
 * credentials.
 */
using System;
using Sitecore.CymeVex.Domain.Model;

namespace Sitecore.CymeVex.KomfoGateway
{
  public interface IKomfoGatewayFactory
  {
    IKomfoGateway GetKomfoGateway(Guid komfoClientId, AccountCredentials accountCredentials);
  }
}
