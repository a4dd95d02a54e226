/*
 * Extension methods that convert objects of T to and from XML with XmlSerializer, over streams or
 * strings. Null input gives null on every path. Both deserializers swallow any exception and
 * return null, so a null result can mean either missing or invalid input; the serializers let
 * exceptions propagate.
 */
namespace IXVEVO.Ralvidor.Common.Utility {
    using System;
    using System.Globalization;
    using System.IO;
    using System.Xml.Serialization;

    public static class XmlSerializationExtensions {
        public static T XmlDeserialize<T>(this Stream inputSteam) where T : class, new() {
            if (inputSteam == null) {
                return default(T);
            }

            var xmlSerializer = new XmlSerializer(typeof(T));
            // Disposing the StreamReader also closes the caller's stream, so the stream cannot be
            // read again afterwards.
            using (var sr = new StreamReader(inputSteam)) {
                try {
                    return (T) xmlSerializer.Deserialize(sr);
                } catch {
                    return default(T);
                }
            }
        }

        public static Stream XmlSerializeToStream<T>(this T obj) where T : class, new() {
            if (obj == null) {
                return null;
            }

            var xmlSerializer = new XmlSerializer(typeof(T));
            var ms = new MemoryStream();
            xmlSerializer.Serialize(ms, obj);
            ms.Flush();
            // Rewinds so the caller reads from the start; the caller owns the returned stream and
            // must dispose it.
            ms.Position = 0;
            return ms;
        }

        public static T XmlDeserialize<T>(this String xml) where T : class, new() {
            if (xml == null) {
                return default(T);
            }

            var xmlSerializer = new XmlSerializer(typeof(T));
            using (var sr = new StringReader(xml)) {
                try {
                    return (T)xmlSerializer.Deserialize(sr);
                } catch {
                    return default(T);
                }
            }
        }

        public static String XmlSerialize<T>(this T obj) where T : class, new() {
            if (obj == null) {
                return null;
            }

            var xmlSerializer = new XmlSerializer(typeof(T));

            using (var writer = new StringWriter(CultureInfo.InvariantCulture)) {
                xmlSerializer.Serialize(writer, obj);
                return writer.ToString();
            }
        }
    }
}
