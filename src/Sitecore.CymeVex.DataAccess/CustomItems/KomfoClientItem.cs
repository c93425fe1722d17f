/*
 * Typed wrapper over a Sitecore item using the client template, holding the settings for one
 * client as raw field text. Properties whose names mark them as encrypted pass the stored strings
 * through unchanged; this class itself does no encryption. CallsPerMinute and ExpiresIn convert
 * with invariant culture and fall back to zero when a field is empty or unreadable. RequestedDate
 * instead relies entirely on the ISO helper extensions.
 */
using System;
using System.Globalization;

using Sitecore.Data.Items;
using Sitecore.Diagnostics;
using Sitecore.CymeVex.DataAccess.Common;
using Sitecore.CymeVex.Infrastructure.Extensions;

namespace Sitecore.CymeVex.DataAccess.CustomItems
{
   public class KomfoClientItem : CustomItem
   {
      public KomfoClientItem(Item innerItem)
         : base(innerItem)
      {
      }

      /// <summary>
      /// Returns null for a null item and asserts the template ID, throwing ArgumentException for
      /// any other template.
      /// </summary>
      public static implicit operator KomfoClientItem(Item item)

      {
         if (item == null) return null;

         Assert.ArgumentCondition(item.TemplateID == TemplateIDs.KomfoClient, "item", "The item should have the 'Client' template (ID: {B7CC149A-2A60-48E1-9943-6E7D66B39204})");

         return new KomfoClientItem(item);
      }

      public string KomfoClientName
      {
         get { return this[TemplateFieldIDs.KomfoClient.Name]; }
         set { this[TemplateFieldIDs.KomfoClient.Name] = value; }
      }

      public string EncryptedApplicationId
      {
         get { return this[TemplateFieldIDs.KomfoClient.EncryptedApplicationId]; }
         set { this[TemplateFieldIDs.KomfoClient.EncryptedApplicationId] = value; }
      }

      public string EncryptedApplicationSecret
      {
         get { return this[TemplateFieldIDs.KomfoClient.EncryptedApplicationSecret]; }
         set { this[TemplateFieldIDs.KomfoClient.EncryptedApplicationSecret] = value; }
      }

      public int CallsPerMinute
      {
         // Empty or non-numeric text reads as 0 rather than throwing.
         get { int callsPerMinute; return int.TryParse(this[TemplateFieldIDs.KomfoClient.CallsPerMinute], NumberStyles.Integer, CultureInfo.InvariantCulture, out callsPerMinute) ? callsPerMinute : 0; }
         set { this[TemplateFieldIDs.KomfoClient.CallsPerMinute] = value.ToString(CultureInfo.InvariantCulture); }
      }

      public string EncryptedAccessToken
      {
         get { return this[TemplateFieldIDs.KomfoClient.EncryptedAccessToken]; }
         set { this[TemplateFieldIDs.KomfoClient.EncryptedAccessToken] = value; }
      }

      public DateTime RequestedDate
      {
         get { return this[TemplateFieldIDs.KomfoClient.RequestedDate].IsoToUtc(); }
         set { this[TemplateFieldIDs.KomfoClient.RequestedDate] = value.ToUtcIso(); }
      }

      public TimeSpan ExpiresIn
      {
         get
         {
            var rawExpiresIn = this[TemplateFieldIDs.KomfoClient.ExpiresIn];
            // Empty and unparseable durations both read as TimeSpan.Zero.
            if (String.IsNullOrEmpty(rawExpiresIn)) return TimeSpan.Zero;

            TimeSpan expiresIn;
            if (!TimeSpan.TryParse(rawExpiresIn, CultureInfo.InvariantCulture, out expiresIn))
               return TimeSpan.Zero;

            return expiresIn;
         }
         // The "c" constant format round-trips with the invariant TryParse above: 90 minutes is
         // written as "01:30:00" and two days as "2.00:00:00".
         set { this[TemplateFieldIDs.KomfoClient.ExpiresIn] = value.ToString("c", CultureInfo.InvariantCulture); }
      }
   }
}
