using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using MelteRo.Binding;

namespace MelteRo.Metadata
{
    /// <summary>
    /// Converts configuration item values between their string form (as stored and sent) and typed values.
    /// A list is stored as "a|b|c", a dictionary as "key:value|key:value"; a bool as True/False, an int in
    /// decimal, a date in ISO 8601 and a certificate as the Base64 of its bytes.
    /// </summary>
    public static class TypeConverter
    {
        public static object StringValueToTypedValue(string value, ValueTypeType valueType)
        {
            if (value == null)
            {
                return null;
            }

            switch (valueType)
            {
                case ValueTypeType.Bool:
                    return bool.Parse(value.Trim());
                case ValueTypeType.Int:
                case ValueTypeType.Port:
                    return int.Parse(value.Trim(), CultureInfo.InvariantCulture);
                case ValueTypeType.Date:
                    return DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                case ValueTypeType.X509Certificate:
                case ValueTypeType.X509CertificateCer:
                    return new X509Certificate2(Convert.FromBase64String(value));
                default:
                    return value;
            }
        }

        public static string TypedValueToStringValue(object value, ValueTypeType valueType)
        {
            if (value == null)
            {
                return null;
            }

            if (value is X509Certificate2 certificate)
            {
                return Convert.ToBase64String(certificate.RawData);
            }

            if (value is DateTime date)
            {
                return date.ToString("o", CultureInfo.InvariantCulture);
            }

            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads a PFX certificate (Base64) with its password.
        /// </summary>
        public static X509Certificate2 StringValueToCertPfx(string value, string password)
        {
            return new X509Certificate2(Convert.FromBase64String(value), password, X509KeyStorageFlags.Exportable);
        }

        /// <summary>
        /// Writes a certificate as PFX (Base64) protected by the password; a string is taken as already written.
        /// </summary>
        public static string CertPfxToStringValue(object value, string password)
        {
            var certificate = value as X509Certificate2;
            if (certificate == null)
            {
                return (string)value;
            }

            return Convert.ToBase64String(certificate.Export(X509ContentType.Pfx, password));
        }

        public static List<object> StringListToTypedList(string value, ValueTypeType valueType)
        {
            if (string.IsNullOrEmpty(value))
            {
                return new List<object>();
            }

            return value.Split(Constants.StringListItemSeparator).Select(item => StringValueToTypedValue(item, valueType)).ToList();
        }

        public static string TypedListToStringList(List<object> value, ValueTypeType valueType)
        {
            if (value == null)
            {
                return null;
            }

            return string.Join(Constants.StringListItemSeparator.ToString(), value.Select(item => TypedValueToStringValue(item, valueType)));
        }

        public static Dictionary<string, object> StringDictionaryToTypedDictionary(string value, ValueTypeType valueType)
        {
            var dictionary = new Dictionary<string, object>();
            if (string.IsNullOrEmpty(value))
            {
                return dictionary;
            }

            foreach (string entry in value.Split(Constants.StringListItemSeparator))
            {
                int separator = entry.IndexOf(Constants.StringDictionaryKeyValueSeparator);
                string key = separator < 0 ? entry : entry.Substring(0, separator);
                string item = separator < 0 ? string.Empty : entry.Substring(separator + 1);
                dictionary[key] = StringValueToTypedValue(item, valueType);
            }

            return dictionary;
        }

        public static string TypedDictionaryToStringDictionary(IDictionary value, ValueTypeType valueType)
        {
            if (value == null)
            {
                return null;
            }

            return string.Join(
                Constants.StringListItemSeparator.ToString(),
                value.Cast<DictionaryEntry>().Select(entry => Convert.ToString(entry.Key, CultureInfo.InvariantCulture) + Constants.StringDictionaryKeyValueSeparator + TypedValueToStringValue(entry.Value, valueType)));
        }

        /// <summary>
        /// Turns a list "a|b|c" into a dictionary keyed by position, "0:a|1:b|2:c".
        /// </summary>
        public static string StringListToStringDictionary(string value, ValueTypeType valueType)
        {
            var dictionary = new Dictionary<string, object>();
            var list = StringListToTypedList(value, valueType);
            for (int i = 0; i < list.Count; i++)
            {
                dictionary.Add(i.ToString(CultureInfo.InvariantCulture), list[i]);
            }

            return TypedDictionaryToStringDictionary(dictionary, valueType);
        }

        /// <summary>
        /// Writes a list as an XML element named rootElement with one childElement per item.
        /// </summary>
        public static string TypedListToXml(List<object> value, ValueTypeType valueType, string rootElement, string childElement)
        {
            var root = new XElement(rootElement, value.Select(item => new XElement(childElement, TypedValueToStringValue(item, valueType))));
            return root.ToString(SaveOptions.DisableFormatting);
        }
    }
}
