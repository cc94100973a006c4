/*
 * Turns raw database values into trimmed strings, numbers, dates and times. Null or DBNull becomes
 * null text, which every parser here then treats as a failed parse.
 */
using System;
using System.Globalization;

namespace Simpler.Tenpin.Integration.ComScore
{
    /// <summary>
    /// Conversions of reader and DataRow values, visible only inside this assembly.
    /// </summary>
    internal static class _Extensions
    {
        public static string ValueOrNull(this object value)
        {
            return value == null || value is DBNull ? null : value.ToString().Trim();
        }

        public static int Int(this object value)
        {
            return value.IntN() ?? 0;
        }

        public static int? IntN(this object value)
        {
            double number;
            // Parses as a double in invariant culture and truncates, so "12.7" gives 12 and text
            // that is not a number gives null.
            return double.TryParse(value.ValueOrNull(), NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? (int)number : (int?)null;
        }

        public static DateTime? DateN(this object value)
        {
            DateTime date;
            // A value that is already a DateTime is returned unchanged, and other values are
            // parsed with the current culture.
            if (value is DateTime) return (DateTime)value;
            return DateTime.TryParse(value.ValueOrNull(), out date) ? date : (DateTime?)null;
        }

        public static TimeSpan? TimeSpanN(this object value)
        {
            TimeSpan time;
            return TimeSpan.TryParse(value.ValueOrNull(), out time) ? time : (TimeSpan?)null;
        }
    }
}
