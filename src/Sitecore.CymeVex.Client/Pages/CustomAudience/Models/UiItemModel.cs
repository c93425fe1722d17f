/*
 * Serializable snapshot of an item for the UI: ID, database, version, names and template, with the
 * IDs kept as strings.
 */
namespace Sitecore.CymeVex.Client.Pages.CustomAudience.Models
{
  using System;
  using System.Collections.Generic;

  [Serializable]
  public class UiItemModel
  {
    public UiItemModel()
    {
      this.Fields = new Dictionary<string, UiItemFieldModel>();
    }

    public string ID { get; set; }

    public string Database { get; set; }

    public int Version { get; set; }

    public string Name { get; set; }

    public string DisplayName { get; set; }

    public string TemplateId { get; set; }

    public string TemplateName { get; set; }

    /// <summary>
    /// Starts as an empty Dictionary, so adding the same key twice with Add throws.
    /// </summary>
    public IDictionary<string, UiItemFieldModel> Fields { get; set; }
  }
}
