/*
 * Serializes an int to JSON text and converts a value of any type to Int32 using invariant
 * culture.
 */
using System;
using Newtonsoft.Json;

namespace System
{
    public static class IntExtensions
    {
        public static string ToJson(this int intt) => JsonConvert.SerializeObject(intt);
        public static Int32 ToInt32<T>(this T value) => Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);
    }
}
