using System;
using System.Globalization;

namespace GalveRixLib
{
    public static class Extensions
    {
        /// <summary>
        /// Seconds since 1970-01-01 UTC.
        /// </summary>
        public static long ToUnixTimestamp(this DateTime d)
        {
            return new DateTimeOffset(d.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(d, DateTimeKind.Local) : d).ToUnixTimeSeconds();
        }

        /// <summary>
        /// Accepts a decimal comma as well as a decimal point.
        /// </summary>
        public static decimal ToDecimal(this string s)
        {
            return decimal.Parse((s ?? "").Trim().Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture);
        }
    }
}
