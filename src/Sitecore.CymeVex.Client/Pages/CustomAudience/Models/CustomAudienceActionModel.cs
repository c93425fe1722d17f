/*
 * A single UI action; IsEnabled stays false until a caller sets it.
 */
namespace Sitecore.CymeVex.Client.Pages.CustomAudience.Models
{
  using System;

  [Serializable]
  public class CustomAudienceActionModel
  {
    public bool IsEnabled { get; set; }
  }
}
