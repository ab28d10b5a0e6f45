using System.Globalization;

namespace DALTETEC.Core
{
    /// <summary>
    /// Number formatting for the UI: thousands grouped ("1,250,000"), or shortened with K and M.
    /// </summary>
    public static class StringUtils
    {
        public static string FormatGroupSeparator(long value)
        {
            return value.ToString("#,0", CultureInfo.InvariantCulture);
        }

        public static string FormatGroupSeparator(ulong value)
        {
            return value.ToString("#,0", CultureInfo.InvariantCulture);
        }

        public static string FormatGroupSeparator(double value)
        {
            return value.ToString("#,0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Values from a thousand up shortened with K, from a million with M, with the given number
        /// format for the mantissa: 1500 with "F2" gives "1.50K".
        /// </summary>
        public static string FormatGroupSeparatorMK(double value, string format)
        {
            double abs = value < 0 ? -value : value;
            if (abs >= 1000000d)
            {
                return (value / 1000000d).ToString(format, CultureInfo.InvariantCulture) + "M";
            }
            if (abs >= 1000d)
            {
                return (value / 1000d).ToString(format, CultureInfo.InvariantCulture) + "K";
            }
            return FormatGroupSeparator(value);
        }
    }
}
