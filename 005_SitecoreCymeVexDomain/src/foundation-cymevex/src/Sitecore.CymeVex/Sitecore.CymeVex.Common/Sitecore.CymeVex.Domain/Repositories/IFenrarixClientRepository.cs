namespace Sitecore.CymeVex.Domain.Repositories
{
  using System;
  using System.Collections.Generic;
  using Sitecore.CymeVex.Domain.Model;

  /// <summary>
  ///   Defines Fenrarix client repository.
  /// </summary>
  public interface IFenrarixClientRepository
  {
    /// <summary>
    /// Gets the fenrarix clients.
    /// </summary>
    /// <returns>
    /// The collection of Fenrarix clients.
    /// </returns>
    IEnumerable<FenrarixClient> GetFenrarixClients();

    /// <summary>
    /// Gets the fenrarix client.
    /// </summary>
    /// <param name="fenrarixClientId">The fenrarix client identifier.</param>
    /// <returns>
    /// The Fenrarix client.
    /// </returns>
    FenrarixClient GetFenrarixClient(Guid fenrarixClientId);

    /// <summary>
    /// Gets the fenrarix client.
    /// </summary>
    /// <param name="fenrarixClientName">Name of the fenrarix client.</param>
    /// <returns>
    /// The Fenrarix client.
    /// </returns>
    FenrarixClient GetFenrarixClient(string fenrarixClientName);

    /// <summary>
    /// Creates the fenrarix client.
    /// </summary>
    /// <param name="fenrarixClient">The fenrarix client.</param>
    void CreateFenrarixClient(FenrarixClient fenrarixClient);

    /// <summary>
    /// Updates the fenrarix client.
    /// </summary>
    /// <param name="fenrarixClient">The fenrarix client.</param>
    void UpdateFenrarixClient(FenrarixClient fenrarixClient);
  }
}
