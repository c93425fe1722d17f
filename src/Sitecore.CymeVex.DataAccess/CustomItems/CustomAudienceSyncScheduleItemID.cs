/*
 * Translates the CustomAudienceSyncSchedule enum to and from Sitecore item IDs, following the same
 * pattern as the progress mapping. There are two shared instances, for Active and Paused, and None
 * maps to a new wrapper around ID.Null. Equality is by value on the wrapped ID, so a wrapper
 * rebuilt from a stored field matches a shared instance.
 */
using System;
using System.Globalization;

using Sitecore.Data;
using Sitecore.CymeVex.Domain.Model;

namespace Sitecore.CymeVex.DataAccess.CustomItems
{
   public class CustomAudienceSyncScheduleItemID : IEquatable<CustomAudienceSyncScheduleItemID>
   {
      public CustomAudienceSyncScheduleItemID(ID itemID)
      {
         ItemID = itemID;
      }

      public ID ItemID { get; private set; }

      public static CustomAudienceSyncScheduleItemID Active
      {
         get
         {
            return activeItemID;
         }
      }
      public static CustomAudienceSyncScheduleItemID Paused
      {
         get
         {
            return pausedItemID;
         }
      }


      /// <summary>
      /// Null-safe comparison. ReferenceEquals is used for the null checks so this operator is not
      /// called recursively, and non-null operands defer to Equals.
      /// </summary>
      public static bool operator ==(CustomAudienceSyncScheduleItemID left, CustomAudienceSyncScheduleItemID right)
      {
         if (ReferenceEquals(left, null)) return ReferenceEquals(right, null);
         return !ReferenceEquals(right, null) && left.Equals(right);
      }

      public static bool operator !=(CustomAudienceSyncScheduleItemID left, CustomAudienceSyncScheduleItemID right)
      {
         return !(left == right);
      }

      /// <summary>
      /// Any value other than None, Active or Paused reaches the throw below. None builds a fresh
      /// wrapper on each call, which still equals any other ID.Null wrapper.
      /// </summary>
      public static implicit operator CustomAudienceSyncScheduleItemID(CustomAudienceSyncSchedule syncSchedule)
      {
         switch (syncSchedule)
         {
            case CustomAudienceSyncSchedule.None:
               return new CustomAudienceSyncScheduleItemID(ID.Null);

            case CustomAudienceSyncSchedule.Active:
               return Active;

            case CustomAudienceSyncSchedule.Paused:
               return Paused;
         }
         throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, @"Cannot convert CustomAudienceSyncSchedule ""{0}"" to CustomAudienceSyncScheduleItemID.", syncSchedule), "syncSchedule");
      }

      /// <summary>
      /// Null and ID.Null both read as None. A non-null ID that matches neither Active nor Paused
      /// leaves result null and throws, so an unexpected ID stored in a field surfaces as an
      /// ArgumentException.
      /// </summary>
      public static implicit operator CustomAudienceSyncSchedule(CustomAudienceSyncScheduleItemID syncScheduleItemID)
      {
         CustomAudienceSyncSchedule? result;
         if (syncScheduleItemID == null || syncScheduleItemID.ItemID.IsNull)
         {
            result = CustomAudienceSyncSchedule.None;
         }
         else if (syncScheduleItemID == Active)
         {
            result = CustomAudienceSyncSchedule.Active;
         }
         else if (syncScheduleItemID == Paused)
         {
            result = CustomAudienceSyncSchedule.Paused;
         }
         else
         {
            result = null;
         }

         if (result.HasValue) return result.Value;

         throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Cannot convert CustomAudienceSyncScheduleItemID \"{0}\" to CustomAudienceSyncSchedule.", syncScheduleItemID), "syncScheduleItemID");
      }

      public bool Equals(CustomAudienceSyncScheduleItemID other)
      {
         if (other == null) return false;
         if (ReferenceEquals(ItemID, other.ItemID)) return true;
         return ItemID == other.ItemID;
      }

      public override bool Equals(object obj)
      {
         return Equals(obj as CustomAudienceSyncScheduleItemID);
      }

      /// <summary>
      /// Consistent with Equals: wrappers with equal IDs give equal hash codes, so they can serve
      /// as dictionary keys.
      /// </summary>
      public override int GetHashCode()
      {
         return ItemID.GetHashCode();
      }

      public override string ToString()
      {
         return ItemID.ToString();
      }

      /// <summary>
      /// Shared instances returned by Active and Paused; the conversions compare against these by
      /// value.
      /// </summary>
      private static readonly CustomAudienceSyncScheduleItemID activeItemID = new CustomAudienceSyncScheduleItemID(ID.Parse("{934FEC85-D25A-4C52-8D77-68F341843F6D}"));
      private static readonly CustomAudienceSyncScheduleItemID pausedItemID = new CustomAudienceSyncScheduleItemID(ID.Parse("{FB7B7D19-4836-44F0-A805-4C912F968BE2}"));
   }
}
