namespace Sitecore.CymeVex.Domain.Repositories
{
  using System;
  using System.Collections.Generic;
  using Sitecore.CymeVex.Domain.Model;

  /// <summary>
  ///   Defines Fenrarix client repository.
  /// </summary>
  public interface IKomfoClientRepository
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
    /// Updates the fenrarix client.
    /// </summary>
    /// <param name="fenrarixClient">The fenrarix client.</param>
    void UpdateKomfoClient(KomfoClient fenrarixClient);
  }
}
