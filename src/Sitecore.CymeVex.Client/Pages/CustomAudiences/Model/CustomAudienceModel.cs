/*
 * Carries one custom audience's fields as a data contract for serialization; each member keeps its
 * property name except Id.
 */
namespace Sitecore.CymeVex.Client.Pages.CustomAudiences.Model
{
  using System;
  using System.Runtime.Serialization;

  [Serializable]
  [DataContract]
  public class CustomAudienceModel
  {
    /// <summary>
    /// Goes to and from the wire under "itemId".
    /// </summary>
    [DataMember(Name = "itemId")]
    public Guid Id { get; set; }

    [DataMember]
    public string Name { get; set; }

    [DataMember]
    public string ListName { get; set; }

    /// <summary>
    /// Nullable, so a missing count stays null rather than zero.
    /// </summary>
    [DataMember]
    public int? NumberOfContacts { get; set; }

    [DataMember]
    public int? ApproximateSize { get; set; }

    [DataMember]
    public string KomfoClient { get; set; }

    [DataMember]
    public string Status { get; set; }

    [DataMember]
    public string ExperienceAnalyticsCampaignReportUrl { get; set; }
  }
}
