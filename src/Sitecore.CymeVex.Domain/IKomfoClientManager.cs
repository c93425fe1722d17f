namespace Sitecore.CymeVex.Domain
{
  using System;
  using System.Collections.Generic;
  using System.Threading.Tasks;
  using Sitecore.CymeVex.Domain.Model;

  /// <summary>
  ///   Defines methods for getting Komfo client.
  /// </summary>
  public interface IKomfoClientManager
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
    /// Creates the Komfo client.
    /// </summary>
    /// <param name="komfoClientName">Name of the Komfo client.</param>
    /// <param name="applicationCredentials">The application credentials.</param>
    /// <param name="disableSecurityCheck">if set to <c>true</c> [disable security check].</param>
    /// <returns>
    /// The instance of Komfo client.
    /// </returns>
    Task<KomfoClient> CreateKomfoClientAsync(string komfoClientName, ApplicationCredentials applicationCredentials, bool disableSecurityCheck = true);

    /// <summary>
    /// Updates the Komfo client.
    /// </summary>
    /// <param name="komfoClient">The Komfo client.</param>
    void UpdateKomfoClient(KomfoClient komfoClient);
  }
}
