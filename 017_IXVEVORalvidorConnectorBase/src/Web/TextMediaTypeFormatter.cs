using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    /// <summary>
    /// Reads and writes strings as text/plain bodies.
    /// </summary>
    public class TextMediaTypeFormatter : MediaTypeFormatter
    {
        private static readonly Type supportedType = typeof(string);

        public TextMediaTypeFormatter()
        {
            SupportedMediaTypes.Add(new MediaTypeHeaderValue("text/plain"));
            SupportedEncodings.Add(new UTF8Encoding(false));
        }

        public override bool CanReadType(Type type)
        {
            return type == supportedType;
        }

        public override bool CanWriteType(Type type)
        {
            return type == supportedType;
        }

        public override async Task<object> ReadFromStreamAsync(Type type, Stream readStream, HttpContent content, IFormatterLogger formatterLogger)
        {
            var encoding = SelectCharacterEncoding(content?.Headers);
            using (var reader = new StreamReader(readStream, encoding))
            {
                return await reader.ReadToEndAsync();
            }
        }

        public override async Task WriteToStreamAsync(Type type, object value, Stream writeStream, HttpContent content, System.Net.TransportContext transportContext)
        {
            var encoding = SelectCharacterEncoding(content?.Headers);
            var bytes = encoding.GetBytes((string)value ?? string.Empty);
            await writeStream.WriteAsync(bytes, 0, bytes.Length);
        }
    }
}
