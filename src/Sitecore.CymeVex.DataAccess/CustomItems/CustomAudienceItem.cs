/*
 * Wraps a Custom Audience item and exposes its fields as typed properties, converting between raw
 * field text and strings, Sitecore IDs, a TimeSpan and a sync-field flags value. Getters turn
 * empty or unparsable text into a neutral value such as null, ID.Null, TimeSpan.Zero or None
 * rather than throwing, and setters write that neutral value back as empty text. Match relies on
 * CustomAudienceSyncFieldItemID to map multilist item IDs to flags, and the implicit conversion
 * checks the template before wrapping.
 */
namespace Sitecore.CymeVex.DataAccess.CustomItems
{
    using System;
    using System.Globalization;
    using System.Linq;
    using Sitecore.Data;
    using Sitecore.Data.Fields;
    using Sitecore.Data.Items;
    using Sitecore.Diagnostics;
    using Sitecore.CymeVex.DataAccess.Common;
    using Sitecore.CymeVex.Domain.Model;
    using TemplateFieldIDs = Sitecore.CymeVex.DataAccess.Common.TemplateFieldIDs;

    /// <summary>
    /// Properties read and write the wrapped item's fields through the CustomItem indexer, so
    /// setters change that item directly.
    /// </summary>
    public class CustomAudienceItem : Sitecore.Data.Items.CustomItem
    {
        public CustomAudienceItem(Item innerItem) : base(innerItem)
        {
        }

        public string CustomAudienceName
        {
            get
            {
                // An empty field is reported as null rather than an empty string, and the setter
                // stores null as empty, so null and empty are the same stored value.
                return string.IsNullOrEmpty(this[TemplateFieldIDs.CustomAudience.Name]) ? null : this[TemplateFieldIDs.CustomAudience.Name];
            }

            set
            {
                this[TemplateFieldIDs.CustomAudience.Name] = value ?? string.Empty;
            }
        }

        public string Description
        {
            get
            {
                return string.IsNullOrEmpty(this[TemplateFieldIDs.CustomAudience.Description]) ? null : this[TemplateFieldIDs.CustomAudience.Description];
            }

            set
            {
                this[TemplateFieldIDs.CustomAudience.Description] = value ?? string.Empty;
            }
        }

        public ID KomfoClientId
        {
            get
            {
                ID result;
                // Empty or malformed text yields ID.Null instead of an exception, and the setter
                // stores ID.Null as an empty field; CampaignId and ContactListId follow the same
                // rule.
                return ID.TryParse(this[TemplateFieldIDs.CustomAudience.KomfoClient], out result) ? result : ID.Null;
            }

            set
            {
                this[TemplateFieldIDs.CustomAudience.KomfoClient] = value.IsNull ? string.Empty : value.ToString();
            }
        }

        public ID CampaignId
        {
            get
            {
                ID result;
                return ID.TryParse(this[TemplateFieldIDs.CustomAudience.Campaign], out result) ? result : ID.Null;
            }

            set
            {
                this[TemplateFieldIDs.CustomAudience.Campaign] = value.IsNull ? string.Empty : value.ToString();
            }
        }

        public ID ContactListId
        {
            get
            {
                ID result;
                return ID.TryParse(this[TemplateFieldIDs.CustomAudience.ContactList], out result) ? result : ID.Null;
            }

            set
            {
                this[TemplateFieldIDs.CustomAudience.ContactList] = value.IsNull ? string.Empty : value.ToString();
            }
        }

        public TimeSpan UpdateFrequency
        {
            get
            {
                var frequencyString = this[TemplateFieldIDs.CustomAudience.UpdateFrequency];

                if (string.IsNullOrEmpty(frequencyString))
                {
                    return TimeSpan.Zero;
                }

                TimeSpan result;
                // Text that cannot be parsed also falls back to zero, so a missing frequency and a
                // bad one look the same to callers.
                return TimeSpan.TryParse(frequencyString, CultureInfo.InvariantCulture, out result) ? result : TimeSpan.Zero;
            }

            set
            {
                // The constant "c" format does not depend on culture and is what the invariant
                // TryParse above reads back; one day and two hours is stored as 1.02:00:00, and
                // zero as 00:00:00 rather than an empty field.
                this[TemplateFieldIDs.CustomAudience.UpdateFrequency] = value.ToString("c", CultureInfo.InvariantCulture);
            }
        }

        public CustomAudienceSyncFields Match
        {
            get
            {
                if (string.IsNullOrEmpty(this[TemplateFieldIDs.CustomAudience.Match]))
                {
                    return CustomAudienceSyncFields.None;
                }

                // Each multilist target ID is wrapped for conversion; an ID that is not one of the
                // known sync-field items makes Convert throw InvalidCastException.
                var matchFieldIDs = ((MultilistField)InnerItem.Fields[TemplateFieldIDs.CustomAudience.Match]).TargetIDs
                                                                                                             .Select(id => new CustomAudienceSyncFieldItemID(id));

                return CustomAudienceSyncFieldItemID.Convert(matchFieldIDs);
            }

            set
            {
                // Cleared first so the field ends up holding only the new selection instead of
                // adding to the old one.
                this[TemplateFieldIDs.CustomAudience.Match] = string.Empty;

                if (value == CustomAudienceSyncFields.None)
                {
                    return;
                }

                var matchField = (MultilistField)InnerItem.Fields[TemplateFieldIDs.CustomAudience.Match];

                // Each selected flag becomes one item ID; Email with PhoneNumber adds two IDs, the
                // email and the telephone items.
                var matchFieldItemIDs = CustomAudienceSyncFieldItemID.Convert(value).ToList();

                foreach (var matchFieldItemID in matchFieldItemIDs)
                {
                    matchField.Add(matchFieldItemID.ItemID.ToString());
                }
            }
        }

        public string ExternalCustomAudienceId
        {
            get
            {
                return string.IsNullOrEmpty(this[TemplateFieldIDs.CustomAudience.ExternalCustomAudienceId]) ? null : this[TemplateFieldIDs.CustomAudience.ExternalCustomAudienceId];
            }

            set
            {
                this[TemplateFieldIDs.CustomAudience.ExternalCustomAudienceId] = value ?? string.Empty;
            }
        }

        public string ExternalCampaignId
        {
            get
            {
                return string.IsNullOrEmpty(this[TemplateFieldIDs.CustomAudience.ExternalCampaignId]) ? null : this[TemplateFieldIDs.CustomAudience.ExternalCampaignId];
            }

            set
            {
                this[TemplateFieldIDs.CustomAudience.ExternalCampaignId] = value ?? string.Empty;
            }
        }

        public static implicit operator CustomAudienceItem(Item item)
        {
            if (item == null)
            {
                return null;
            }

            // A non-null item with any other template fails this assertion with an exception, so
            // an implicit cast from Item can throw; null passes through as null.
            Assert.ArgumentCondition(item.TemplateID == TemplateIDs.CustomAudience,
                                     "item",
                                     string.Format(CultureInfo.InvariantCulture, "The item should have the 'Custom Audience' template (ID: {0})", TemplateIDs.CustomAudience));

            return new CustomAudienceItem(item);
        }
    }
}
