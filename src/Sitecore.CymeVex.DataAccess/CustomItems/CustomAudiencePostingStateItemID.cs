/*
 * Maps each CustomAudiencePostingState value to the Sitecore item ID stored for it in a posting
 * status field, and back. Three cached instances hold the known item IDs, None maps to ID.Null,
 * and equality, hashing and text all go through the wrapped ID, so a wrapper built from a field
 * value matches the cached instance with the same ID. Conversions that cannot be made throw
 * InvalidCastException.
 */
namespace Sitecore.CymeVex.DataAccess.CustomItems
{
    using System;
    using System.Globalization;
    using Sitecore.Data;
    using Sitecore.CymeVex.Domain.Model;

    public class CustomAudiencePostingStateItemID : IEquatable<CustomAudiencePostingStateItemID>
    {
        private static readonly CustomAudiencePostingStateItemID creationRequestedItemID = new CustomAudiencePostingStateItemID(ID.Parse("{79A48601-1948-4B2D-B030-0B04A4358EC6}"));
        private static readonly CustomAudiencePostingStateItemID deletionRequestedItemID = new CustomAudiencePostingStateItemID(ID.Parse("{6D9E5EEC-BF55-49A3-A29E-86715D46E02B}"));
        private static readonly CustomAudiencePostingStateItemID postedItemID = new CustomAudiencePostingStateItemID(ID.Parse("{F068E690-420D-4445-8394-4E601A660449}"));

        public CustomAudiencePostingStateItemID(ID itemID)
        {
            ItemID = itemID;
        }

        public ID ItemID { get; private set; }

        public static CustomAudiencePostingStateItemID CreationRequested
        {
            get
            {
                return creationRequestedItemID;
            }
        }

        public static CustomAudiencePostingStateItemID DeletionRequested
        {
            get
            {
                return deletionRequestedItemID;
            }
        }

        public static CustomAudiencePostingStateItemID Posted
        {
            get
            {
                return postedItemID;
            }
        }

        /// <summary>
        /// Both null compares equal, one null compares unequal, and otherwise Equals decides; the
        /// object casts keep these null checks from calling this operator again.
        /// </summary>
        public static bool operator ==(CustomAudiencePostingStateItemID left, CustomAudiencePostingStateItemID right)
        {
            if (((object)left) == null)
            {
                return ((object)right) == null;
            }

            return ((object)right) != null && left.Equals(right);
        }

        public static bool operator !=(CustomAudiencePostingStateItemID left, CustomAudiencePostingStateItemID right)
        {
            return !(left == right);
        }

        public static implicit operator CustomAudiencePostingStateItemID(CustomAudiencePostingState postingState)
        {
            switch (postingState)
            {
                // A new wrapper around ID.Null is returned for None, and the reverse conversion
                // turns any ID.Null wrapper back into None.
                case CustomAudiencePostingState.None: return new CustomAudiencePostingStateItemID(ID.Null);
                case CustomAudiencePostingState.CreationRequested: return CreationRequested;
                case CustomAudiencePostingState.DeletionRequested: return DeletionRequested;
                case CustomAudiencePostingState.Posted: return Posted;
                default:
                    {
                        // Enum values outside the four handled above, for example an integer cast
                        // to the enum, fail with InvalidCastException.
                        throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture, "Cannot convert CustomAudiencePostingState \"{0}\" to CustomAudiencePostingStateItemID.", postingState));
                    }
            }
        }

        public static implicit operator CustomAudiencePostingState(CustomAudiencePostingStateItemID postingStateItemID)
        {
            // Null or ID.Null gives None; other IDs are tested against CreationRequested,
            // DeletionRequested and Posted, and an unknown ID leaves the nullable result empty so
            // the throw below is reached.
            var result =
                (((object)postingStateItemID) == null || postingStateItemID.ItemID.IsNull) ?
                CustomAudiencePostingState.None :
                (postingStateItemID == CreationRequested ? CustomAudiencePostingState.CreationRequested :
                (postingStateItemID == DeletionRequested ? CustomAudiencePostingState.DeletionRequested :
                (postingStateItemID == Posted ? CustomAudiencePostingState.Posted :
                (CustomAudiencePostingState?)null)));

            if (result != null)
            {
                return result.Value;
            }

            throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture, "Cannot convert CustomAudiencePostingStateItemID \"{0}\" to CustomAudiencePostingState.", postingStateItemID));
        }

        public bool Equals(CustomAudiencePostingStateItemID other)
        {
            // Goes through the overloaded operator, whose null handling returns without calling
            // Equals again.
            if (other == null)
            {
                return false;
            }

            if (object.ReferenceEquals(ItemID, other.ItemID))
            {
                return true;
            }

            // Value comparison of the two IDs, so distinct wrapper objects for the same item are
            // equal.
            return ItemID == other.ItemID;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CustomAudiencePostingStateItemID);
        }

        public override int GetHashCode()
        {
            // Consistent with Equals, since both depend only on the ID.
            return this.ItemID.GetHashCode();
        }

        public override string ToString()
        {
            // The status item writes this string into the posting state field.
            return this.ItemID.ToString();
        }
    }
}
