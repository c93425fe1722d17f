// Stand-in for Sitecore CMS (Sitecore.Kernel): the request/thread context and date helpers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Xml;
using Sitecore.Data;
using Sitecore.Data.Items;
using Sitecore.Globalization;
using Sitecore.Security.Accounts;
using Sitecore.Sites;
using Sitecore.Web.UI.Sheer;

namespace Sitecore
{
    public static class Context
    {
        [ThreadStatic]
        private static Hashtable threadItems;

        [ThreadStatic]
        private static User threadUser;

        public static IDictionary Items
        {
            get { return HttpContext.Current?.Items ?? (threadItems ?? (threadItems = new Hashtable())); }
        }

        public static User User
        {
            get
            {
                var http = HttpContext.Current;
                return (http != null ? http.User as User : threadUser) ?? User.FromName(@"extranet\Anonymous", false);
            }

            set
            {
                if (HttpContext.Current != null)
                {
                    HttpContext.Current.User = value;
                }
                else
                {
                    threadUser = value;
                }
            }
        }

        public static SiteContext Site
        {
            get
            {
                var stack = SiteStack;
                return stack.Count > 0 ? stack.Peek() : SiteContext.Resolve();
            }
        }

        public static Language Language
        {
            get { return Items["sc_Language"] as Language ?? Language.Parse("en"); }
        }

        public static Item Item
        {
            get { return Items["sc_Item"] as Item; }
            set { Items["sc_Item"] = value; }
        }

        public static Database Database
        {
            get
            {
                var name = Site?.Properties["database"];
                return string.IsNullOrEmpty(name) ? null : Database.GetDatabase(name);
            }
        }

        public static Sitecore.Devices.DeviceItem Device
        {
            get
            {
                var name = Site?.Properties["device"];
                return string.IsNullOrEmpty(name) ? null : new Sitecore.Devices.DeviceItem(name);
            }
        }

        public static ClientPage ClientPage
        {
            get { return (ClientPage)(Items["sc_ClientPage"] ?? (Items["sc_ClientPage"] = new ClientPage())); }
        }

        internal static Stack<SiteContext> SiteStack
        {
            get { return (Stack<SiteContext>)(Items["sc_SiteStack"] ?? (Items["sc_SiteStack"] = new Stack<SiteContext>())); }
        }
    }

    public static class DateUtil
    {
        private const string IsoFormat = "yyyyMMdd'T'HHmmss";

        public static DateTime ToUniversalTime(DateTime date)
        {
            return date.ToUniversalTime();
        }

        public static DateTime ToServerTime(DateTime date)
        {
            return date.Kind == DateTimeKind.Utc ? date.ToLocalTime() : date;
        }

        public static string ToIsoDate(DateTime date, bool includeTicks, bool convertToUtc)
        {
            var d = convertToUtc ? ToUniversalTime(date) : date;
            return d.ToString(IsoFormat, CultureInfo.InvariantCulture) + (includeTicks ? ":" + d.Ticks.ToString(CultureInfo.InvariantCulture) : "") + (convertToUtc ? "Z" : "");
        }

        public static DateTime IsoDateToDateTime(string isoDate)
        {
            return IsoDateToDateTime(isoDate, DateTime.MinValue);
        }

        public static DateTime IsoDateToDateTime(string isoDate, DateTime defaultValue)
        {
            var s = (isoDate ?? "").Trim();
            var kind = s.EndsWith("Z", StringComparison.Ordinal) ? DateTimeKind.Utc : DateTimeKind.Unspecified;
            s = s.TrimEnd('Z');
            var colon = s.IndexOf(':');
            if (colon >= 0 && long.TryParse(s.Substring(colon + 1), NumberStyles.None, CultureInfo.InvariantCulture, out var ticks))
            {
                return new DateTime(ticks, kind);
            }

            return DateTime.TryParseExact(s, new[] { IsoFormat, "yyyyMMdd'T'HHmm", "yyyyMMdd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)
                ? DateTime.SpecifyKind(d, kind) : defaultValue;
        }

        public static DateTime ParseDateTime(string value, DateTime defaultValue)
        {
            var iso = IsoDateToDateTime(value, DateTime.MinValue);
            if (iso != DateTime.MinValue)
            {
                return iso;
            }

            return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : defaultValue;
        }
    }
}

namespace Sitecore.Devices
{
    public class DeviceItem
    {
        internal DeviceItem(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
