/*
 * String helpers for the mobile app. They cover truncating display text, building comma-joined
 * addresses, and splitting text into alphanumeric words. They also escape single quotes and do
 * case-insensitive comparisons and invariant-culture formatting. Some helpers read shared
 * AppSettings state: the local user's name and PersonID, the pictures folder, the configured web
 * app URLs and the image processor. Those helpers need that state set before they are called.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Extensions;
using Eldavel.Mobile.Shared.Models;
using Eldavel.Mobile.Shared.Models.Manager;
using Newtonsoft.Json;

namespace System
{
    // ReSharper disable once InconsistentNaming
    public static class StringExtensions
    {
        /// <summary>
        /// A null string, or one no longer than strLength, comes back unchanged; otherwise only the
        /// first strLength characters are kept. Example: "abcdef" with 4 gives "abcd".
        /// </summary>
        public static string GetSubString(this string content, int strLength = 20) => !(content?.Length > strLength) ? content?.Substring(0, content.Length) : content.Substring(0, strLength);
        public static string ToJson(this string str) => JsonConvert.SerializeObject(str);

        /// <summary>
        /// Null, empty or whitespace input gives default(T) without calling the deserializer.
        /// </summary>
        public static T ConvertJsonToObject<T>(this string json) => !string.IsNullOrWhiteSpace(json) ? JsonConvert.DeserializeObject<T>(json) : default;

        public static string RemoveSpaces(this string str) => str.Replace(" ", string.Empty).Trim();

        /// <summary>
        /// Example: "A" joined with "B" gives "A, B", an empty original gives "B", and an empty
        /// join returns the original untouched, even if it is null.
        /// </summary>
        public static string JoinWithSeperator(this string original, string seperator, string join)
        {
            // Adds the separator only between two non-empty parts, so no leading or trailing ", "
            // appears.
            if (!join.IsNullOrEmpty()) original = original.IsNullOrEmpty() ? join : original + seperator + join;
            return original;
        }

        public static bool IsNullOrEmpty(this string[] array)
        {
            if (array == null || array.Length == 0)
                return true;
            return false;
        }

        public static bool IsNullOrEmpty(this string str)
        {
            if (str == null || str.Length == 0)
                return true;
            return false;
        }
        /// <summary>
        /// Skips any part that is null, empty or the literal text "null". Example: ("A", null, "C",
        /// "null") gives "A, C".
        /// </summary>
        public static string CreateAddressString(string line1, string line2 = null, string city = null, string postcode = null)
        {
            var str = string.Empty;

            if (!line1.IsNullOrEmpty() && line1 != "null") str = line1;
            if (!line2.IsNullOrEmpty() && line2 != "null") str = str.JoinWithSeperator(", ", line2);
            if (!city.IsNullOrEmpty() && city != "null") str = str.JoinWithSeperator(", ", city);
            if (!postcode.IsNullOrEmpty() && postcode != "null") str = str.JoinWithSeperator(", ", postcode);

            return str;
        }

        /// <summary>
        /// A short or null string is wrapped in brackets whole, so null gives "()". A longer one is
        /// cut and marked. Example: "abcdef" with 4 gives "(abcd...)".
        /// </summary>
        public static string GetSubStringAlongBracket(this string content, int strLength = 20) =>
            !(content?.Length > strLength)
                ? "(" + content?.Substring(0, content.Length) + ")"
                : "(" + content.Substring(0, strLength) + "...)";

        public static string GetSubStringAlongDot(this string content, int strLength = 20) =>
            !(content?.Length > strLength)
                ? content?.Substring(0, content.Length)
                : content.Substring(0, strLength) + "...";

        /// <summary>
        /// Removes every occurrence of the lowercase text "null", wherever it appears in the
        /// string.
        /// </summary>
        public static string SetNullAsStringEmpty(this string content) => content.Replace("null", string.Empty);

        /// <summary>
        /// Any RAG value other than the four listed gives null.
        /// </summary>
        public static string GetRAGText(RAG rag)
        {
            switch (rag)
            {
                case RAG.Red:
                    return "Red";
                case RAG.Green:
                    return "Green";
                case RAG.Amber:
                    return "Amber";
                case RAG.Blue:
                    return "Blue";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns null when no file exists at path. The thumbnail path drops the last four
        /// characters, such as ".jpg", and appends the thumbnail suffix.
        /// </summary>
        public static string ConvertPictureToBase64(this string path)
        {
            if (!File.Exists(path)) return null;

            var thumbnailPath = path.Substring(0, path.Length - 4) + Eldavel.Mobile.Constants.IMG_THUMBFORMAT;

            AppSettings.ImageProcessor.LoadAndResizeBitmap(path);

            byte[] pictureTextInBytes;
            // This is checked after the resize call. The thumbnail's bytes are used if that file
            // exists, and the full picture's bytes are used otherwise.
            if (File.Exists(thumbnailPath))
            {
                // delete the thumbnail and convert the picture to base64 since we don't require the thumbnails for syncing
                pictureTextInBytes = File.ReadAllBytes(thumbnailPath);
                File.Delete(thumbnailPath);
            }
            else
                pictureTextInBytes = File.ReadAllBytes(path);

            return Convert.ToBase64String(pictureTextInBytes);
        }

        public static string GetImagePath(this string fileName) => fileName == null ? null : Path.Combine(AppSettings.PicturesPath, fileName);

        /// <summary>
        /// Splits the string by using space or a given character
        /// then It returns useful string elements that contains alphanumeric characters
        /// </summary>
        public static List<string> SplitString(this string str, char splitChar = ',')
        {
            // Splits on spaces and splitChar. Characters that are not letters, digits or
            // whitespace are dropped at the start of a word and trimmed from its end, but kept
            // inside it. Example: " #foo!, bar." gives "foo" and "bar".
            var words = new List<string>();
            var subString = string.Empty;
            str += " "; // To occur last item
            var regex = new Regex("^[a-zA-Z0-9\\s]*$");
            foreach (var c in str)
            {
                if (c == ' ' || c == splitChar)
                {
                    // Walks back from the end, cutting characters until the last one matches the
                    // regex; a word made only of symbols becomes empty.
                    for (var i = subString.Length; i > 0; i--)
                    {
                        if (regex.IsMatch(subString[i - 1].ToString())) break;
                        subString = subString.Substring(0, i - 1);
                    }

                    words.Add(subString);
                    subString = string.Empty;
                }
                else if (subString == string.Empty)
                {
                    // While no word has started, a leading symbol is skipped.
                    if(regex.IsMatch(c.ToString()))
                        subString += c.ToString();

                }
                else
                    subString += c.ToString();
            }

            // Consecutive separators add empty entries, which are filtered out here.
            return words.Where(x => !string.IsNullOrEmpty(x)).ToList();
        }

        public static string OverrideSingleQuote(this string str)
        {
            // Null becomes empty, and each single quote is doubled, as SQL string literals
            // require. Example: "it's" gives "it''s".
            str = str ?? string.Empty;
            return str.Replace("'", "''");
        }

        public static string ToUpperFirstLetter(this string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return source;
            }
            // convert to char array of the string
            char[] letters = source.ToCharArray();
            // upper case the first char
            letters[0] = char.ToUpper(letters[0]);
            // return the array made of the new char array
            return new string(letters);
        }

        /// <summary>
        /// Each WebApps placeholder text is replaced with its configured URL. With isUrlEncode,
        /// only the inserted URL is URL-encoded.
        /// </summary>
        public static string ReplaceUrl(this string url, bool isUrlEncode = false)
        {
            // replace api url
            url = url.Replace(WebApps.Api.GetDescription(), isUrlEncode ? HttpUtility.UrlEncode(AppSettings.AppSpecificConfig.ApiUrl) : AppSettings.AppSpecificConfig.ApiUrl);
            url = url.Replace(WebApps.Elearning.GetDescription(), isUrlEncode ? HttpUtility.UrlEncode(AppSettings.AppSpecificConfig.ElearningUrl) : AppSettings.AppSpecificConfig.ElearningUrl);
            url = url.Replace(WebApps.Manager.GetDescription(), isUrlEncode ? HttpUtility.UrlEncode(AppSettings.AppSpecificConfig.ManagerUrl) : AppSettings.AppSpecificConfig.ManagerUrl);
            url = url.Replace(WebApps.FileViewer.GetDescription(), isUrlEncode ? HttpUtility.UrlEncode(AppSettings.AppSpecificConfig.FileViewerUrl) : AppSettings.AppSpecificConfig.FileViewerUrl);
            url = url.Replace(WebApps.Lims.GetDescription(), isUrlEncode ? HttpUtility.UrlEncode(AppSettings.AppSpecificConfig.LIMSUrl) : AppSettings.AppSpecificConfig.LIMSUrl);

            return url;
        }

        /// <summary>
        /// The recipient tag is always replaced with the local user's full name. The notification
        /// id tag is left in place when no notification is given.
        /// </summary>
        public static string ReplaceLocalTagValue(this string source, Notification notification = null)
        {
            source = source.Replace(LocalTags.Recipientname.GetDescription(), AppSettings.LocalUser.FullName);

            if (notification != null)
                source = source.Replace(LocalTags.NotificationId.GetDescription(), notification.NotificationId.ToString());

            return source;
        }

        public static bool StringContains(this string source, string target) => source.Contains(target, StringComparison.OrdinalIgnoreCase);

        public static bool StringEquals(this string source, string target) => source.Equals(target, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Both sides are lowercased with invariant rules before comparing, so neither may be null.
        /// </summary>
        public static bool EqualTo(this string source, string target) => source.ToLowerInvariant() == target.ToLowerInvariant();

        public static string StringReplace(this string source, string oldValue, string newValue) => source.Replace(oldValue, newValue, StringComparison.OrdinalIgnoreCase);

        public static string ConvertToString<T>(this T value) => Convert.ToString(value, CultureInfo.InvariantCulture);

        public static string ToDateTimeString(this DateTime value, string formatString) => value.ToString(formatString, CultureInfo.InvariantCulture);

        public static string DecimalToString(string formatString, decimal value) => value.ToString(formatString, CultureInfo.InvariantCulture);

        public static string Format<TType>(this string formatString, TType value) => String.Format(CultureInfo.InvariantCulture, formatString, value);

        public static string Format<TType1, TType2>(this string formatString, TType1 value1, TType2 value2) => String.Format(CultureInfo.InvariantCulture, formatString, value1, value2);

        /// <summary>
        /// Unlike the other two overloads, this one is not an extension method; FormatSubstring
        /// calls it directly.
        /// </summary>
        public static string Format<TType1, TType2, TType3>(string formatString, TType1 value1, TType2 value2, TType3 value3) => String.Format(CultureInfo.InvariantCulture, formatString, value1, value2, value3);

        /// <summary>
        /// Splits the invariant string form of source at its midpoint and inserts the local user's
        /// PersonID between the halves. Integer division puts any odd extra character in the second
        /// half. Example: "abcde" gives "ab" + PersonID + "cde". The value argument is not used.
        /// </summary>
        public static string FormatSubstring<TType1, TType2>(this TType1 source, TType2 value)
        {
            var formatString = ConvertToString(source);
            var halfIndex = formatString.Length / 2;
            var substring = new[]
            {
                formatString.Substring(0, halfIndex),
                formatString.Substring(halfIndex)
            };

            return Format("{0}{1}{2}", substring[0], AppSettings.LocalUser.PersonID, substring[1]);
        }
    }
}
