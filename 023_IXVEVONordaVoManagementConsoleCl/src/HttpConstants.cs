namespace IXVEVO.NordaVo.ManagementConsole.Client.Common
{
    /// <summary>
    /// Shared class defining constants related to HTTP.
    /// </summary>
    public static class HttpConstants
    {
        /// <summary>
        /// The name of the HTTP Accept header.
        /// </summary>
        public const string AcceptHeader = "Accept";

        /// <summary>
        /// The name of the HTTP Content-Type header.
        /// </summary>
        public const string ContentTypeHeader = "Content-Type";

        /// <summary>
        /// The name of the HTTP Content-Length header.
        /// </summary>
        public const string ContentLengthHeader = "Content-Length";

        /// <summary>
        /// The name of the HTTP Expect header.
        /// </summary>
        public const string ExpectHeader = "Expect";

        /// <summary>
        /// The value of the HTTP Expect header indicating that a 100 Continue response should be sent after the headers are evaluated.
        /// </summary>
        public const string ExpectHeader100ContinueValue = "100-continue";

        /// <summary>
        /// The name of the HTTP Host header.
        /// </summary>
        public const string HostHeader = "Host";

        /// <summary>
        /// The name of the HTTP If-Modified-Since header.
        /// </summary>
        public const string IfModifiedSinceHeader = "If-Modified-Since";

        /// <summary>
        /// The name of the HTTP Range header.
        /// </summary>
        public const string RangeHeader = "Range";

        /// <summary>
        /// The name of the HTTP Referer header.
        /// </summary>
        public const string RefererHeader = "Referer";

        /// <summary>
        /// The name of the HTTP User-Agent header.
        /// </summary>
        public const string UserAgentHeader = "User-Agent";

        /// <summary>
        /// The name of the Proxy-Connection header/
        /// </summary>
        public const string ProxyConnection = "Proxy-Connection";

        /// <summary>
        /// The name of the Content-Encoding header
        /// </summary>
        public const string ContentEncoding = "Content-Encoding";

        /// <summary>
        /// The name of the X-Jacc-Accept-Encoding header
        /// </summary>
        public const string JaccAcceptEncoding = "X-Jacc-Accept-Encoding";

        /// <summary>
        /// Threshold value for whether we should attempt to apply
        /// compression or not. If the file is smaller than this value
        /// we won't apply compression
        /// </summary>
        public const int CompressionThreshold = 4096;
    }
}
