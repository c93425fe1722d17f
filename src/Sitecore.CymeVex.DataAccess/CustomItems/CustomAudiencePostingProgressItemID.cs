/*
 * Pairs each CustomAudiencePostingProgress enum value with the Sitecore item ID that stores it in
 * a posting status field. Four cached instances hold the known item IDs, and implicit conversions
 * translate in both directions, with None mapped to ID.Null. Equality, hashing and ToString all
 * defer to the wrapped ID, so a freshly built instance equals the cached one with the same ID,
 * which is what lets the reverse conversion recognize IDs read back from a field.
 */
namespace Sitecore.CymeVex.DataAccess.CustomItems
{
    using System;
    using System.Globalization;
    using Sitecore.Data;
    using Sitecore.CymeVex.Domain.Model;

    public class CustomAudiencePostingProgressItemID : IEquatable<CustomAudiencePostingProgressItemID>
    {
        private static readonly CustomAudiencePostingProgressItemID pendingItemID = new CustomAudiencePostingProgressItemID(ID.Parse("{3152568A-CF94-4069-9171-08757B131349}"));
        private static readonly CustomAudiencePostingProgressItemID inProgressItemID = new CustomAudiencePostingProgressItemID(ID.Parse("{6D07C260-ABAD-4B72-805A-A5F01F3F7914}"));
        private static readonly CustomAudiencePostingProgressItemID failedItemID = new CustomAudiencePostingProgressItemID(ID.Parse("{CAF218C8-C7D1-4FFB-A67E-47466185DBC1}"));
        private static readonly CustomAudiencePostingProgressItemID succeededItemID = new CustomAudiencePostingProgressItemID(ID.Parse("{B35A6B70-40F8-4F6C-AEC8-5BAACE667EEB}"));

        public CustomAudiencePostingProgressItemID(ID itemID)
        {
            ItemID = itemID;
        }

        public ID ItemID { get; private set; }

        public static CustomAudiencePostingProgressItemID Pending
        {
            get
            {
                return pendingItemID;
            }
        }

        public static CustomAudiencePostingProgressItemID InProgress
        {
            get
            {
                return inProgressItemID;
            }
        }

        public static CustomAudiencePostingProgressItemID Failed
        {
            get
            {
                return failedItemID;
            }
        }


        public static CustomAudiencePostingProgressItemID Succeeded
        {
            get
            {
                return succeededItemID;
            }
        }

        public static bool operator ==(CustomAudiencePostingProgressItemID left, CustomAudiencePostingProgressItemID right)
        {
            if (((object)left) == null)
            {
                return ((object)right) == null;
            }

            return ((object)right) != null && left.Equals(right);
        }

        public static bool operator !=(CustomAudiencePostingProgressItemID left, CustomAudiencePostingProgressItemID right)
        {
            return !(left == right);
        }

        public static implicit operator CustomAudiencePostingProgressItemID(CustomAudiencePostingProgress postingProgress)
        {
            switch (postingProgress)
            {
                // None gets a new instance around ID.Null rather than a cached one; it still
                // equals any other ID.Null instance because equality compares IDs.
                case CustomAudiencePostingProgress.None: return new CustomAudiencePostingProgressItemID(ID.Null);
                case CustomAudiencePostingProgress.Pending: return Pending;
                case CustomAudiencePostingProgress.InProgress: return InProgress;
                case CustomAudiencePostingProgress.Failed: return Failed;
                case CustomAudiencePostingProgress.Succeeded: return Succeeded;
                default:
                    {
                        // Any other value, such as an integer cast to the enum, throws
                        // ArgumentException naming the parameter.
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Cannot convert CustomAudiencePostingProgress \"{0}\" to CustomAudiencePostingProgressItemID.", postingProgress), "postingProgress");
                    }
            }
        }

        public static implicit operator CustomAudiencePostingProgress(CustomAudiencePostingProgressItemID postingProgressItemID)
        {
            // A null reference or ID.Null yields None; otherwise the ID is tested against the four
            // known instances in turn, and an ID matching none of them leaves the nullable result
            // empty.
            var result =
                (((object)postingProgressItemID) == null || postingProgressItemID.ItemID.IsNull) ?
                CustomAudiencePostingProgress.None :
                (postingProgressItemID == Pending ? CustomAudiencePostingProgress.Pending :
                (postingProgressItemID == InProgress ? CustomAudiencePostingProgress.InProgress :
                (postingProgressItemID == Failed ? CustomAudiencePostingProgress.Failed :
                (postingProgressItemID == Succeeded ? CustomAudiencePostingProgress.Succeeded :
                (CustomAudiencePostingProgress?)null))));

            if (result != null)
            {
                return result.Value;
            }

            // Reached only for an ID that is none of the known items; the message shows that ID
            // through ToString.
            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Cannot convert CustomAudiencePostingProgressItemID \"{0}\" to CustomAudiencePostingProgress.", postingProgressItemID), "postingProgressItemID");
        }

        public bool Equals(CustomAudiencePostingProgressItemID other)
        {
            // This goes through the overloaded operator, which returns on its own when the right
            // side is null, so it does not recurse back into Equals.
            if (other == null)
            {
                return false;
            }

            // The same ID object is a quick match; otherwise the IDs are compared by value.
            if (object.ReferenceEquals(ItemID, other.ItemID))
            {
                return true;
            }

            return ItemID == other.ItemID;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CustomAudiencePostingProgressItemID);
        }

        public override int GetHashCode()
        {
            // Hashing only the ID keeps the hash consistent with Equals, so equal wrappers hash
            // alike in sets and dictionaries.
            return this.ItemID.GetHashCode();
        }

        public override string ToString()
        {
            // This is the text CustomAudiencePostingStatusItem writes into the posting progress
            // field.
            return this.ItemID.ToString();
        }
    }
}
