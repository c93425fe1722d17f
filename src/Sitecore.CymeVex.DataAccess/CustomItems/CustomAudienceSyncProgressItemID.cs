/*
 * Maps between the CustomAudienceSyncProgress enum and Sitecore item IDs, so a progress value can
 * be stored in a field as an ID string and read back. Four shared instances wrap fixed IDs, and
 * the two implicit operators translate in each direction. None is mapped to a new wrapper around
 * ID.Null rather than to a shared instance. Equality, hashing and ToString all defer to the
 * wrapped ID. As a result, a freshly built wrapper around a stored ID compares equal to the
 * matching shared instance, which the reverse conversion relies on.
 */
using System;
using System.Globalization;

using Sitecore.Data;
using Sitecore.CymeVex.Domain.Model;

namespace Sitecore.CymeVex.DataAccess.CustomItems
{
   /// <summary>
   /// Value-like wrapper: two instances are equal when their IDs are equal, whether or not they are
   /// the same object.
   /// </summary>
   public class CustomAudienceSyncProgressItemID : IEquatable<CustomAudienceSyncProgressItemID>
   {
      public CustomAudienceSyncProgressItemID(ID itemID)
      {
         ItemID = itemID;
      }

      public static CustomAudienceSyncProgressItemID Pending { get { return pendingItemID; } }
      public static CustomAudienceSyncProgressItemID InProgress { get { return inProgressItemID; } }
      public static CustomAudienceSyncProgressItemID Failed { get { return failedItemID; } }
      public static CustomAudienceSyncProgressItemID Succeeded { get { return succeededItemID; } }

      public ID ItemID { get; private set; }

      /// <summary>
      /// Two nulls are equal and one null is not; otherwise Equals compares the IDs. The null
      /// checks use ReferenceEquals so this operator is not re-entered.
      /// </summary>
      public static bool operator ==(CustomAudienceSyncProgressItemID left, CustomAudienceSyncProgressItemID right)
      {
         if (ReferenceEquals(left, null)) return ReferenceEquals(right, null);
         return !ReferenceEquals(right, null) && left.Equals(right);
      }

      public static bool operator !=(CustomAudienceSyncProgressItemID left, CustomAudienceSyncProgressItemID right)
      {
         return !(left == right);
      }

      /// <summary>
      /// An enum value outside the five named members, such as one cast from an arbitrary integer,
      /// falls out of the switch and throws ArgumentException.
      /// </summary>
      public static implicit operator CustomAudienceSyncProgressItemID(CustomAudienceSyncProgress syncProgress)
      {
         switch (syncProgress)
         {
            case CustomAudienceSyncProgress.None:
               return new CustomAudienceSyncProgressItemID(ID.Null);

            case CustomAudienceSyncProgress.Pending:
               return Pending;

            case CustomAudienceSyncProgress.InProgress:
               return InProgress;

            case CustomAudienceSyncProgress.Failed:
               return Failed;

            case CustomAudienceSyncProgress.Succeeded:
               return Succeeded;
         }
         throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, @"Cannot convert CustomAudienceSyncProgress ""{0}"" to CustomAudienceSyncProgressItemID.", syncProgress), "syncProgress");
      }

      /// <summary>
      /// A null wrapper or one holding ID.Null gives None. Otherwise the ID is matched by value
      /// against the shared instances, and an ID matching none of them throws ArgumentException
      /// rather than returning a default.
      /// </summary>
      public static implicit operator CustomAudienceSyncProgress(CustomAudienceSyncProgressItemID syncProgressItemID)
      {
         CustomAudienceSyncProgress? result;
         if (syncProgressItemID == null || syncProgressItemID.ItemID.IsNull)
         {
            result = CustomAudienceSyncProgress.None;
         }
         else if (syncProgressItemID == Pending)
         {
            result = CustomAudienceSyncProgress.Pending;
         }
         else if (syncProgressItemID == InProgress)
         {
            result = CustomAudienceSyncProgress.InProgress;
         }
         else if (syncProgressItemID == Failed)
         {
            result = CustomAudienceSyncProgress.Failed;
         }
         else if (syncProgressItemID == Succeeded)
         {
            result = CustomAudienceSyncProgress.Succeeded;
         }
         else
         {
            result = null;
         }

         if (result.HasValue) return result.Value;

         throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Cannot convert CustomAudienceSyncProgressItemID \"{0}\" to CustomAudienceSyncProgress.", syncProgressItemID), "syncProgressItemID");
      }

      public bool Equals(CustomAudienceSyncProgressItemID other)
      {
         if (other == null) return false;
         // Shortcut when both wrap the same ID object; otherwise the ID equality operator compares
         // values.
         if (ReferenceEquals(ItemID, other.ItemID)) return true;
         return ItemID == other.ItemID;
      }

      public override bool Equals(object obj)
      {
         return Equals(obj as CustomAudienceSyncProgressItemID);
      }

      public override int GetHashCode()
      {
         return ItemID.GetHashCode();
      }

      public override string ToString()
      {
         return ItemID.ToString();
      }
      /// <summary>
      /// Static initializers run before any of the static properties above is first read, so
      /// declaring these fields after the properties does not matter.
      /// </summary>
      private static readonly CustomAudienceSyncProgressItemID pendingItemID = new CustomAudienceSyncProgressItemID(ID.Parse("{EF7EB4F7-5C04-442C-BF78-0338445CBFB4}"));
      private static readonly CustomAudienceSyncProgressItemID inProgressItemID = new CustomAudienceSyncProgressItemID(ID.Parse("{89D7E0FF-2966-4FA3-8037-394BD759FC50}"));
      private static readonly CustomAudienceSyncProgressItemID failedItemID = new CustomAudienceSyncProgressItemID(ID.Parse("{30A765E8-91E9-4C2B-9496-2266314B4D82}"));
      private static readonly CustomAudienceSyncProgressItemID succeededItemID = new CustomAudienceSyncProgressItemID(ID.Parse("{42B2AB18-0D9F-476B-A81B-95F47E284282}"));

   }
}
