/*
 * General helpers on objects and arrays. They serialize any value to JSON, swap a null for the
 * text "null", copy an array without one element, and test whether a value matches any of a list
 * by comparing string forms.
 */
using System;
using Newtonsoft.Json;

namespace System
{
    // ReSharper disable once InconsistentNaming
    public static class ObjectExtensions
    {
        #region JSON Operations
        public static string ConvertToJson(this object obj) => JsonConvert.SerializeObject(obj);
        public static string ToJson(this object obj) => ConvertToJson(obj);
        #endregion

        /// <summary>
        /// A null value comes back as the string "null", and any other value comes back as it is.
        /// </summary>
        public static object DefaultSql(this object obj) => obj ?? "null";

        #region ConvertObjectToJson
        /// <summary>
        /// A null object gives a null string rather than the JSON text "null".
        /// </summary>
        public static string ConvertObjectToJson<T>(this T obj) => obj != null ? JsonConvert.SerializeObject(obj) : null;
        #endregion

        #region RemoveAt
        /// <summary>
        /// Builds a new array one shorter and copies the elements before and after index around the
        /// gap. Example: length 5, index 2 copies elements 0–1, then 3–4 into slots 2–3. The source
        /// must be non-empty and the index in range.
        /// </summary>
        public static T[] RemoveAt<T>(this T[] source, int index)
        {
            var dest = new T[source.Length - 1];

            if (index > 0) Array.Copy(source, 0, dest, 0, index);

            if (index < source.Length - 1)
                Array.Copy(source, index + 1, dest, index, source.Length - index - 1);

            return dest;
        }
        #endregion

        // ReSharper disable once InconsistentNaming
        public static bool In(this object obj, params object[] objs)
        {
            foreach (var item in objs)
            {
                if (item.ToString() == obj.ToString()) return true;
            }
            return false;
        }
    }
}
