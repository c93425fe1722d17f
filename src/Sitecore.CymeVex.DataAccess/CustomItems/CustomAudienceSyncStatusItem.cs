/*
 * Typed wrapper over a Sitecore item built on the sync status template, exposing its fields as
 * domain values. Each property reads or writes the raw field string through the CustomItem
 * indexer. ID fields go through ID.TryParse and the ID wrapper conversions, dates through ISO
 * helper extensions, and counts through invariant-culture integer formatting. Empty strings stand
 * for absent values, so setters write String.Empty for None, Empty or null. Writes change the
 * underlying item, which Sitecore requires to be in editing mode.
 */
using System;
using System.Globalization;

using Sitecore.Data;
using Sitecore.Data.Items;
using Sitecore.Diagnostics;
using Sitecore.CymeVex.DataAccess.Common;
using Sitecore.CymeVex.Domain.Model;
using Sitecore.CymeVex.Infrastructure.Extensions;

namespace Sitecore.CymeVex.DataAccess.CustomItems
{
   public class CustomAudienceSyncStatusItem : CustomItem
   {
      #region Constructors

      public CustomAudienceSyncStatusItem(Item innerItem)
         : base(innerItem)
      {
      }

      /// <summary>
      /// Null passes through as null. A non-null item with any other template fails the assertion,
      /// which throws ArgumentException.
      /// </summary>
      public static implicit operator CustomAudienceSyncStatusItem(Item item)
      {
         if (item == null) return null;

         Assert.ArgumentCondition(item.TemplateID == TemplateIDs.CustomAudienceSyncStatus, "item", String.Format(CultureInfo.InvariantCulture, "The item should have the 'Sync Status' template (ID: {0})", TemplateIDs.CustomAudienceSyncStatus));

         return new CustomAudienceSyncStatusItem(item);
      }

      #endregion Constructors

      #region Properties

      public CustomAudienceSyncState SyncState
      {
         get
         {
            ID syncStateID;
            // Empty or malformed field text fails TryParse and reads as the Empty state instead of
            // throwing.
            if (!ID.TryParse(this[TemplateFieldIDs.CustomAudienceSyncStatus.SyncState], out syncStateID))
               return CustomAudienceSync.States.Empty();

            return (CustomAudienceSyncState)syncStateID.Guid;
         }
         set
         {
            // The Empty state is stored as an empty field, so the getter's TryParse fallback maps
            // it back to Empty.
            this[TemplateFieldIDs.CustomAudienceSyncStatus.SyncState] = value != CustomAudienceSync.States.Empty() ? new ID((Guid)value).ToString() : String.Empty;
         }
      }

      public CustomAudienceSyncProgress SyncProgress
      {
         get
         {
            ID progressItemID;
            if (!ID.TryParse(this[TemplateFieldIDs.CustomAudienceSyncStatus.SyncProgress], out progressItemID))
            {
               return CustomAudienceSyncProgress.None;
            }

            // A parseable ID converts implicitly to the enum, but an ID that is not one of the
            // known progress IDs throws ArgumentException here.
            return new CustomAudienceSyncProgressItemID(progressItemID);
         }
         set
         {
            // Non-None values go through the enum-to-wrapper conversion and are stored as the ID's
            // string form. None is written as empty so the getter returns None.
            this[TemplateFieldIDs.CustomAudienceSyncStatus.SyncProgress] = value != CustomAudienceSyncProgress.None
               ? ((CustomAudienceSyncProgressItemID)value).ToString()
               : String.Empty;
         }
      }

      public DateTime? SyncTimeout
      {
         get
         {
            return this[TemplateFieldIDs.CustomAudienceSyncStatus.SyncTimeout].IsoToNullableUtc();
         }
         set
         {
            this[TemplateFieldIDs.CustomAudienceSyncStatus.SyncTimeout] = value.ToUtcIso();
         }
      }

      public DateTime? PreviousUpdate
      {
         get
         {
            return this[TemplateFieldIDs.CustomAudienceSyncStatus.PreviousUpdate].IsoToNullableUtc();
         }
         set
         {
            this[TemplateFieldIDs.CustomAudienceSyncStatus.PreviousUpdate] = value.ToUtcIso();
         }
      }

      public DateTime? ApproximateNextUpdate
      {
         get
         {
            return this[TemplateFieldIDs.CustomAudienceSyncStatus.ApproximateNextUpdate].IsoToNullableUtc();
         }
         set
         {
            this[TemplateFieldIDs.CustomAudienceSyncStatus.ApproximateNextUpdate] = value.ToUtcIso();
         }
      }

