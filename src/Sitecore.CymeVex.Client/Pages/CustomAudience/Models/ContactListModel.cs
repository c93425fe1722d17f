/*
 * Display data for one contact list; the nullable Recipients keeps an unknown count apart from
 * zero.
 */
namespace Sitecore.CymeVex.Client.Pages.CustomAudience.Models
{
  using System;

  [Serializable]
  public class ContactListModel
  {
    public Guid Id { get; set; }

    public string Name { get; set; }

    public int? Recipients { get; set; }

    public string Owner { get; set; }

    public string TypeName { get; set; }

    public string Updated { get; set; }
  }
}
