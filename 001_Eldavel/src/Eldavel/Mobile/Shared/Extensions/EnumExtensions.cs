/*
 * Static helpers that map enum values to and from text: a value's DescriptionAttribute text or
 * member name, a description or name back to a value, and case-insensitive parsing of strings and
 * ints. Each lookup goes through reflection or Enum.Parse/TryParse on every call.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Eldavel.Mobile.Shared.Extensions
{
    public static class EnumExtensions
    {
        const string ERR_MESSAGE = "EnumerationValue must be of Enum type";
        const string PARAM_Name = "enumerationValue";

        public static string ToString<TType>(TType value)
            => Convert.ToString(value, CultureInfo.InvariantCulture);

        /// <summary>
        /// T is only constrained to struct, so the enum check happens at runtime and an int throws
        /// ArgumentException. A value with no single named member, such as a flags combination or
        /// an undefined number, finds no member and falls back to ToString.
        /// </summary>
        public static string GetDescription<T>(this T enumerationValue)
            where T : struct
        {
            var type = enumerationValue.GetType();
            if (!type.IsEnum)
            {
                throw new ArgumentException(ERR_MESSAGE, PARAM_Name);
            }

            var memberInfo = type.GetMember(enumerationValue.ToString());
            if (memberInfo != null && memberInfo.Length > 0)
            {
                var attributes = memberInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (attributes != null && attributes.Length > 0)
                {
                    // Pull out the description value
                    return ((DescriptionAttribute)attributes[0]).Description;
                }
            }
            return enumerationValue.ToString();
        }

        /// <summary>
        /// The match is exact and case-sensitive. It uses each field's DescriptionAttribute, or the
        /// field name when the field has none, so a member that has a description cannot be found
        /// by its name. With no match the result is default(T), the zero value.
        /// </summary>
        public static T GetValueFromDescription<T>(string description) where T : Enum
        {
            var type = typeof(T);

            // Loop through all the Items in the Enum to see if the Description Value Found was at the Enum level
            foreach (FieldInfo field in type.GetFields())
            {
                if (Attribute.GetCustomAttribute(field,
                                typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
                {
                    if (attribute.Description == description)
                        return (T)field.GetValue(null);
                }
                else
                {
                    if (field.Name == description)
                        return (T)field.GetValue(null);
                }
            }

            return default;
        }

        public static TEnum ParseStringToEnum<TEnum>(string value)
            where TEnum : struct, Enum
        {
            // Numeric strings also parse here, even to undefined values, and any failure gives
            // default.
            if (Enum.TryParse<TEnum>(value, true, out TEnum t)) return t;
            return default;
        }

        /// <summary>
        /// The invariant-culture string makes Enum.Parse read the int as a number, so an undefined
        /// number still converts. A non-enum T throws.
        /// </summary>
        public static T ParseIntToEnum<T>(int value)
        {
            string stringValue = ToString(value);

            return (T)Enum.Parse(typeof(T), stringValue, true);
        }
    }
}
