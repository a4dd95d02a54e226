namespace IXVEVO.Ralvidor.Common.Utility {
    using System;
    using Newtonsoft.Json;

    public class JsonConvertWrapper : IJsonConvert {
        public string SerializeObject(object value) {
            return JsonConvert.SerializeObject(value);
        }

        public string SerializeObjectIndentedFormatting(object value) {
            return JsonConvert.SerializeObject(value, Formatting.Indented);
        }

        public T DeserializeObject<T>(string value) {
            return JsonConvert.DeserializeObject<T>(value);
        }

        /// <summary>
        /// This method tests if the passed string is json by testing the starting and ending characters.
        /// </summary>
        /// <param name="value">the value to test if is json</param>
        /// <returns>True if is json, otherwise False</returns>
        public bool IsJson(string value) {
            // Null, empty and whitespace return false. Only the outer characters are checked, so
            // "{ not json }" returns true and the content is never parsed.
            if (string.IsNullOrWhiteSpace(value)) {
                return false;
            }

            value = value.Trim();
            // && binds tighter than ||, so this reads as {…} or […]; "{…]" is false. Ignoring case
            // has no effect on brackets.
            return value.StartsWith("{", StringComparison.OrdinalIgnoreCase) && value.EndsWith("}", StringComparison.OrdinalIgnoreCase)
                   || value.StartsWith("[", StringComparison.OrdinalIgnoreCase) && value.EndsWith("]", StringComparison.OrdinalIgnoreCase);
        }
    }
}
