using Newtonsoft.Json;

namespace IXVEVO.Ralvidor.Common.Utility
{
    /// <summary>
    /// Provides individual abstraction for string serializing and deserializing functionality previously provided through the static JsonConvert class.
    /// Only a few of the interface members are included.
    /// 
    /// You can add any JsonConvert static methods that you need (non-obsolete), but only those of interest.
    /// 
    /// Look to the implementation class JsonConvertClass for further details.
    /// </summary>
    public interface IJsonConvert
    {
        string SerializeObject(object value);

        /// <summary>
        /// Same as SerializeObject but with indented output.
        /// </summary>
        string SerializeObjectIndentedFormatting(object value);

        T DeserializeObject<T>(string value);
        
        /// <summary>
        /// Lets callers check a string before calling DeserializeObject.
        /// </summary>
        bool IsJson(string value);
    }
}
