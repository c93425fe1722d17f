namespace Sitecore.CymeVex.Domain.Repositories
{
  using System;
  using System.Collections.Generic;
  using Sitecore.CymeVex.Domain.Model;

  /// <summary>
  ///   Defines Komfo client repository.
  /// </summary>
  public interface IKomfoClientRepository
  {
    /// <summary>
    /// Gets the Komfo clients.
    /// </summary>
    /// <returns>
    /// The collection of Komfo clients.
    /// </returns>
    IEnumerable<KomfoClient> GetKomfoClients();

    /// <summary>
    /// Gets the Komfo client.
    /// </summary>
    /// <param name="komfoClientId">The Komfo client identifier.</param>
    /// <returns>
    /// The Komfo client.
    /// </returns>
    KomfoClient GetKomfoClient(Guid komfoClientId);

    /// <summary>
    /// Gets the Komfo client.
    /// </summary>
    /// <param name="komfoClientName">Name of the Komfo client.</param>
    /// <returns>
    /// The Komfo client.
    /// </returns>
    KomfoClient GetKomfoClient(string komfoClientName);

    /// <summary>
    /// Creates the Komfo client.
    /// </summary>
    /// <param name="komfoClient">The Komfo client.</param>
    void CreateKomfoClient(KomfoClient komfoClient);

    /// <summary>
    /// Updates the Komfo client.
    /// </summary>
    /// <param name="komfoClient">The Komfo client.</param>
    void UpdateKomfoClient(KomfoClient komfoClient);
  }
}
