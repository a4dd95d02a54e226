// Stand-in for DeviceId's Base64UrlByteArrayEncoder: URL-safe base64 without padding.
using System;

namespace DeviceId.Encoders
{
    public class Base64UrlByteArrayEncoder : IByteArrayEncoder
    {
        public string Encode(byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException(nameof(bytes));
            }

            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