      public CustomAudienceSyncSchedule SyncSchedule
      {
         get
         {
            ID syncScheduleID;
            if (!ID.TryParse(this[TemplateFieldIDs.CustomAudienceSyncStatus.SyncSchedule], out syncScheduleID))
            {
               return CustomAudienceSyncSchedule.None;
            }

            // Same rule as SyncProgress: an unknown ID in the field throws during the implicit
            // conversion.
            return new CustomAudienceSyncScheduleItemID(syncScheduleID);
         }
         set
         {
            this[TemplateFieldIDs.CustomAudienceSyncStatus.SyncSchedule] = value != CustomAudienceSyncSchedule.None
               ? ((CustomAudienceSyncScheduleItemID)value).ToString()
               : String.Empty;
         }
      }

      public int? ApproximateSize
      {
         get
         {
            // An empty field means not yet known and gives null. Non-empty text is parsed
            // strictly, so text like "12a" throws FormatException and a value above int.MaxValue
            // throws OverflowException.
            if (!String.IsNullOrEmpty(this[TemplateFieldIDs.CustomAudienceSyncStatus.ApproximateSize]))
               return int.Parse(this[TemplateFieldIDs.CustomAudienceSyncStatus.ApproximateSize], NumberStyles.Integer, CultureInfo.InvariantCulture);

            return null;
         }
         set
         {
            // Null clears the field; otherwise 1500 is written as "1500" in invariant culture.
            this[TemplateFieldIDs.CustomAudienceSyncStatus.ApproximateSize] = value != null ? value.Value.ToString(CultureInfo.InvariantCulture) : String.Empty;
         }
      }

      /// <summary>
      /// InvalidEntries and TotalEntries follow the same rules as ApproximateSize: empty reads as
      /// null, and other text is parsed strictly.
      /// </summary>
      public int? InvalidEntries
      {
         get
         {
            if (!String.IsNullOrEmpty(this[TemplateFieldIDs.CustomAudienceSyncStatus.InvalidEntries]))
               return int.Parse(this[TemplateFieldIDs.CustomAudienceSyncStatus.InvalidEntries], NumberStyles.Integer, CultureInfo.InvariantCulture);

            return null;
         }
         set
         {
            this[TemplateFieldIDs.CustomAudienceSyncStatus.InvalidEntries] = value != null ? value.Value.ToString(CultureInfo.InvariantCulture) : String.Empty;
         }
      }

      public int? TotalEntries
      {
         get
         {
            if (!String.IsNullOrEmpty(this[TemplateFieldIDs.CustomAudienceSyncStatus.TotalEntries]))
               return int.Parse(this[TemplateFieldIDs.CustomAudienceSyncStatus.TotalEntries], NumberStyles.Integer, CultureInfo.InvariantCulture);

            return null;
         }
         set
         {
            this[TemplateFieldIDs.CustomAudienceSyncStatus.TotalEntries] = value != null ? value.Value.ToString(CultureInfo.InvariantCulture) : String.Empty;
         }
      }

      /// <summary>
      /// Unlike the other counters, this getter uses TryParse, so unreadable text reads as null
      /// instead of throwing.
      /// </summary>
      public int? KomfoStatusCode
      {
         get
         {
            int result;
            if (String.IsNullOrEmpty(this[TemplateFieldIDs.CustomAudienceSyncStatus.KomfoStatusCode])
               || !int.TryParse(this[TemplateFieldIDs.CustomAudienceSyncStatus.KomfoStatusCode], NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
               return null;
            }

            return result;
         }
         set
         {
            this[TemplateFieldIDs.CustomAudienceSyncStatus.KomfoStatusCode] = value != null ? value.Value.ToString(CultureInfo.InvariantCulture) : String.Empty;
         }
      }

      public int NumberOfFailures
      {
         get
         {
            // An empty field counts as zero failures, but non-numeric text still throws from
            // int.Parse.
            if (!String.IsNullOrEmpty(this[TemplateFieldIDs.CustomAudienceSyncStatus.NumberOfFailures]))
               return int.Parse(this[TemplateFieldIDs.CustomAudienceSyncStatus.NumberOfFailures], NumberStyles.Integer, CultureInfo.InvariantCulture);

            return 0;
         }
         set
         {
            // Always writes digits, so even 0 is stored as "0" rather than as an empty field.
            this[TemplateFieldIDs.CustomAudienceSyncStatus.NumberOfFailures] = value.ToString(CultureInfo.InvariantCulture);
         }
      }

      #endregion Properties
   }
}
