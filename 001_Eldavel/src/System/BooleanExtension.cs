/*
 * Converts a boolean to JSON text and reads any object as a boolean using invariant-culture rules.
 */
using System;
using Newtonsoft.Json;

namespace System
{
    // ReSharper disable once InconsistentNaming
    public static class BooleanExtension
    {
        public static string ToJson(this bool bl) => JsonConvert.SerializeObject(bl);

        public static bool ToBoolean(object value) => Convert.ToBoolean(value, System.Globalization.CultureInfo.InvariantCulture);
    }
}
