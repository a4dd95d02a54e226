using System;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;

namespace IXVEVO.Ralvidor.Connector.Ext.AssessAndRemediate
{
    /// <summary>
    /// Turns values of unknown type into text or dates so values from different sources can be
    /// compared.
    /// </summary>
    internal static class UnknownTypeHandler
    {
        /// <summary>
        /// Get a string representation of an unknown type. 
        /// </summary>
        /// <param name="obj">The object to stringifiy.</param>
        /// <returns>The string representation of the object. </returns>
        public static string GetString(this object obj)
        {
            if (obj == null) { return null; }

            var type = obj.GetType();

            // These are exact type checks, so subclasses of IPAddress or X509Certificate2 fall
            // through to JSON serialization. Certificates compare by thumbprint, not by ToString.
            if (type.IsPrimitive
                || type == typeof(string)
                || type == typeof(System.Net.IPAddress)
                || type == typeof(X509Certificate2))
            {
                if (type == typeof(X509Certificate2))
                {
                    var cert = obj as X509Certificate2;
                    if (cert != null) { return cert.Thumbprint; }
                }
                return obj.ToString();
            }

            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// Checks whether an object is null or an empty string if it's a primitive type. 
        /// </summary>
        /// <param name="obj">The object to check.</param>
        /// <returns>True if the object is null or an empty string if primitive type.</returns>
        public static bool IsNullOrEmpty(object obj)
        {
            if (obj == null) { return true; }

            // Whitespace-only text counts as empty. Other objects become JSON, so an object with
            // no properties gives "{}" and an empty list gives "[]", and neither counts as empty.
            if (string.IsNullOrWhiteSpace(GetString(obj))) { return true; }

            return false;
        }

        /// <summary>
        /// Compares two objects to determine equality, allowing for known types of type conversion.
        /// </summary>
        /// <param name="obj1"></param>
        /// <param name="obj2"></param>
        /// <returns></returns>
        public static bool AreEqual(object obj1, object obj2)
        {
            // When exactly one side is null, the date check is skipped and the string compare
            // returns false.
            if (obj1 == null && obj2 == null) { return true; }

            bool datesMatch;
            // Dates are checked before text. Two strings in different formats that parse to the
            // same moment are equal, and a DateTime equals a string that parses to it.
            if (CheckForDateTimes(obj1, obj2, out datesMatch))
            {
                return datesMatch;
            }

            var str1 = GetString(obj1);
            var str2 = GetString(obj2);

            // This compare is case-sensitive, unlike the string overload below.
            return string.Equals(str1, str2, StringComparison.Ordinal);
        }

        /// <summary>
        /// Case-insensitive string compare.
        /// </summary>
        /// <param name="str1"></param>
        /// <param name="str2"></param>
        /// <returns></returns>
        public static bool AreEqual(string str1, string str2)
        {
            // This overload is chosen only when both arguments are statically strings, so the same
            // values typed as object compare case-sensitively.
            return string.Equals(str1, str2, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Determine if objects are DateTime objects and whether they match.
        /// </summary>
        /// <param name="obj1"></param>
        /// <param name="obj2"></param>
        /// <param name="datesMatch"></param>
        /// <returns></returns>
        private static bool CheckForDateTimes(object obj1, object obj2, out bool datesMatch)
        {
            datesMatch = false;

            // Returning false here sends the caller to the text compare.
            if (obj1 == null || obj2 == null) { return false; }

            var dt1 = GetDateTime(obj1);
            if (!dt1.HasValue) { return false; }

            var dt2 = GetDateTime(obj2);
            if (!dt2.HasValue) { return false; }

            // DateTime equality compares ticks and ignores Kind, so a local and a UTC value with
            // the same clock time match.
            datesMatch = dt1 == dt2;
            return true;
        }


        /// <summary>
        /// Try to convert an object to a DateTime, returning null if impossible.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static DateTime? GetDateTime(object obj)
        {
            DateTime? dt = null;

            if (obj == null) { return dt; }

            // This is an exact type check, so any other type, including DateTimeOffset, goes
            // through ToString and TryParse.
            if (obj.GetType() == typeof(DateTime))
            {
                dt = (DateTime)obj;
            }
            else
            {
                DateTime dtTemp;
                // TryParse uses the current culture, so which strings become dates depends on the
                // machine's settings.
                if (DateTime.TryParse(obj.ToString(), out dtTemp))
                {
                    dt = dtTemp;
                }
            }
            return dt;
        }
    }
}
