/*
 * Reads the contacts of the audience's contact list in pages and turns each one into an entry
 * holding hashed email, hashed phone and Facebook identifiers, as selected by the audience's
 * matching fields. Entries are inserted into an empty store or merged into an existing one. The
 * list is marked in use while reading and released in a finally block. At the end, the number of
 * contacts read is saved as TotalEntries on the sync status.
 */
using System;
using System.Globalization;
using System.Linq;
using Sitecore.CymeVex.Infrastructure;
using Sitecore.CymeVex.Infrastructure.Extensions;
using Sitecore.Analytics.Data;
using Sitecore.Analytics.Model.Entities;
using Sitecore.Analytics.Tracking;
using Sitecore.ContentSearch.Analytics.Models;
using Sitecore.Diagnostics;
using Sitecore.CymeVex.Domain;
using Sitecore.CymeVex.Domain.Model;
using Sitecore.CymeVex.Domain.Repositories;
using Sitecore.CymeVex.Hashing;
using Sitecore.CymeVex.Requests;
using Sitecore.ListManagement.ContentSearch.Model;
using Sitecore.Social.Connector.Providers;
using Sitecore.Social.Domain.Model;
using Sitecore.Social.Infrastructure;
using ListManager = Sitecore.ListManagement.ListManager<Sitecore.ListManagement.ContentSearch.Model.ContactList, Sitecore.ListManagement.ContentSearch.Model.ContactData>;

namespace Sitecore.CymeVex.Pipelines.SynchronizeCustomAudience.Processors
{
    public class ReadCustomAudienceList : ICustomAudienceSynchronizeProcessor
    {
        /// <summary>
        /// Resolves the social profile provider from the executing context's IoC container and
        /// fixes the contact page size at 1000.
        /// </summary>
        public ReadCustomAudienceList(
            ICustomAudienceSyncCancelRequests customAudienceSyncCancelRequests,
            ICustomAudienceManager customAudienceManager,
            ICustomAudienceEntryRepository customAudienceEntryRepository, 
            ListManager listManager,
            ContactRepositoryBase contactRepository,
            ISha256Encoder sha256Encoder)
            : this(
            customAudienceSyncCancelRequests,
            customAudienceManager,
            customAudienceEntryRepository, 
            ExecutingContext.Current.IoC.Get<ISocialProfileIdentityDataProvider>(),
            listManager,
            contactRepository, 
            sha256Encoder, 
            1000)
        {
        }

        /// <summary>
        /// Takes every dependency and the page size explicitly. The page size is not checked for
        /// range here.
        /// </summary>
        public ReadCustomAudienceList(
            ICustomAudienceSyncCancelRequests customAudienceSyncCancelRequests,
            ICustomAudienceManager customAudienceManager,
            ICustomAudienceEntryRepository customAudienceEntryRepository, 
            ISocialProfileIdentityDataProvider socialProfileIdentityDataProvider,
            ListManager listManager,
            ContactRepositoryBase contactRepository, 
            ISha256Encoder sha256Encoder,
            int contactsBatchSize)
        {
            CustomAudienceSyncCancelRequests = customAudienceSyncCancelRequests;
            CustomAudienceManager = customAudienceManager;
            CustomAudienceEntryRepository = customAudienceEntryRepository;
            SocialProfileIdentityDataProvider = socialProfileIdentityDataProvider;
            ListManager = listManager;
            ContactRepository = contactRepository;
            Sha256Encoder = sha256Encoder;
            ContactsBatchSize = contactsBatchSize;
        }

        protected ICustomAudienceSyncCancelRequests CustomAudienceSyncCancelRequests { get; private set; }

        /// <summary>
        /// Number of contacts read per loop pass. It is settable, and each pass reads the current
        /// value.
        /// </summary>
        public int ContactsBatchSize { get; set; }

        protected ICustomAudienceManager CustomAudienceManager { get; private set; }

        protected ICustomAudienceEntryRepository CustomAudienceEntryRepository { get; private set; }

        protected ISocialProfileIdentityDataProvider SocialProfileIdentityDataProvider { get; private set; }

