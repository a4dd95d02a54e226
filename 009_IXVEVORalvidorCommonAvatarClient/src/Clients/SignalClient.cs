namespace IXVEVO.Ralvidor.Common.AvatarClient.Clients
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading.Tasks;

    using IXVEVO.Ralvidor.Common.AvatarClient.RestEntities.Signaling;
    using IXVEVO.Ralvidor.Common.AvatarClient.SignalEncryption;
    using IXVEVO.Ralvidor.Common.Diagnostic;

    using Newtonsoft.Json;

    /// <summary>
    /// Sends signal requests to the cloud as TLV messages and reads its TLV replies.
    /// A request carries the version, collection id, cloud id, descriptor, the time of the last
    /// valid reply, the current time and the acknowledged application flag, signed with the first
    /// 12 bytes of an HMAC-SHA256 under the signature key. A reply's encrypted block is opened
    /// with AES-GCM under the signature key (base64 of 16, 24 or 32 bytes).
    /// </summary>
    public class SignalClient : ISignalClient
    {
        /// <summary>
        /// The version of the signal protocol this client speaks.
        /// </summary>
        public const byte SignalProtocolVersion = 1;

        private const string SignalMediaType = "application/octet-stream";

        private const int SignatureLength = 12;

        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("SignalClient", typeof(SignalClient));

        private readonly HttpClient client;

        /// <summary>
        /// Initializes a new instance of the <see cref="SignalClient"/> class.
        /// </summary>
        /// <param name="webProxy">The web proxy to reach the cloud through, or null.</param>
        public SignalClient(IWebProxy webProxy)
        {
            this.client = new HttpClient(new HttpClientHandler { Proxy = webProxy, UseProxy = webProxy != null });
        }

        /// <summary>
        /// Gets or sets the timeout for the requests this client sends.
        /// </summary>
        public TimeSpan Timeout
        {
            get { return this.client.Timeout; }
            set { this.client.Timeout = value; }
        }

        /// <summary>
        /// Sends a set of signals as a PATCH and returns the raw response to the caller.
        /// </summary>
        public Task<HttpResponseMessage> PatchAsync(Uri signalEndpoint, SignalSet signalRequest, string key)
        {
            var request = new HttpRequestMessage(new HttpMethod("PATCH"), signalEndpoint)
            {
                Content = new StringContent(JsonConvert.SerializeObject(signalRequest), Encoding.UTF8, "application/json")
            };
            request.Headers.TryAddWithoutValidation("Authorization", key);
            return this.client.SendAsync(request);
        }

        /// <summary>
        /// Fetches the signals at the given URI and opens them with the signature key.
        /// </summary>
        public async Task<SignalResponse> GetSignalAsync(Uri signalUri, string signatureKey)
        {
            using (var response = await this.client.GetAsync(signalUri))
            {
                response.EnsureSuccessStatusCode();
                byte[] body = await response.Content.ReadAsByteArrayAsync();
                return await TLVParser.ParseResponseAsync(body, Convert.FromBase64String(signatureKey));
            }
        }

        /// <summary>
        /// Posts a signal request and reads the cloud's reply.
        /// </summary>
        public async Task<SignalResponse> PostSignalAsync(Uri signalUri, SignalRequest payload)
        {
            SignalingUtilities.CheckForNull(payload, "payload");
            var content = new ByteArrayContent(EncodeRequest(payload));
            content.Headers.ContentType = new MediaTypeHeaderValue(SignalMediaType);
            using (var response = await this.client.PostAsync(signalUri, content))
            {
                response.EnsureSuccessStatusCode();
                byte[] body = await response.Content.ReadAsByteArrayAsync();
                Tracer.DebugMsg("Signal reply of {0} bytes from {1}", null, body.Length, signalUri);
                return await TLVParser.ParseResponseAsync(body, Convert.FromBase64String(payload.SignatureKey));
            }
        }

        /// <summary>
        /// Disposes the HTTP client.
        /// </summary>
        public void Dispose()
        {
            this.client.Dispose();
        }

        /// <summary>
        /// Encodes a signal request as TLV fields followed by their signature.
        /// </summary>
        private static byte[] EncodeRequest(SignalRequest payload)
        {
            using (var fields = new MemoryStream())
            {
                Write(fields, TLVEncoder.GenerateTLV(FieldType.Version, new[] { SignalProtocolVersion }));
                Write(fields, TLVEncoder.GenerateTLV(FieldType.CollectionId, Encoding.UTF8.GetBytes(payload.CollectionId ?? string.Empty)));
                Write(fields, TLVEncoder.GenerateTLV(FieldType.CloudPrinterId, Encoding.UTF8.GetBytes(payload.CloudId ?? string.Empty)));
                Write(fields, TLVEncoder.GenerateTLV(FieldType.DeviceDescriptor, SignalingUtilities.ToBigEndian(BitConverter.GetBytes(payload.Descriptor))));
                if (payload.Timestamp > 0)
                {
                    Write(fields, TLVEncoder.GenerateTLV(FieldType.EpocTimeLastValidReplyReceived, SignalingUtilities.ToBigEndian(BitConverter.GetBytes(payload.Timestamp))));
                }

                long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                Write(fields, TLVEncoder.GenerateTLV(FieldType.CurrentEpocTime, SignalingUtilities.ToBigEndian(BitConverter.GetBytes(now))));
                if (payload.Acks != null && payload.Acks.Length > 0)
                {
                    Write(fields, TLVEncoder.GenerateTLV(FieldType.ApplicationFlackAck, payload.Acks));
                }

                byte[] unsigned = fields.ToArray();
                var signature = new byte[SignatureLength];
                using (var hmac = new HMACSHA256(payload.SignatureKeyAsBytes()))
                {
                    Array.Copy(hmac.ComputeHash(unsigned), signature, SignatureLength);
                }

                return SignalingUtilities.CombineByteArrays(unsigned, TLVEncoder.GenerateTLV(FieldType.SignatureHmacSha256, signature));
            }
        }

        private static void Write(Stream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
