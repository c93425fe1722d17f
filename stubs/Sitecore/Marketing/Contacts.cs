// Stand-in for Sitecore CMS (Sitecore.Kernel): contact lists, contacts with their facets and social profiles.
using System;
using System.Collections.Generic;
using System.Linq;
using Sitecore.Analytics.Model.Entities;
using Sitecore.Analytics.Tracking;
using Sitecore.Collections;
using Sitecore.ContentSearch.Analytics.Models;
using Sitecore.ListManagement.ContentSearch.Model;
using Sitecore.Social.Domain.Model;
using Sitecore.StandIn;

namespace Sitecore.ListManagement
{
    public class ListManager<TList, TContact> where TList : ContactList where TContact : ContactData, new()
    {
        public TList FindById(string id)
        {
            Guid guid;
            ContactList list;
            lock (MarketingStore.Sync)
            {
                return Guid.TryParse(id ?? string.Empty, out guid) && MarketingStore.Lists.TryGetValue(guid, out list) ? list as TList : null;
            }
        }

        public bool IsLocked(TList list)
        {
            lock (MarketingStore.Sync)
            {
                return list.Locked;
            }
        }

        public ListInUseContext SetInUse(TList list)
        {
            lock (MarketingStore.Sync)
            {
                list.InUse++;
                return new ListInUseContext(list);
            }
        }

        public void GetOutOfUse(ListInUseContext context)
        {
            lock (MarketingStore.Sync)
            {
                if (context.List != null)
                {
                    context.List.InUse--;
                    context.List = null;
                }
            }
        }

        public IEnumerable<TContact> GetContacts(TList list)
        {
            lock (MarketingStore.Sync)
            {
                return list.ContactIds.Select(id => MarketingStore.Contacts[id])
                    .Select(c => new TContact { ContactId = c.Id, PreferredEmail = c.Email, Identifier = c.Identifier }).ToList();
            }
        }
    }

    public class ListInUseContext
    {
        internal ContactList List;

        internal ListInUseContext(ContactList list)
        {
            List = list;
        }
    }
}

namespace Sitecore.ListManagement.ContentSearch.Model
{
    public class ContactList
    {
        internal readonly List<Guid> ContactIds = new List<Guid>();
        internal bool Locked;
        internal int InUse;

        public string Id { get; internal set; }
        public string Name { get; internal set; }
        public string Owner { get; internal set; }
        public DateTime Updated { get; internal set; }
        public string Type { get; internal set; }

        public int Recipients
        {
            get
            {
                lock (MarketingStore.Sync)
                {
                    return ContactIds.Count;
                }
            }
        }
    }

    public class ContactData
    {
        public Guid ContactId { get; internal set; }
        public string PreferredEmail { get; internal set; }
        public string Identifier { get; internal set; }
    }
}

namespace Sitecore.Analytics.Data
{
    public abstract class ContactRepositoryBase
    {
        public abstract Contact LoadContactReadOnly(Guid contactId);
    }

    public class ContactRepository : ContactRepositoryBase
    {
        public override Contact LoadContactReadOnly(Guid contactId)
        {
            lock (MarketingStore.Sync)
            {
                StoredContact stored;
                if (!MarketingStore.Contacts.TryGetValue(contactId, out stored))
                {
                    return null;
                }

                var contact = new Contact();
                if (stored.Phones.Count > 0)
                {
                    var phones = new ContactPhoneNumbers { Preferred = stored.PreferredPhone };
                    foreach (var phone in stored.Phones)
                    {
                        phones.Entries.Add(phone.Key, new ContactPhoneNumber { CountryCode = phone.Value.CountryCode, Number = phone.Value.Number });
                    }

                    contact.Facets.Add("Phone Numbers", phones);
                }

                return contact;
            }
        }
    }
}

namespace Sitecore.Analytics.Tracking
{
    public class Contact
    {
        internal Contact()
        {
        }

        public Dictionary<string, object> Facets { get; } = new Dictionary<string, object>();

        public T GetFacet<T>(string name) => (T)Facets[name];
    }
}

namespace Sitecore.Analytics.Model.Entities
{
    public interface IContactPhoneNumbers
    {
        string Preferred { get; }
        EntryDictionary<ContactPhoneNumber> Entries { get; }
    }

    internal class ContactPhoneNumbers : IContactPhoneNumbers
    {
        public string Preferred { get; set; }
        public EntryDictionary<ContactPhoneNumber> Entries { get; } = new EntryDictionary<ContactPhoneNumber>();
    }
}

namespace Sitecore.ContentSearch.Analytics.Models
{
    public class ContactPhoneNumber
    {
        public string CountryCode { get; internal set; }
        public string Number { get; internal set; }
    }
}

namespace Sitecore.Collections
{
    public class EntryDictionary<T> : Dictionary<string, T>
    {
        public bool Contains(string key) => key != null && ContainsKey(key);
    }
}

namespace Sitecore.Social.Connector.Providers
{
    using Sitecore.Social.Domain.Model;

    public interface ISocialProfileIdentityDataProvider
    {
        bool SocialProfileIdentityDataExists(string userName, string networkName);
        SocialProfileIdentityData GetSocialProfileIdentityData(string userName, string networkName);
    }

    public class SocialProfileIdentityDataProvider : ISocialProfileIdentityDataProvider
    {
        public bool SocialProfileIdentityDataExists(string userName, string networkName) => !GetSocialProfileIdentityData(userName, networkName).IsEmpty;

        public SocialProfileIdentityData GetSocialProfileIdentityData(string userName, string networkName)
        {
            lock (MarketingStore.Sync)
            {
                var profile = MarketingStore.Contacts.Values
                    .Where(c => !string.IsNullOrEmpty(userName) && string.Equals(c.Identifier, userName, StringComparison.OrdinalIgnoreCase))
                    .SelectMany(c => c.Social).FirstOrDefault(s => string.Equals(s.Key, networkName, StringComparison.OrdinalIgnoreCase));
                return profile.Value ?? new SocialProfileIdentityData();
            }
        }
    }
}

namespace Sitecore.Social.Domain.Model
{
    using Sitecore.Social.Infrastructure;

    public class SocialProfileIdentityData
    {
        public bool IsEmpty => string.IsNullOrEmpty(NetworkAccountId);
        public string NetworkAccountId { get; internal set; }
        public SocialApplicationCredentials ApplicationCredentials { get; internal set; } = new SocialApplicationCredentials();
    }
}

namespace Sitecore.Social.Infrastructure
{
    public class SocialApplicationCredentials
    {
        public string ApplicationKey { get; internal set; }
    }
}