        protected ListManager ListManager { get; private set; }

        protected ISha256Encoder Sha256Encoder { get; private set; }

        protected ContactRepositoryBase ContactRepository { get; private set; }

        public void Process(SynchronizeCustomAudiencePipelineArgs args)
        {
            // Records the Reading state before any check, so a failure below still leaves Reading
            // as the recorded stage.
            this.EnterState(
                args.CustomAudience.Id, 
                SynchronizeCustomAudienceStates.Reading(CustomAudienceSync.States), 
                CustomAudienceManager);

            CustomAudienceSyncCancelRequests.ThrowIfAdded(args.CustomAudience.Id);

            Assert.IsFalse(
                args.CustomAudience.FieldsToBeMatched == CustomAudienceSyncFields.None,
                "args.CustomAudience.FieldsToBeMatched == CustomAudienceSyncFields.None");

            // A missing or unknown list throws OperationCanceledException, not an assertion
            // failure.
            if (args.CustomAudience.ContactListId == Guid.Empty)
            {
                throw new OperationCanceledException("Contact list is not defined.");
            }

            var contactList = ListManager.FindById(args.CustomAudience.ContactListId.ToString());

            if (contactList == null)
            {
                throw new OperationCanceledException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Contact list {0} is not found.", 
                        args.CustomAudience.ContactListId));
            }

            // A locked list fails this assertion before the list is marked in use.
            Assert.IsFalse(
                ListManager.IsLocked(contactList),
                "Contact list {0} is locked.",
                args.CustomAudience.ContactListId);

            // The returned context is handed back in the finally block, so the list is released
            // even when cancellation or an error ends the loop.
            var lockContext = ListManager.SetInUse(contactList);

            // contactsRead is both the skip offset for the next page and the final total.
            // initialEntriesCount stays null until the first non-empty page.
            int contactsRead = 0;
            int? initialEntriesCount = null;

            try
            {
                while (true)
                {
                    CustomAudienceSyncCancelRequests.ThrowIfAdded(args.CustomAudience.Id);

                    // Each pass enumerates the list again and skips the contacts already read.
                    // With 2500 contacts and a page of 1000, it reads 1000, 1000 and then 500. The
                    // fourth pass skips 2500 and gets nothing.
                    var contacts = ListManager.GetContacts(contactList).Skip(contactsRead).Take(ContactsBatchSize).ToList();

                    var entries = contacts.Select(
                        contactData =>
                        BuildCustomAudienceEntry(contactData, args.CustomAudience.FieldsToBeMatched)).ToList();

                    // An empty page ends the loop. This is the only normal exit.
                    if (entries.Count == 0)
                    {
                        break;
                    }

                    // The stored count is fetched once, after the first non-empty page, so an
                    // empty list never queries it.
                    if (!initialEntriesCount.HasValue)
                    {
                        initialEntriesCount = CustomAudienceEntryRepository.GetEntriesCount(
                                args.CustomAudience.Id);
                    }

                    CustomAudienceSyncCancelRequests.ThrowIfAdded(args.CustomAudience.Id);

                    // The choice rests on the count taken before the first write. When it is 0,
                    // later pages are inserted too, even though earlier pages have since been
                    // stored.
                    if (initialEntriesCount.Value == 0)
                    {
                        CustomAudienceEntryRepository.InsertEntries(args.CustomAudience.Id, entries);
                    }
                    else
                    {
                        CustomAudienceEntryRepository.MergeEntries(args.CustomAudience.Id, entries);
                    }

                    // Every contact in the page counts, including those whose entry got no hashed
                    // data.
                    contactsRead += entries.Count;
                }
            }
            finally
            {
                ListManager.GetOutOfUse(lockContext);
            }

