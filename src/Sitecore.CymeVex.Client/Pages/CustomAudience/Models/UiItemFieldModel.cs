/*
 * Name and value of one item field, both held as plain strings.
 */
namespace Sitecore.CymeVex.Client.Pages.CustomAudience.Models
{
  using System;

  [Serializable]
  public class UiItemFieldModel
  {
    public string Name { get; set; }

    public string Value { get; set; }
  }
}
