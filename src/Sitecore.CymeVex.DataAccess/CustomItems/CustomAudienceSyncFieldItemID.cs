/*
 * Translates between the CustomAudienceSyncFields flags value and the Sitecore item IDs that
 * represent each sync field in a multilist. Three cached instances hold the email, telephone and
 * Facebook ID items and are compared by their wrapped ID. One Convert turns flags into a list of
 * item IDs for writing the field, the other folds a sequence of item IDs back into flags, and
 * CustomAudienceItem.Match uses both.
 */
namespace Sitecore.CymeVex.DataAccess.CustomItems
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Sitecore.Data;
    using Sitecore.CymeVex.Domain.Model;

    public class CustomAudienceSyncFieldItemID : IEquatable<CustomAudienceSyncFieldItemID>
    {
        private static readonly CustomAudienceSyncFieldItemID emailItemID = new CustomAudienceSyncFieldItemID(ID.Parse("{3DFA9312-46C0-416F-827E-62FBCC539C7F}"));
        private static readonly CustomAudienceSyncFieldItemID telephoneItemID = new CustomAudienceSyncFieldItemID(ID.Parse("{0D86F63C-47B5-4D25-B55D-05C24D2701E5}"));
        private static readonly CustomAudienceSyncFieldItemID facebookIdItemID = new CustomAudienceSyncFieldItemID(ID.Parse("{B34757A5-D10D-42CF-A32F-70AEFF8A2C1D}"));

        public CustomAudienceSyncFieldItemID(ID itemID)
        {
            ItemID = itemID;
        }

        public ID ItemID { get; private set; }

        public static CustomAudienceSyncFieldItemID Email
        {
            get
            {
                return emailItemID;
            }
        }

        public static CustomAudienceSyncFieldItemID Telephone
        {
            get
            {
                return telephoneItemID;
            }
        }

        public static CustomAudienceSyncFieldItemID FacebookId
        {
            get
            {
                return facebookIdItemID;
            }
        }

        public static bool operator ==(CustomAudienceSyncFieldItemID left, CustomAudienceSyncFieldItemID right)
        {
            // The Object casts make these reference checks, which avoids a recursive call to this
            // operator.
            if ((Object)left == null)
            {
                return (Object)right == null;
            }

            return (Object)right != null && left.Equals(right);
        }

        public static bool operator !=(CustomAudienceSyncFieldItemID left, CustomAudienceSyncFieldItemID right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Walks every member of the enum rather than only the set bits, so any member without a
        /// case here makes every call throw, whatever flags are passed.
        /// </summary>
        public static IEnumerable<CustomAudienceSyncFieldItemID> Convert(CustomAudienceSyncFields syncFields)
        {
            var result = new List<CustomAudienceSyncFieldItemID>();

            // Enum.GetValues returns members in ascending value order, which fixes the order of
            // the returned list.
            foreach (var syncField in (CustomAudienceSyncFields[])Enum.GetValues(typeof(CustomAudienceSyncFields)))
            {
                switch (syncField)
                {
                    case CustomAudienceSyncFields.Email:
                        {
                            // Each single field is added when its bit is set; Email together with
                            // FacebookUid yields the Email and FacebookId instances.
                            if (syncFields.HasFlag(CustomAudienceSyncFields.Email))
                            {
                                result.Add(Email);
                            }
                            break;
                        }

                    case CustomAudienceSyncFields.PhoneNumber:
                        {
                            if (syncFields.HasFlag(CustomAudienceSyncFields.PhoneNumber))
                            {
                                result.Add(Telephone);
                            }
                            break;
                        }

                    case CustomAudienceSyncFields.FacebookUid:
                        {
                            if (syncFields.HasFlag(CustomAudienceSyncFields.FacebookUid))
                            {
                                result.Add(FacebookId);
                            }
                            break;
                        }

                    // None and All add nothing of their own; only the single-field cases above
                    // produce IDs.
                    case CustomAudienceSyncFields.None:
                    case CustomAudienceSyncFields.All:
                        {
                            break;
                        }

                    default:
                        {
                            throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture, "Custom audience sync field {0} is not supported.", syncField));
                        }
                }
            }

            return result;
        }

        public static CustomAudienceSyncFields Convert(IEnumerable<CustomAudienceSyncFieldItemID> syncFieldItemIDs)
        {
            var result = CustomAudienceSyncFields.None;

            // The input is copied into a list only when it is not one already, so a lazy sequence
            // is enumerated once for both the emptiness check and the loop.
            var syncFieldItemIDList = syncFieldItemIDs as IList<CustomAudienceSyncFieldItemID> ?? syncFieldItemIDs.ToList();

            if (!syncFieldItemIDList.Any())
            {
                return result;
            }

            foreach (var syncFieldItemID in syncFieldItemIDList)
            {
                // Each ID is matched against the three known items; a null entry or any other ID
                // maps to None.
                var syncField =
                    syncFieldItemID == Email ? CustomAudienceSyncFields.Email :
                    (syncFieldItemID == Telephone ? CustomAudienceSyncFields.PhoneNumber :
                    (syncFieldItemID == FacebookId ? CustomAudienceSyncFields.FacebookUid :
                    CustomAudienceSyncFields.None));

                if (syncField == CustomAudienceSyncFields.None)
                {
                    // An unknown ID stops the whole conversion with InvalidCastException instead
                    // of being skipped.
                    throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture, "Custom audience sync field item ID {0} is not supported.", syncFieldItemID));
                }
                else
                {
                    // Bits are OR-ed together, so a repeated ID has no further effect; Email and
                    // Telephone IDs give Email | PhoneNumber.
                    result |= syncField;
                }
            }

            return result;
        }

        public bool Equals(CustomAudienceSyncFieldItemID other)
        {
            // Uses the overloaded operator, which handles a null right side without calling Equals
            // again.
            if (other == null)
            {
                return false;
            }

            if (object.ReferenceEquals(ItemID, other.ItemID))
            {
                return true;
            }

            return ItemID == other.ItemID;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CustomAudienceSyncFieldItemID);
        }

        public override int GetHashCode()
        {
            // Based only on the ID, consistent with Equals.
            return this.ItemID.GetHashCode();
        }

        public override string ToString()
        {
            return this.ItemID.ToString();
        }
    }
}
