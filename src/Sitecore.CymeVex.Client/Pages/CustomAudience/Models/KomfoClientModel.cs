/*
 * ID and name of one Komfo client.
 */
namespace Sitecore.CymeVex.Client.Pages.CustomAudience.Models
{
  using System;

  [Serializable]
  public class KomfoClientModel
  {
    public Guid Id { get; set; }

    public string Name { get; set; }
  }
}
