/*
 * Wraps a posting status item and exposes its posting state, progress, two timestamps and a status
 * code as typed properties. State and progress are stored as the item IDs defined by
 * CustomAudiencePostingStateItemID and CustomAudiencePostingProgressItemID, and the getters
 * convert them back through those types' implicit operators. Empty state and progress fields read
 * as None and an empty status code as null, and setters write None or null as an empty field.
 */
using Sitecore.CymeVex.Infrastructure.Extensions;

namespace Sitecore.CymeVex.DataAccess.CustomItems
{
    using System;
    using System.Globalization;
    using Sitecore.Data;
    using Sitecore.Data.Items;
    using Sitecore.Diagnostics;
    using Sitecore.CymeVex.DataAccess.Common;
    using Sitecore.CymeVex.Domain.Model;

    public class CustomAudiencePostingStatusItem : CustomItem
    {
        public CustomAudiencePostingStatusItem(Item innerItem) : base(innerItem)
        {
        }

        public CustomAudiencePostingState PostingState
        {
            get
            {
                ID fieldValueID;
                // An empty or non-ID field gives None, but a valid ID that is not a known state
                // item makes the conversion throw InvalidCastException.
                return ID.TryParse(this[TemplateFieldIDs.CustomAudiencePostingStatus.PostingState], out fieldValueID) ? (CustomAudiencePostingState)new CustomAudiencePostingStateItemID(fieldValueID) : CustomAudiencePostingState.None;
            }

            set
            {
                // None is stored as an empty field; any other state is stored as the text of its
                // item ID.
                this[TemplateFieldIDs.CustomAudiencePostingStatus.PostingState] = value == CustomAudiencePostingState.None ? string.Empty : ((CustomAudiencePostingStateItemID)value).ToString();
            }
        }

        public CustomAudiencePostingProgress PostingProgress
        {
            get
            {
                ID fieldValueID;
                // Same pattern as PostingState, except that an unknown progress item ID raises
                // ArgumentException from the conversion.
                return ID.TryParse(this[TemplateFieldIDs.CustomAudiencePostingStatus.PostingProgress], out fieldValueID) ? (CustomAudiencePostingProgress)new CustomAudiencePostingProgressItemID(fieldValueID) : CustomAudiencePostingProgress.None;
            }

            set
            {
                this[TemplateFieldIDs.CustomAudiencePostingStatus.PostingProgress] = value == CustomAudiencePostingProgress.None ? string.Empty : ((CustomAudiencePostingProgressItemID)value).ToString();
            }
        }

        public DateTime? PostingTimeout
        {
            get
            {
                // The property is nullable, and the stored text form is set by the
                // DateTimeExtensions helpers used in the getter and setter.
                return DateTimeExtensions.IsoToNullableUtc(this[TemplateFieldIDs.CustomAudiencePostingStatus.PostingTimeout]);
            }

            set
            {
                this[TemplateFieldIDs.CustomAudiencePostingStatus.PostingTimeout] = value.ToUtcIso();
            }
        }

        public DateTime? PostedDate
        {
            get
            {
                return DateTimeExtensions.IsoToNullableUtc(this[TemplateFieldIDs.CustomAudiencePostingStatus.PostedDate]);
            }

            set
            {
                this[TemplateFieldIDs.CustomAudiencePostingStatus.PostedDate] = value.ToUtcIso();
            }
        }

        public int? KomfoStatusCode
        {
            get
            {
                int result;
                // Empty text and text that is not an invariant-culture integer both read as null,
                // so "404" gives 404 while "abc" gives null.
                return string.IsNullOrEmpty(this[TemplateFieldIDs.CustomAudiencePostingStatus.KomfoStatusCode]) || !int.TryParse(this[TemplateFieldIDs.CustomAudiencePostingStatus.KomfoStatusCode], NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? (int?)null : result;
            }

            set
            {
                this[TemplateFieldIDs.CustomAudiencePostingStatus.KomfoStatusCode] = value.HasValue ? value.Value.ToString(CultureInfo.InvariantCulture) : string.Empty;
            }
        }

        public static implicit operator CustomAudiencePostingStatusItem(Item item)
        {
            if (item == null)
            {
                return null;
            }

            // Items of any other template fail this assertion with an exception; null passes
            // through as null.
            Assert.ArgumentCondition(item.TemplateID == TemplateIDs.CustomAudiencePostingStatus,
                                     "item",
                                     string.Format(CultureInfo.InvariantCulture, "The item should have the 'Posting Status' template (ID: {0})", TemplateIDs.CustomAudiencePostingStatus));
            return new CustomAudiencePostingStatusItem(item);
        }
    }
}
