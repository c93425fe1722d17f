// Stand-in for Sitecore CMS (Sitecore.Kernel): marketing and contact data (xDB side), read from App_Data/marketing.xml.
// Format: <marketing><channelGroup id="{G}" name=".."><channel id="{G}" name=".."/></channelGroup><campaignGroup id="{G}" name=".."/><campaign id="{G}" name=".." description=".." createdBy=".." created="ISO date" start="ISO date" end="ISO date" channel="{channel or channel group G}" campaignGroup="{G}"/><contact id="{G}" email=".." identifier=".." preferredPhone="key"><phone key=".." countryCode=".." number=".."/><social network="Facebook" accountId=".." appKey=".."/></contact><list id="{G}" name=".." owner=".." updated="ISO date" type="ContactList|SegmentedList" locked="false"><contact id="{G}" .../> (defines or reuses a contact and adds it to the list)</list></marketing>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using Sitecore.Data;
using Sitecore.ListManagement.ContentSearch.Model;
using Sitecore.Marketing.Definitions.Campaigns;
using Sitecore.Marketing.Taxonomy;
using Sitecore.Marketing.Taxonomy.Model;
using Sitecore.Marketing.Taxonomy.Model.Channel;
using Sitecore.Social.Domain.Model;
using Sitecore.Social.Infrastructure;

namespace Sitecore.StandIn
{
    public static class MarketingStore
    {
        internal static readonly object Sync = new object();
        internal static readonly Dictionary<ID, CampaignActivityDefinition> Campaigns = new Dictionary<ID, CampaignActivityDefinition>();
        internal static readonly Dictionary<ID, Taxon> Taxons = new Dictionary<ID, Taxon>();
        internal static readonly Dictionary<Guid, StoredContact> Contacts = new Dictionary<Guid, StoredContact>();
        internal static readonly Dictionary<Guid, ContactList> Lists = new Dictionary<Guid, ContactList>();

        public static void Load(string webRoot)
        {
            lock (Sync)
            {
                Campaigns.Clear();
                Taxons.Clear();
                Contacts.Clear();
                Lists.Clear();
                var file = Path.Combine(webRoot, "App_Data", "marketing.xml");
                if (!File.Exists(file))
                {
                    return;
                }

                var root = XDocument.Load(file).Root;
                foreach (var group in root.Elements("channelGroup"))
                {
                    Taxons.Add(Id(group), new ChannelGroup { Name = (string)group.Attribute("name") });
                    foreach (var channel in group.Elements("channel"))
                    {
                        Taxons.Add(Id(channel), new Channel { Name = (string)channel.Attribute("name") });
                    }
                }

                foreach (var group in root.Elements("campaignGroup"))
                {
                    Taxons.Add(Id(group), new CampaignGroup { Name = (string)group.Attribute("name") });
                }

                foreach (var e in root.Elements("campaign"))
                {
                    Campaigns.Add(Id(e), new CampaignActivityDefinition
                    {
                        Id = Id(e),
                        Name = (string)e.Attribute("name"),
                        Description = (string)e.Attribute("description"),
                        CreatedBy = (string)e.Attribute("createdBy"),
                        CreatedDate = Date(e, "created") ?? DateTime.UtcNow,
                        StartDate = Date(e, "start"),
                        EndDate = Date(e, "end"),
                        ChannelUri = Uri(e, "channel"),
                        CampaignGroupUri = Uri(e, "campaignGroup")
                    });
                }

                foreach (var e in root.Elements("contact"))
                {
                    ReadContact(e);
                }

                foreach (var e in root.Elements("list"))
                {
                    var list = new ContactList
                    {
                        Id = Id(e).ToString(),
                        Name = (string)e.Attribute("name"),
                        Owner = (string)e.Attribute("owner"),
                        Updated = Date(e, "updated") ?? DateTime.UtcNow,
                        Type = (string)e.Attribute("type") ?? "ContactList",
                        Locked = (bool?)e.Attribute("locked") ?? false
                    };
                    foreach (var c in e.Elements("contact"))
                    {
                        list.ContactIds.Add(ReadContact(c).Id);
                    }

                    Lists.Add(Id(e).Guid, list);
                }
            }
        }

        public static void AddContact(Guid listId, Guid contactId, string email)
        {
            lock (Sync)
            {
                StoredContact contact;
                if (!Contacts.TryGetValue(contactId, out contact))
                {
                    Contacts.Add(contactId, contact = new StoredContact { Id = contactId });
                }

                contact.Email = email ?? contact.Email;
                var list = Lists[listId];
                if (!list.ContactIds.Contains(contactId))
                {
                    list.ContactIds.Add(contactId);
                    list.Updated = DateTime.UtcNow;
                }
            }
        }

        public static void RemoveContact(Guid listId, Guid contactId)
        {
            lock (Sync)
            {
                var list = Lists[listId];
                if (list.ContactIds.Remove(contactId))
                {
                    list.Updated = DateTime.UtcNow;
                }
            }
        }

        public static void Lock(Guid listId, bool locked)
        {
            lock (Sync)
            {
                Lists[listId].Locked = locked;
            }
        }

        internal static T Taxon<T>(TaxonUri uri) where T : Taxon
        {
            lock (Sync)
            {
                Taxon taxon;
                if (uri != null && Taxons.TryGetValue(uri.Id, out taxon) && taxon is T)
                {
                    return (T)taxon;
                }
            }

            throw new InvalidTaxonUriException("Taxon of type " + typeof(T).Name + " not found: " + uri?.Id);
        }

        private static StoredContact ReadContact(XElement e)
        {
            StoredContact contact;
            var id = Id(e).Guid;
            if (!Contacts.TryGetValue(id, out contact))
            {
                Contacts.Add(id, contact = new StoredContact { Id = id });
            }

            contact.Email = (string)e.Attribute("email") ?? contact.Email;
            contact.Identifier = (string)e.Attribute("identifier") ?? contact.Identifier;
            contact.PreferredPhone = (string)e.Attribute("preferredPhone") ?? contact.PreferredPhone;
            foreach (var phone in e.Elements("phone"))
            {
                contact.Phones[(string)phone.Attribute("key")] = new StoredPhone { CountryCode = (string)phone.Attribute("countryCode"), Number = (string)phone.Attribute("number") };
            }

            foreach (var social in e.Elements("social"))
            {
                contact.Social[(string)social.Attribute("network")] = new SocialProfileIdentityData
                {
                    NetworkAccountId = (string)social.Attribute("accountId"),
                    ApplicationCredentials = new SocialApplicationCredentials { ApplicationKey = (string)social.Attribute("appKey") }
                };
            }

            return contact;
        }

        private static ID Id(XElement e) => ID.Parse((string)e.Attribute("id"));

        private static TaxonUri Uri(XElement e, string name)
        {
            var value = (string)e.Attribute(name);
            return string.IsNullOrEmpty(value) ? null : new TaxonUri(ID.Parse(value));
        }

        private static DateTime? Date(XElement e, string name)
        {
            var value = (string)e.Attribute(name);
            return string.IsNullOrEmpty(value) ? (DateTime?)null : DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }
    }

    internal class StoredContact
    {
        internal Guid Id;
        internal string Email;
        internal string Identifier;
        internal string PreferredPhone;
        internal readonly Dictionary<string, StoredPhone> Phones = new Dictionary<string, StoredPhone>();
        internal readonly Dictionary<string, SocialProfileIdentityData> Social = new Dictionary<string, SocialProfileIdentityData>(StringComparer.OrdinalIgnoreCase);
    }

    internal class StoredPhone
    {
        internal string CountryCode;
        internal string Number;
    }
}
