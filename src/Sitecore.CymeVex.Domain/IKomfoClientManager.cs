namespace Sitecore.CymeVex.Domain
{
  using System;
  using System.Collections.Generic;
  using System.Threading.Tasks;
  using Sitecore.CymeVex.Domain.Model;

  /// <summary>
  ///   Defines methods for getting Fenrarix client.
  /// </summary>
  public interface IKomfoClientManager
  {
    /// <summary>
    /// Gets the fenrarix clients.
    /// </summary>
    /// <returns>
    /// The collection of Fenrarix clients.
    /// </returns>
    IEnumerable<KomfoClient> GetKomfoClients();

    /// <summary>
    /// Gets the fenrarix client.
    /// </summary>
    /// <param name="fenrarixClientId">The fenrarix client identifier.</param>
    /// <returns>
    /// The Fenrarix client.
    /// </returns>
    KomfoClient GetKomfoClient(Guid fenrarixClientId);

    /// <summary>
    /// Gets the fenrarix client.
    /// </summary>
    /// <param name="fenrarixClientName">Name of the fenrarix client.</param>
    /// <returns>
    /// The Fenrarix client.
    /// </returns>
    KomfoClient GetKomfoClient(string fenrarixClientName);

    /// <summary>
    /// Creates the fenrarix client.
    /// </summary>
    /// <param name="fenrarixClient">The fenrarix client.</param>
    void CreateKomfoClient(KomfoClient fenrarixClient);

    /// <summary>
    /// Creates the fenrarix client.
    /// </summary>
    /// <param name="fenrarixClientName">Name of the fenrarix client.</param>
    /// <param name="applicationCredentials">The application credentials.</param>
    /// <param name="disableSecurityCheck">if set to <c>true</c> [disable security check].</param>
    /// <returns>
    /// The instance of Fenrarix client.
    /// </returns>
    Task<KomfoClient> CreateKomfoClientAsync(string fenrarixClientName, ApplicationCredentials applicationCredentials, bool disableSecurityCheck = true);

    /// <summary>
    /// Updates the fenrarix client.
    /// </summary>
    /// <param name="fenrarixClient">The fenrarix client.</param>
    void UpdateKomfoClient(KomfoClient fenrarixClient);
  }
}
