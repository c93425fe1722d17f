/*
 * Extension methods that route DateTime conversions through Sitecore's DateUtil: to UTC, to the
 * server time zone, to and from ISO strings, and to binary longs and formatted text. Nullable
 * overloads return null, an empty string or a caller-supplied default for a null value. The two
 * parsing methods treat a DateTime.MinValue result from DateUtil as a failed parse.
 */
using System;
using System.Globalization;

namespace Sitecore.CymeVex.Infrastructure.Extensions
{
    public static class DateTimeExtensions
    {
        public static DateTime ToUtc(this DateTime dateTime)
        {
            return DateUtil.ToUniversalTime(dateTime);
        }

        public static DateTime? ToNullableUtc(this DateTime? dateTime)
        {
            return dateTime == null ? null : (DateTime?)DateUtil.ToUniversalTime(dateTime.Value);
        }

        /// <summary>
        /// ToBinary packs the ticks together with the Kind. DateTime.FromBinary in ToUtc(long)
        /// reads both back before converting.
        /// </summary>
        public static long ToUtcBinary(this DateTime dateTime)
        {
            return DateUtil.ToUniversalTime(dateTime).ToBinary();
        }

        /// <summary>
        /// The only difference from ToIso is the true passed as DateUtil's third argument.
        /// </summary>
        public static string ToUtcIso(this DateTime dateTime, bool includeTicks = false)
        {
            return DateUtil.ToIsoDate(dateTime, includeTicks, true);
        }

        public static string ToUtcIso(this DateTime? dateTime, bool includeTicks = false)
        {
            return dateTime == null ? string.Empty : DateUtil.ToIsoDate(dateTime.Value, includeTicks, true);
        }

        /// <summary>
        /// The R (RFC1123) pattern labels the text GMT without converting it, which is why the
        /// value is turned into UTC first.
        /// </summary>
        public static string ToUtcString(this DateTime dateTime, string format = "R")
        {
            return ToUtc(dateTime).ToString(format);
        }

        public static string ToUtcString(this DateTime? dateTime, string defaultValue = "", string format = "R")
        {
            return dateTime == null ? defaultValue : ToUtc(dateTime.Value).ToString(format);
        }

        public static string ToIso(this DateTime dateTime, bool includeTicks = false)
        {
            return DateUtil.ToIsoDate(dateTime, includeTicks, false);
        }

        public static string ToIso(this DateTime? dateTime, bool includeTicks = false)
        {
            return dateTime == null ? string.Empty : DateUtil.ToIsoDate(dateTime.Value, includeTicks, false);
        }

        public static DateTime? ToNullableServerTimeZone(this DateTime? dateTime)
        {
            return dateTime == null ? null : (DateTime?)DateUtil.ToServerTime(dateTime.Value);
        }

        public static DateTime ToServerTimeZone(this DateTime dateTime)
        {
            return DateUtil.ToServerTime(dateTime);
        }

        public static string ToServerTimeZoneString(this DateTime dateTime)
        {
            // Uses the current culture, so the same instant prints differently under different
            // thread cultures.
            return ToServerTimeZone(dateTime).ToString(CultureInfo.CurrentCulture);
        }

        public static string ToServerTimeZoneString(this DateTime? dateTime)
        {
            return ToServerTimeZoneString(dateTime, string.Empty);
        }

        public static string ToServerTimeZoneString(this DateTime? dateTime, string defaultValue)
        {
            return dateTime == null ? defaultValue : ToServerTimeZone(dateTime.Value).ToString(CultureInfo.CurrentCulture);
        }

        public static DateTime ToUtc(this long dateTimeBinary)
        {
            return ToUtc(DateTime.FromBinary(dateTimeBinary));
        }

        public static DateTime IsoToUtc(this string isoDateTime)
        {
            return DateUtil.ToUniversalTime(DateUtil.IsoDateToDateTime(isoDateTime));
        }

        public static DateTime? IsoToNullableUtc(this string isoDateTime, DateTime? defaultDateTime = null)
        {
            // Null or empty input returns defaultDateTime without calling DateUtil.
            if (string.IsNullOrEmpty(isoDateTime))
            {
                return defaultDateTime;
            }

            // DateTime.MinValue is passed as the fallback and compared afterwards. Any input that
            // yields that value, whether bad or genuine, therefore maps to defaultDateTime.
            var dateTime = DateUtil.IsoDateToDateTime(isoDateTime, DateTime.MinValue);

            return dateTime == DateTime.MinValue ? defaultDateTime : DateUtil.ToUniversalTime(dateTime);
        }

        public static DateTime? ParseToNullableUtc(this string dateTime, DateTime? defaultDateTime = null)
        {
            if (string.IsNullOrEmpty(dateTime))
            {
                return defaultDateTime;
            }

            // Same MinValue fallback rule, applied to the result of DateUtil.ParseDateTime.
            var dt = DateUtil.ParseDateTime(dateTime, DateTime.MinValue);

            return dt == DateTime.MinValue ? defaultDateTime : ToUtc(dt);
        }
    }
}
