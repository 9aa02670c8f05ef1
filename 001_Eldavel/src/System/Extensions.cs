/*
 * String-to-number and string-to-date conversions that use invariant-culture parsing, so results
 * don't depend on the device locale.
 */
using System;
using System.Globalization;

namespace System
{
    public static class Extensions
    {
        /// <summary>
        /// The Convert variants return 0, or DateTime.MinValue, for a null string, while the Parse
        /// variants throw.
        /// </summary>
        public static double ConvertDouble(this string value) => Convert.ToDouble(value, CultureInfo.InvariantCulture);
        public static double ParseDouble(this string value) => double.Parse(value, CultureInfo.InvariantCulture);
        public static DateTime ConvertDateTime(this string value) => Convert.ToDateTime(value, CultureInfo.InvariantCulture);
        public static DateTime ParseDateTime(this string value) => DateTime.Parse(value, CultureInfo.InvariantCulture);
        public static Decimal ConvertDecimal(this string value) => Convert.ToDecimal(value, CultureInfo.InvariantCulture);
    }
}
