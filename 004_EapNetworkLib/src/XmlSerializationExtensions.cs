using System.Globalization;
using System.IO;
using System.Xml.Serialization;

namespace EapNetworkLib
{
    /// <summary>
    /// A collection of extensions for working with XML serialization and deserialization.
    /// </summary>
    public static class XmlSerializationExtensions
    {
        /// <summary>
        /// Deserializes the specified XML string into an object of the specified type.
        /// </summary>
        /// <typeparam name="T">The type of the object to deserialize.</typeparam>
        /// <param name="xml">The XML string to deserialize.</param>
        /// <returns>The deserialized object, or the default value of the type if the object could not be deserialized.</returns>
        public static T XmlDeserialize<T>(this string xml)
            where T : class,new()
        {
            // A null string yields null rather than an exception; for a class constraint default
            // is null.
            if (xml == null)
            {
                return default;
            }

            // A new serializer is built on every call, so T must be public with a parameterless
            // constructor for XmlSerializer to accept it.
            XmlSerializer serializer = new XmlSerializer(typeof(T));

            using (StringReader stringReader = new StringReader(xml))
            {
                // Any deserialization failure, such as malformed XML or a root element not
                // matching T, is swallowed and reported as null, so callers cannot tell bad input
                // from null input.
                try
                {
                    return (T)serializer.Deserialize(stringReader);
                }
                catch
                {
                    return default;
                }
            }
        }

        /// <summary>
        /// Serializes the specified object into an XML string.
        /// </summary>
        /// <typeparam name="T">The type of the object to serialize.</typeparam>
        /// <param name="obj">The object to serialize.</param>
        /// <returns>The XML string representation of the object, or <see langword="null"/> if the object is <see langword="null"/>.</returns>
        public static string XmlSerialize<T>(this T obj)
            where T : class,new()
        {
            if (obj == null)
            {
                return null;
            }

            XmlSerializer serializer = new XmlSerializer(typeof(T));

            // The invariant culture keeps the writer's formatting independent of the machine's
            // locale.
            using (StringWriter stringWriter = new StringWriter(CultureInfo.InvariantCulture))
            {
                // StringWriter reports UTF-16 encoding, so the XML declaration names utf-16
                // regardless of how the string is later stored.
                serializer.Serialize(stringWriter, obj);
                return stringWriter.ToString();
            }
        }
    }
}
