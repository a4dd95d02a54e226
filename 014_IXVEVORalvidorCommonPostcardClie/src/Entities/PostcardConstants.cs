/*
 * Holds fixed protocol values shared by the postcard client: version and MIME strings, algorithm
 * names, byte lengths and command strings.
 */
namespace IXVEVO.Ralvidor.Common.PostcardClient.Entities
{
    public sealed class PostcardConstants
    {
        /// <summary>
        /// Prevents a default instance of the <see cref="PostcardConstants"/> class from being created.
        /// </summary>
        private PostcardConstants()
        {
        }

        /// <summary>
        /// These are static readonly rather than const, so assemblies reading them pick up a
        /// changed value without being recompiled.
        /// </summary>
        public static readonly string PostcardProtocolVersion = "1.0";

        public static readonly string PostcardVersion = "1.0";

        /// <summary>
        /// These strings differ from ContentType.ApplicationServiceInstruction, which has an extra
        /// segment, so ContentType.GetContentType maps them to ApplicationOther.
        /// </summary>
        public static readonly string PostcardMimeType = "application/vnd.hpi.postcard+json";

        public static readonly string PostcardServiceInstructionContentType = "application/vnd.hpi.postcard.service_instruction+json";

        public static readonly string PostcardDeviceInstructionContentType = "application/vnd.hpi.postcard.device_instruction+json";

        /// <summary>
        /// The quoted T and Z are written literally, and the format does no time-zone conversion,
        /// so the value must already be in UTC for the trailing Z to be true.
        /// </summary>
        public static readonly string PostcardDateFormat = "yyyy-MM-dd'T'HH:mm:ss'Z'";

        public static readonly string UniversalTimeZone = "GMT";

        public static readonly string Sha256AlgorithmName = "SHA-256";

        public static readonly string MaskGenerationFunctionName = "MGF1";

        public static readonly string BouncyCastleProviderName = "BC";

        public static readonly string RsassaPssAlgorithmName = "RSASSA-PSS";

        public static readonly string RsaAlgorithmName = "RSA";

        public static readonly string HmacSha256 = "HmacSHA256";

        public static readonly int PostcardSaltSize = 255;

        public static readonly int PostcardSecretKeySize = 16;

        public static readonly int DKIterationCount = 1033;

        /// <summary>
        /// Equals MekLength plus MakLength below: 16 + 32 = 48.
        /// </summary>
        public static readonly int DerivedKeySize = 48;

        public static readonly int MekLength = 16;

        public static readonly int MakLength = 32;

        public static readonly int PostcardIdLength = 32;

        public static readonly int IVLength = 16;

        public static readonly int RsassaPssAlgorithmSaltLength = 16;

        public static readonly string GenerateNewSecretCommand = "generate_new_secret";

        public static readonly string ServiceInstructionOption = "encrypt_with_new_secret";

        public static readonly string SvcConnectivityApplicationId = "svc_connectivity";
    }
}
