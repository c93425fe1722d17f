/*
 * Contract for turning posting and sync statuses, campaign state and contact list types into
 * display text; it also exposes the ITranslate used for lookups.
 */
namespace Sitecore.CymeVex.Client.Common
{
  using Sitecore.Abstractions;
  using Sitecore.CymeVex.Domain.Model;
  using Sitecore.ListManagement.ContentSearch.Model;
  using Sitecore.Marketing.Definitions.Campaigns;
  using Sitecore.Globalization;

  public interface IUiTranslate
  {
    ITranslate Translate { get; }

    string CustomAudiencePostingStatus(CustomAudiencePostingStatus postingStatus);

    string CustomAudienceSyncStatus(CustomAudienceSyncStatus syncStatus);

    /// <summary>
    /// Unlike the other members, this one takes an explicit language.
    /// </summary>
    string CampaignStatus(ICampaignActivityDefinition campaignActivityDefinition, Language language);

    string ContactListTypeName(ContactList contactList);
  }
}
