/*
 * Declares the httpapi.dll entry points and structs that TlsPortAssociator uses to set, query and
 * delete TLS certificate bindings for an IPv4 address and port. Each method there initializes
 * first and terminates in a finally block. The struct field order mirrors the native layouts, so
 * reordering or retyping a field changes what the API reads.
 */
namespace IXVEVO.Ralvidor.Connector.Monitor.HttpConfiguration
{
    using System;
    using System.Runtime.InteropServices;

    internal static class NativeMethods
    {
        /// <summary>
        /// Passed to both HttpInitialize and HttpTerminate; the two flags must match.
        /// </summary>
        public static readonly int HttpInitializeConfig = 0x2;

        /// <summary>
        /// Passed as configID to set, query and delete so that the API treats the struct as an SSL
        /// certificate binding.
        /// </summary>
        public static readonly int HttpServiceConfigSslCertInfo = 0x1;

        [DllImport("httpapi.dll", EntryPoint = "HttpInitialize")]
        public static extern int HttpInitialize(HTTPAPI_VERSION version, int flags, IntPtr mustBeZero);

        [DllImport("httpapi.dll", EntryPoint = "HttpTerminate")]
        public static extern int HttpTerminate(int flags, IntPtr mustBeZero);

        [DllImport("httpapi.dll", EntryPoint = "HttpDeleteServiceConfiguration", ExactSpelling = true)]
        public static extern int HttpDeleteServiceConfigurationSsl(IntPtr mustBeZero, int configID, [In] ref HTTP_SERVICE_CONFIG_SSL_SET configInfo, int configInfoLength, IntPtr mustBeZero2);

        [DllImport("httpapi.dll", EntryPoint = "HttpSetServiceConfiguration", ExactSpelling = true)]
        public static extern int HttpSetServiceConfigurationSsl(IntPtr mustBeZero, int configID, [In] ref HTTP_SERVICE_CONFIG_SSL_SET configInfo, int configInfoLength, IntPtr mustBeZero2);

        /// <summary>
        /// This is the only call declared with SetLastError. Given a zero-length output buffer, it
        /// reports the needed size through pReturnLength, which TlsPortAssociator then uses to
        /// allocate a buffer and retry.
        /// </summary>
        [DllImport("httpapi.dll", EntryPoint = "HttpQueryServiceConfiguration", ExactSpelling = true, SetLastError = true)]
        public static extern int HttpQueryServiceConfigurationSsl(IntPtr mustBeZero, int configID, [In] ref HTTP_SERVICE_CONFIG_SSL_QUERY configInfo, int configInfoLength, IntPtr pOutputConfigInfo, int OutputConfigInfoLength, [Optional] out int pReturnLength, IntPtr pOverlapped);

        /// <summary>
        /// Returns a fresh version 1.0 value on each read.
        /// </summary>
        public static HTTPAPI_VERSION HTTPAPI_VERSION_1
        {
            get { return new HTTPAPI_VERSION(1,0); }
        }

        public struct HTTPAPI_VERSION
        {
            private short HttpApiMajorVersion;
            private short HttpApiMinorVersion;

            public HTTPAPI_VERSION(short maj, short min)
            {
                HttpApiMajorVersion = maj;
                HttpApiMinorVersion = min;
            }
        }

        public enum HTTP_SERVICE_CONFIG_QUERY_TYPE
        {
            HttpServiceConfigQueryExact = 0,
            HttpServiceConfigQueryNext = 1,
            HttpServiceConfigQueryMax = 2
        }

        /// <summary>
        /// Holds only a pointer to an unmanaged SOCKADDR_IN, which must stay allocated until the
        /// call returns.
        /// </summary>
        public struct HTTP_SERVICE_CONFIG_SSL_KEY
        {
            public IntPtr saddr;
        }

        /// <summary>
        /// pSslHash points to SslHashLength raw hash bytes, and the LPWStr fields marshal as
        /// pointers to UTF-16 strings.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct HTTP_SERVICE_CONFIG_SSL_PARAM
        {
            public int SslHashLength;
            public IntPtr pSslHash;
            public Guid AppId;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pSslCertStoreName;
            public int DefaultCertCheckMode;
            public int DefaultRevocationFreshnessTime;
            public int DefaultRevocationUrlRetrievalTimeout;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pDefaultSslCtlIdentifier;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pDefaultSslCtlStoreName;
            public int DefaultFlags;
        }

        public struct HTTP_SERVICE_CONFIG_SSL_QUERY
        {
            public HTTP_SERVICE_CONFIG_QUERY_TYPE QueryDesc;
            public HTTP_SERVICE_CONFIG_SSL_KEY KeyDesc;
            public uint dwToken;
        }

        public struct HTTP_SERVICE_CONFIG_SSL_SET
        {
            public HTTP_SERVICE_CONFIG_SSL_KEY Key;
            public HTTP_SERVICE_CONFIG_SSL_PARAM Param;
        }

        public struct HTTP_SERVICE_CONFIG_URLACL_KEY
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string UrlPrefix;
        }

        public struct HTTP_SERVICE_CONFIG_URLACL_PARAM
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string Sddl;
        }

        /// <summary>
        /// Sixteen bytes: family, port, address, then eight zero bytes. Port and addr go in network
        /// byte order, so port 443 is stored as the bytes 0x01 0xBB.
        /// </summary>
        public struct SOCKADDR_IN
        {
            public short family;
            public short port;
            public int addr;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] zero;
        }
    }
}
