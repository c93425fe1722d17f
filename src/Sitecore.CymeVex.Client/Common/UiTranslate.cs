/*
 * Turns custom audience posting and sync statuses, campaign activity dates and contact list types
 * into display strings, passing each chosen English key through the injected ITranslate. Posting
 * status is resolved by state first and then by progress, while sync status returns early on the
 * synchronized state before it looks at progress. Campaign status compares the current UTC time
 * with optional start and end dates and uses the language-specific lookup; the other methods use
 * the default Text lookup. An empty status or an unmatched enum value falls back to "Unknown".
 */
namespace Sitecore.CymeVex.Client.Common
{
    using System;
    using System.Web;

    using Sitecore.Abstractions;
    using Sitecore.Globalization;
    using Sitecore.CymeVex.Domain.Model;
    using Sitecore.CymeVex.Infrastructure.Security.Cryptography;
    using Sitecore.ListManagement.ContentSearch.Model;
    using Sitecore.Marketing.Definitions.Campaigns;

    public class UiTranslate : IUiTranslate
    {
        public UiTranslate(ITranslate translate)
        {
            this.Translate = translate;
        }

        public ITranslate Translate { get; private set; }

        public string CustomAudiencePostingStatus(CustomAudiencePostingStatus postingStatus)
        {
            // An empty status returns "Unknown" before any state is read, so callers can pass a
            // status lookup that found nothing without checking it first.
            if (postingStatus.IsEmpty)
            {
                return this.Translate.Text("Unknown");
            }

            // Only the two request states look at progress; for Posted the progress is ignored.
            // For example, state CreationRequested with progress Failed yields "Creation failed",
            // and DeletionRequested with InProgress yields "Deletion in progress".
            switch (postingStatus.PostingState)
            {
                case CustomAudiencePostingState.CreationRequested:
                    switch (postingStatus.PostingProgress)
                    {
                        case CustomAudiencePostingProgress.Pending:
                            return this.Translate.Text("Creation pending");
                        case CustomAudiencePostingProgress.InProgress:
                            return this.Translate.Text("Creation in progress");
                        case CustomAudiencePostingProgress.Failed:
                            return this.Translate.Text("Creation failed");
                        default:
                            return this.Translate.Text("Unknown");
                    }

                case CustomAudiencePostingState.DeletionRequested:
                    switch (postingStatus.PostingProgress)
                    {
                        case CustomAudiencePostingProgress.Pending:
                            return this.Translate.Text("Deletion pending");
                        case CustomAudiencePostingProgress.InProgress:
                            return this.Translate.Text("Deletion in progress");
                        case CustomAudiencePostingProgress.Failed:
                            return this.Translate.Text("Deletion failed");
                        default:
                            return this.Translate.Text("Unknown");
                    }

                case CustomAudiencePostingState.Posted:
                    return this.Translate.Text("Posted");

                default:
                    return this.Translate.Text("Unknown");
            }
        }

        public string CustomAudienceSyncStatus(CustomAudienceSyncStatus syncStatus)
        {
            if (syncStatus.IsEmpty)
            {
                return this.Translate.Text("Unknown");
            }

            // The synchronized state wins whatever the progress is. Any other state is labelled by
            // progress alone, so an unsynchronized status with Pending progress yields "Pending".
            if (syncStatus.SyncState == CustomAudienceSync.States.Synchronized())
            {
                return this.Translate.Text("Synchronized");
            }
            
            switch (syncStatus.SyncProgress)
            {
                case CustomAudienceSyncProgress.Pending:
                    return this.Translate.Text("Pending");
                case CustomAudienceSyncProgress.InProgress:
                    return this.Translate.Text("In progress");
                case CustomAudienceSyncProgress.Failed:
                    return this.Translate.Text("Failed");
                default:
                    return this.Translate.Text("Unknown");
            }
        }

        public string CampaignStatus(ICampaignActivityDefinition campaignActivityDefinition, Language language)
        {
            // A missing start becomes MinValue and a missing end becomes MaxValue, so an open side
            // never makes the campaign inactive, and a campaign with neither date is always
            // "Active". CompareTo compares ticks and ignores DateTime.Kind.
            var now = DateTime.UtcNow;
            var startDate = campaignActivityDefinition.StartDate ?? DateTime.MinValue;
            var endDate = campaignActivityDefinition.EndDate ?? DateTime.MaxValue;
            // Both bounds are inclusive: a time exactly equal to the start or end date still
            // counts as active.
            if (now.CompareTo(startDate) < 0 || now.CompareTo(endDate) > 0)
            {
                return this.Translate.TextByLanguage("Inactive", language);
            }

            return this.Translate.TextByLanguage("Active", language);
        }

        public string ContactListTypeName(ContactList contactList)
        {
            // A list type other than the two known ones is returned as its raw, untranslated type
            // string.
            switch (contactList.Type)
            {
                case "ContactList":
                    return this.Translate.Text("Contact list");
                case "SegmentedList":
                    return this.Translate.Text("Segmented list");
                default:
                    return contactList.Type;
            }
        }
    }
}
