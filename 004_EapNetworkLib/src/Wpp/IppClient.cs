/*
 * Asks a printer for its printer-device-id by posting a hand-built IPP Get-Printer-Attributes
 * request to port 631, first over https and then over http. GetIPPRequest encodes the request with
 * big-endian lengths and a rolling request id, and a web client from the factory sends it.
 * ParsePrinterDeviceIdResponse then walks the attribute groups of the binary reply until it
 * reaches the printer group. Failures are logged and become null, while a reply without the
 * attribute gives "Unknown".
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace EapNetworkLib.Wpp
{
    /// <summary>
    /// Provides functionality for interacting with Internet Printing Protocol (IPP) services.
    /// </summary>
    public class IppClient : IIppClient
    {
        private readonly IEapWebClientFactory _httpClientFactory;
        private static readonly IEapLogger Log = EapLog.PipelineLog;

        /// <summary>
        /// Initializes a new instance of the <see cref="IppClient"/> class.
        /// </summary>
        public IppClient(IEapWebClientFactory httpClientFactory = null)
        {
            // Without a factory argument, a default EapWebClientFactory is used.
            _httpClientFactory = httpClientFactory ?? new EapWebClientFactory();
        }

        /// <summary>
        /// Gets the printer ID of the device at the specified address.
        /// </summary>
        /// <param name="device">The device address.</param>
        /// <returns>The printer ID.</returns>
        public string GetPrinterId(DeviceAddress device)
        {
            string printerId = GetPrinterId(device, $"https://{device.HostAddress}:631/ipp/print");
            // Only a null or empty result triggers the http attempt. A reply parsed as "Unknown"
            // counts as a result and stops there.
            if (string.IsNullOrEmpty(printerId))
            {
                printerId = GetPrinterId(device, $"http://{device.HostAddress}:631/ipp/print");
            }

            return printerId;
        }

        private string GetPrinterId(DeviceAddress device, string url)
        {
            var webClient = _httpClientFactory.Create(device.HostAddress, null, null);
            var message = EapHttpRequestMessage.Create(HttpMethod.Post, url, null);
            message.Timeout = 30; // Overrides the standard timeout for this request.
            message.Content = GetIPPRequest(device.HostAddress);
            try
            {
                // Any exception, including the IPP error the parser throws for a status above 255,
                // is caught and logged below, so the caller gets null and moves on to http.
                var response = webClient.UploadData(message);
                if (response.IsSuccessStatusCode)
                {
                    return ParsePrinterDeviceIdResponse(response.Content);
                }
            }
            catch (Exception ex)
            {
                Log.Error($"method=GetPrinterId, an Exception encountered while processing UploadData, ExceptionMessage={ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// A per-instance counter starting at 1.
        /// </summary>
        private int _requestId = 1;

        private int RequestId
        {
            get
            {
                // Keep the request ID between 1 and 9999.
                if (_requestId > 9999)
                {
                    _requestId = 1;
                }

                // The post-increment returns the current value. At 9999 the call returns 9999 and
                // leaves 10000; the next call resets to 1 and returns 1.
                return _requestId++;
            }
        }

        /*
        This method uses IPP Get-Printer-Attributes, and only asks for the printer-device-id attribute.
        https://tools.ietf.org/html/rfc2911#section-3.2.5
        */
        private ByteArrayContent GetIPPRequest(string address)
        {
            var request = new byte[0];

            // For a Wpp device, the printer-uri inside the body names localhost instead of the
            // device address, as InternalWppClient.SendAsync does for the request URL.
            if (DeviceAddress.IsWppDevice(address))
            {
                address = "localhost";
            }

            using (var ms = new MemoryStream())
            using (var writer = new BinaryWriter(ms))
            {
                // The header is two 16-bit fields and a 32-bit request id, each converted to
                // network byte order because BinaryWriter writes little-endian.
                writer.Write(IPAddress.HostToNetworkOrder((short)512));
                writer.Write(IPAddress.HostToNetworkOrder((short)11));
                writer.Write(IPAddress.HostToNetworkOrder(RequestId));
                // This lone byte opens the attribute group. Each single byte written just before a
                // WriteAttribute call is that attribute's tag.
                writer.Write((byte)1);
                writer.Write((byte)71);
                WriteAttribute(writer, "attributes-charset", "utf-8");
                writer.Write((byte)72);
                WriteAttribute(writer, "attributes-natural-language", "en");
                writer.Write((byte)69);
                WriteAttribute(writer, "printer-uri", $"ipp://{address}:631/ipp/print");
                writer.Write((byte)66);
                WriteAttribute(writer, "requesting-user-name", "John Doe");
                writer.Write((byte)68);
                WriteAttribute(writer, "requested-attributes", "printer-device-id");
                // Closes the attributes with the same value the parser treats as the end of
                // attributes.
                writer.Write((byte)3);
                request = ms.ToArray();
            }

            var content = new ByteArrayContent(request);
            content.Headers.Add("Content-Type", "application/ipp");
            return content;
        }

        /// <summary>
        /// Writes the name and then the value, each as a two-byte big-endian length followed by
        /// UTF-8 bytes.
        /// </summary>
        private void WriteAttribute(BinaryWriter writer, string name, string value)
        {
            WriteIppString(writer, name);
            WriteIppString(writer, value);
        }

        /*
         This method parses the response to determine the printer-device-id value.
        |                         version-number                        |
        +-------------------------------------------------------------- +
        |            status-code                      |
        +-----------------+-------------------------- +
        |    attributes    |
        +-----------------+
        |     end-of-    |
        |    attributes   |
        +-----------------+
            */
        public string ParsePrinterDeviceIdResponse(byte[] responseBytes)
        {
            using (var ms = new MemoryStream(responseBytes))
            {
                using (var reader = new BinaryReader(ms))
                {
                    // The version and the request id are read only to move the stream past the
                    // header.
                    var majorMinorVersion = IPAddress.NetworkToHostOrder(reader.ReadInt16());
                    var status = IPAddress.NetworkToHostOrder(reader.ReadInt16());
                    // The request ID is an arbitrary number from 1 to 9999 generated by the Client.
                    var requestId = IPAddress.NetworkToHostOrder(reader.ReadInt32());
                    // A status above 255 throws; GetPrinterId catches it and returns null.
                    if (status > 255)
                    {
                        throw new Exception("IPP Error: " + status);
                    }

                    while (ms.Position < ms.Length)
                    {
                        // The outer loop reads one group tag per pass; a 3 ends the parse, which
                        // then returns "Unknown".
                        if (reader.ReadByte() == 3)
                        {
                            break;
                        }

                        // The inner loop reads each attribute's tag, name and value in turn; a
                        // zero tag leaves it to read the next group tag.
                        while (true)
                        {
                            var tag = reader.ReadByte();
                            if (tag == 0)
                            {
                                break;
                            }

                            // The printer attributes hold the printer-device-id; parse it and return.
                            if (tag == 4)
                            {
                                // The byte after tag 4 is skipped as the first attribute's tag,
                                // then that attribute's name is skipped and its value returned.
                                // Because the request asks only for printer-device-id, the first
                                // attribute in this group is taken to be it.
                                reader.ReadByte();

                                ReadIppString(reader); // Name

                                return ReadPrinterDeviceId(reader); // Value
                            }

                            ReadIppString(reader); // Name
                            ReadIppString(reader); // Value
                        }
                    }
                }
            }

            // Reached when the stream ends, or the end tag arrives, before any tag 4.
            return "Unknown";
        }

        private string ReadPrinterDeviceId(BinaryReader reader)
        {
            // Unlike ReadIppString, a negative length is not caught here, and
            // BinaryReader.ReadBytes throws ArgumentOutOfRangeException for it.
            var length = IPAddress.NetworkToHostOrder(reader.ReadInt16());
            return Encoding.UTF8.GetString(reader.ReadBytes(length));
        }

        private string ReadIppString(BinaryReader reader)
        {
            var length = IPAddress.NetworkToHostOrder(reader.ReadInt16());

            // A zero or negative length gives an empty string and reads no value bytes.
            if (length <= 0)
            {
                return string.Empty;
            }

            var chars = reader.ReadBytes(length);
            return Encoding.UTF8.GetString(chars);
        }

        private void WriteIppString(BinaryWriter writer, string value)
        {
            var chars = Encoding.UTF8.GetBytes(value);
            // The length field is a 16-bit value, so each name or value is expected to stay within
            // 32767 UTF-8 bytes.
            writer.Write(IPAddress.HostToNetworkOrder((short)chars.Length));
            writer.Write(chars);
        }

        private AuthenticationHeaderValue GetAuthorizationHeader(string username, string password)
        {
            var scheme = AuthenticationSchemes.Basic.ToString();
            // The Basic credential is username:password in UTF-8, Base64 encoded.
            var basicAuthenticationValue = Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password));
            return new AuthenticationHeaderValue(scheme, basicAuthenticationValue);
        }
    }
}