            // The status is read again after reading, and only TotalEntries is set on it.
            var syncStatus = CustomAudienceManager.GetSyncStatus(args.CustomAudience.Id);
            Assert.IsFalse(syncStatus.IsEmpty, "syncStatus.IsEmpty");
            syncStatus.TotalEntries = contactsRead;
            CustomAudienceManager.UpdateSyncStatus(syncStatus);
        }

        /// <summary>
        /// Builds one entry for a contact. Only the selected fields are filled, and a field with no
        /// source data stays unset.
        /// </summary>
        private CustomAudienceEntry BuildCustomAudienceEntry(ContactData contactData, CustomAudienceSyncFields syncFields)
        {
            var result = new CustomAudienceEntry
            {
                ContactId = contactData.ContactId
            };

            if (syncFields.HasFlag(CustomAudienceSyncFields.Email))
            {
                // An empty or missing preferred email leaves the hash null instead of hashing an
                // empty string.
                result.Data.EmailHash = string.IsNullOrEmpty(contactData.PreferredEmail)
                    ? null
                    : Sha256Encoder.EncodeEmail(contactData.PreferredEmail);
            }

            if (syncFields.HasFlag(CustomAudienceSyncFields.PhoneNumber))
            {
                // The phone number needs the full contact, so each contact is loaded one by one. A
                // null result leaves the phone hash unset.
                var contact = this.ContactRepository.LoadContactReadOnly(contactData.ContactId);

                if (contact != null)
                {
                    this.FillPhoneData(result.Data, contact);
                }
            }

            // Facebook data is looked up only when the contact has an identifier. That identifier
            // is used as the user name.
            if (syncFields.HasFlag(CustomAudienceSyncFields.FacebookUid) && !string.IsNullOrEmpty(contactData.Identifier))
            {
                this.FillFacebookData(result.Data, contactData.Identifier);
            }

            return result;
        }

        /// <summary>
        /// Hashes the contact's preferred phone number. It returns without a change when the facet,
        /// the preferred key, the matching entry, or both the country code and the number are
        /// missing.
        /// </summary>
        protected void FillPhoneData(CustomAudienceEntryData customAudienceEntryData, Contact contact)
        {
            if (!contact.Facets.ContainsKey("Phone Numbers"))
            {
                return;
            }

            var phoneNumbers = contact.GetFacet<IContactPhoneNumbers>("Phone Numbers");

            if (phoneNumbers == null || string.IsNullOrEmpty(phoneNumbers.Preferred) ||
                !phoneNumbers.Entries.Contains(phoneNumbers.Preferred))
            {
                return;
            }

            var phoneNumber = phoneNumbers.Entries[phoneNumbers.Preferred];

            if (phoneNumber == null || (string.IsNullOrEmpty(phoneNumber.CountryCode) &&
                                        string.IsNullOrEmpty(phoneNumber.Number)))
            {
                return;
            }

            // A missing part becomes an empty string before concatenation. For example, country
            // code "1" and number "5550100" are hashed as "15550100", and a null country code with
            // number "5550100" is hashed as "5550100".
            customAudienceEntryData.PhoneNumberHash =
                Sha256Encoder.EncodePhoneNumber(string.Format(CultureInfo.InvariantCulture,
                "{0}{1}",
                phoneNumber.CountryCode ?? string.Empty,
                phoneNumber.Number ?? string.Empty));
        }

        /// <summary>
        /// Fills the Facebook account ID and application key from the social profile data stored
        /// for the user name under "Facebook". It leaves the entry unchanged when no data exists or
        /// the data is empty.
        /// </summary>
        protected void FillFacebookData(CustomAudienceEntryData customAudienceEntryData, string userName)
        {
            if (!SocialProfileIdentityDataProvider.SocialProfileIdentityDataExists(userName, "Facebook"))
            {
                return;
            }

            SocialProfileIdentityData socialProfileIdentityData =
                    SocialProfileIdentityDataProvider.GetSocialProfileIdentityData(userName, "Facebook");

            if (socialProfileIdentityData.IsEmpty)
            {
                return;
            }

            customAudienceEntryData.FacebookUid = socialProfileIdentityData.NetworkAccountId;
            customAudienceEntryData.FacebookAppId = socialProfileIdentityData.ApplicationCredentials.ApplicationKey;
        }
    }
}
