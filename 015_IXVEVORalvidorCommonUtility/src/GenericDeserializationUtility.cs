/*
 * Converts a loosely typed value to T: null stays null, a value already of type T is returned as
 * is, a string is parsed as JSON, a JObject is converted, and anything else yields null.
 */
namespace IXVEVO.Ralvidor.Common.Utility {
    using System.Diagnostics.CodeAnalysis;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public static class GenericDeserializationUtility {
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Handling of value and the Task Response.")]
        public static T DeserializeAs<T>(object value) where T : class {
            if (null == value) {
                return null;
            }

            // When T is string, a string value returns here without being parsed.
            if (value is T) {
                return value as T;
            }

            if (value is string) {
                return JsonConvert.DeserializeObject<T>(value as string);
            }

            JObject jsonValue = value as JObject;
            if (null != jsonValue) {
                return jsonValue.ToObject<T>();
            }

            return null;
        }
    }
}
