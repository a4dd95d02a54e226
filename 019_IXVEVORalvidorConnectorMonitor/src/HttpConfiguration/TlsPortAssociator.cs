namespace IXVEVO.Ralvidor.Connector.Monitor.HttpConfiguration
{
    using System;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Text;
    using IXVEVO.Ralvidor.Common.Diagnostic;

    /// <summary>
    /// Bind/unbind certificates to ports
    /// </summary>
    internal class TlsPortAssociator : ITlsPortAssociator
    {
        /// <summary>
        /// Our assigned guid associated with our http bindings
        /// </summary>
        public Guid ApplicationId
        {
            // Exposes the fixed AppId stamped on every binding that Associate creates.
            get { return AppId; }
        }

        /// <summary>
        /// Our tracing handle
        /// </summary>
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(TlsPortAssociator));

        /// <summary>
        /// Our port binding address
        /// </summary>
        private static readonly IPAddress Address = IPAddress.Parse("0.0.0.0");

        /// <summary>
        /// Our application id to control bindings via upgrades.
        /// </summary>
        private static readonly Guid AppId = Guid.Parse("{73A3C0CF-6B2C-4B17-A5B2-3103D947DBDB}");
        /// <summary>
        /// Return codes of the httpapi calls. Query and delete return NoCerts when nothing is bound
        /// to the address, and callers treat that as an empty result, not a failure.
        /// InsufficientBuffer tells the first query pass that it needs a bigger buffer.
        /// </summary>
        public static readonly int NoError = 0;
        public static readonly int NoCerts = 2;
        public static readonly int InsufficientBuffer = 122;

        /// <summary>
        /// Using the httpapi.dll, bind the specified certificate to the specified port.
        /// </summary>
        /// <param name="correlationId">the correlation id for tracing</param>
        /// <param name="port">The port</param>
        /// <param name="thumbprint">the cert thumbprint</param>
        /// <returns></returns>
        public bool Associate(Guid correlationId, int port, string thumbprint)
        {
            // Starts at IntPtr.Zero so the finally block can free it on early returns. FreeHGlobal
            // ignores a zero pointer.
            var ptrSocketAddress = IntPtr.Zero;

            try
            {
                //validate incoming information
                if (string.IsNullOrEmpty(thumbprint))
                {
                    Tracer.ErrorMsg(
                        "source=TlsPortAssociatorPort, request=Associate, correlationid="
                        + correlationId
                        + ", message=required thumbprint argument is null or empty");
                    return false;
                }

                //initialize the binding
                int error = NativeMethods.HttpInitialize(NativeMethods.HTTPAPI_VERSION_1,
                    NativeMethods.HttpInitializeConfig, IntPtr.Zero);
                if (error != 0)
                {
                    Tracer.ErrorMsg("source=TlsPortAssociatorPort, request=Associate, correlationid="
                        + correlationId + ", message=association failed in Native.HttpInitialize, error="
                        + GetWin32ErrorMessage(error));
                    return false;
                }

                //get the socket address
                NativeMethods.SOCKADDR_IN sockAddr = GetSockAddrFrom(Address, port);
                // Unmanaged copy of the address. The SSL key carries only a pointer to it, so it
                // must stay allocated until the native call returns.
                ptrSocketAddress = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeMethods.SOCKADDR_IN)));
                Marshal.StructureToPtr(sockAddr, ptrSocketAddress, false);

                //get the SSL object
                NativeMethods.HTTP_SERVICE_CONFIG_SSL_SET sslSet = new NativeMethods.HTTP_SERVICE_CONFIG_SSL_SET()
                {
                    Key = {saddr = ptrSocketAddress}
                };

                // Two hex characters make one byte, so "AB01" gives {0xAB, 0x01}. An odd trailing
                // character is ignored. A non-hex pair throws FormatException, which is caught
                // below and reported as a failed association.
                var hash = new byte[thumbprint.Length / 2];
                for (int i = 0; i < hash.Length; i++)
                {
                    string sub = thumbprint.Substring(i * 2, 2);
                    hash[i] = Convert.ToByte(sub, 16);
                }

                // Stamps the binding with this application's id.
                sslSet.Param.AppId = AppId;
                // Pinned so the hash address handed to the native call cannot move while the call
                // runs.
                var unmanaged = GCHandle.Alloc(hash, GCHandleType.Pinned).AddrOfPinnedObject();
                sslSet.Param.pSslHash = unmanaged;
                sslSet.Param.SslHashLength = hash.Length;

                error = NativeMethods.HttpSetServiceConfigurationSsl(IntPtr.Zero,
                    NativeMethods.HttpServiceConfigSslCertInfo,
                    ref sslSet,
                    Marshal.SizeOf(typeof(NativeMethods.HTTP_SERVICE_CONFIG_SSL_SET)),
                    IntPtr.Zero);
                if (error != 0)
                {
                    Tracer.ErrorMsg("source=TlsPortAssociatorPort, request=Associate, correlationid="
                        + correlationId + ", message=Port association failed in Native.HttpSetServiceConfigurationSsl, error="
                        + GetWin32ErrorMessage(error));
                    return false;
                }

                //binding success!
                return true;
            }
            catch (Exception exception)
            {
                // Any exception, including bad thumbprint hex, is reported as false rather than
                // thrown.
                Tracer.ErrorMsg("source=TlsPortAssociatorPort, request=Associate, correlationid="
                    + correlationId + ", message=Port association failed with exception "
                    + exception.Message);
                return false;
            }
            finally
            {
                //let go of any dynamic memory we used here
                Marshal.FreeHGlobal(ptrSocketAddress);

                // Runs on every exit path. A failure here only logs a warning and does not change
                // the result.
                int error = NativeMethods.HttpTerminate(NativeMethods.HttpInitializeConfig, IntPtr.Zero);
                if (error != 0)
                {
                    Tracer.WarningMsg("source=TlsPortAssociatorPort, request=Associate, correlationid="
                        + correlationId + ", message=Port association failed to terminate interaction with HTTPSYS in Native.HttpTerminate, error="
                        + GetWin32ErrorMessage(error));
                }
            }
        }

        /// <summary>
        /// Is the requested port already bound to a certificate in the HTTP.SYS
        /// </summary>
        /// <param name="correlationId">the correlation id for tracing</param>
        /// <param name="port">the port to check</param>
        /// <returns><b>True</b> if there is an existing certificate thumbprint</returns>
        public bool IsAssociated(Guid correlationId, int port)
        {
            //go fetch the thumbprint association
            string thumbprint = CurrentAssociation(correlationId, port);

            //did we find an existing thumbprint?
            bool isAssociated = !string.IsNullOrEmpty(thumbprint);
            // A null result covers both "no binding" and a failed native lookup. An empty string,
            // as from a zero-length stored hash, also counts as not associated.
            if (isAssociated)
            {
                Tracer.InfoMsg("source=TlsPortAssociator, request=IsAssociated, correlationid="
                    + correlationId + ", message=The requested port is already associated with the certificate thumbprint="
                    + thumbprint);
            }
            else
            {
                Tracer.InfoMsg("source=TlsPortAssociator, request=IsAssociated, correlationid="
                    + correlationId + ", message=The requested port is not yet associated with any certificate");
            }

            //tell the caller
            return isAssociated;
        }

        /// <summary>
        /// Is the requested port already bound to the given certificate in the HTTP.SYS
        /// </summary>
        /// <param name="correlationId">the correlation id for tracing</param>
        /// <param name="port">the port to check</param>
        /// <param name="thumbprint">the expected certificate thumbprint</param>
        /// <returns><b>True</b> if the port is bound to the given certificate thumbprint</returns>
        public bool IsAssociatedWithThumbprint(Guid correlationId, int port, string thumbprint)
        {
            //go fetch the thumbprint association
            string association = CurrentAssociation(correlationId, port);

            //did we find an existing thumbprint?
            if (string.IsNullOrEmpty(association))
            {
                // Also reached when the lookup failed, because CurrentAssociation returns null on
                // native errors.
                Tracer.InfoMsg("source=TlsPortAssociator, request=IsAssociated, correlationid="
                    + correlationId + ", message=The requested port is not yet associated with any certificate");
                return false;
            }

            //is it the desired thumbprint
            if (association.Equals(thumbprint, StringComparison.OrdinalIgnoreCase))
            {
                // The comparison is case-insensitive because stored thumbprints come back as
                // uppercase hex, while the caller's string may be lowercase. A null expected
                // thumbprint never matches.
                Tracer.InfoMsg("source=TlsPortAssociator, request=IsAssociated, correlationid="
                    + correlationId + ", message=The requested port is associated with the certificate thumbprint="
                    + thumbprint);
                return true;
            }

            //different association
            Tracer.InfoMsg("source=TlsPortAssociator, request=IsAssociated, correlationid="
                + correlationId + ", message=The requested port is associated with a different certificate thumbprint="
                + association);

            return false;
        }

        /// <summary>
        /// Using the httpapi.dll, remove the association between the specified
        /// port and any certificate thumbprint
        /// </summary>
        /// <param name="port">the port</param>
        /// <returns></returns>
        public bool RemoveAssociation(Guid correlationId, int port)
        {
            // Freed in the finally block, which also calls HttpTerminate. There is no catch here,
            // so unlike Associate, exceptions reach the caller.
            var ptrSocketAddress = IntPtr.Zero;

            try
            {
                //initialize the binding
                int error = NativeMethods.HttpInitialize(NativeMethods.HTTPAPI_VERSION_1,
                    NativeMethods.HttpInitializeConfig, IntPtr.Zero);
                if (error != 0)
                {
                    Tracer.ErrorMsg("source=TlsPortAssociator, request=RemoveAssociation, correlationid="
                        + correlationId + ", message=Port unassociation failed in Native.HttpInitialize, error="
                        + GetWin32ErrorMessage(error));
                    return false;
                }

                //get the socket address
                NativeMethods.SOCKADDR_IN sockAddr = GetSockAddrFrom(Address, port);
                ptrSocketAddress = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeMethods.SOCKADDR_IN)));
                Marshal.StructureToPtr(sockAddr, ptrSocketAddress, false);

                //get the SSL object
                NativeMethods.HTTP_SERVICE_CONFIG_SSL_SET sslSet = new NativeMethods.HTTP_SERVICE_CONFIG_SSL_SET()
                {
                    Key = {saddr = ptrSocketAddress}
                };

                //remove the association
                error = NativeMethods.HttpDeleteServiceConfigurationSsl(IntPtr.Zero,
                    NativeMethods.HttpServiceConfigSslCertInfo,
                    ref sslSet,
                    Marshal.SizeOf(typeof(NativeMethods.HTTP_SERVICE_CONFIG_SSL_SET)),
                    IntPtr.Zero);

                // An unbound port (NoCerts) counts as success, so removing the same association
                // twice still returns true.
                if (error == NoError || error == NoCerts)
                {
                    return true;
                }

                // The request failed
                Tracer.ErrorMsg("source=TlsPortAssociator, request=RemoveAssociation, correlationid="
                    + correlationId + ", message=Port unassociation failed in Native.HttpDeleteServiceConfigurationSsl, error="
                    + GetWin32ErrorMessage(error));
                return false;
            }
            finally
            {
                //let go of any dynamic memory we used here
                Marshal.FreeHGlobal(ptrSocketAddress);

                int error = NativeMethods.HttpTerminate(NativeMethods.HttpInitializeConfig, IntPtr.Zero);
                if (error != 0)
                {
                    Tracer.WarningMsg("source=TlsPortAssociator, request=RemoveAssociation, correlationid="
                        + correlationId + ", message=Port unassociation failed to terminate interaction with HTTPSYS in Native.HttpTerminate, error="
                        + GetWin32ErrorMessage(error));
                }
            }
        }

        /// <summary>
        /// Find the current port association to the httpsys certificate registrations
        /// </summary>
        /// <param name="correlationId">the correlation id for tracing</param>
        /// <param name="port">the port to check</param>
        /// <returns>the associated certificate thumbprint, or <b>null</b> if there is none</returns>
        private static string CurrentAssociation(Guid correlationId, int port)
        {
            // Zero passes this check. The exception is not caught here or in IsAssociated, so it
            // reaches their callers.
            if (port < 0)
            {
                throw new ArgumentOutOfRangeException("port", "The port must be a positive integer");
            }
            // All three pointers start at zero so the finally block can free whatever was
            // allocated before an early return.
            var sockAddrPtr = IntPtr.Zero;
            var queryPtr = IntPtr.Zero;
            var thumbprintPtr = IntPtr.Zero;
            string thumbprint;

            try
            {
                //initialize the network interaction library
                int error = NativeMethods.HttpInitialize(NativeMethods.HTTPAPI_VERSION_1,
                    NativeMethods.HttpInitializeConfig, IntPtr.Zero);
                if (error != NoError)
                {
                    Tracer.ErrorMsg("source=TlsPortAssociator, request=CurrentAssociation, correlationid="
                        + correlationId + ", message=Determining current port association failed in Native.HttpInitialize, error="
                        + GetWin32ErrorMessage(error));
                    return null;
                }

                //declare a SSL key
                var ptrKey = new NativeMethods.HTTP_SERVICE_CONFIG_SSL_KEY();

                //declare the ipaddress/port to be queried
                NativeMethods.SOCKADDR_IN sockAddr = GetSockAddrFrom(Address, port);
                sockAddrPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeMethods.SOCKADDR_IN)));
                Marshal.StructureToPtr(sockAddr, sockAddrPtr, false);
                ptrKey.saddr = sockAddrPtr;

                //query using ssl
                var sslQuery = new NativeMethods.HTTP_SERVICE_CONFIG_SSL_QUERY()
                {
                    QueryDesc = NativeMethods.HTTP_SERVICE_CONFIG_QUERY_TYPE.HttpServiceConfigQueryExact,
                    KeyDesc = ptrKey,
                    dwToken = 0
                };

                //marshal the ssl query
                queryPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(NativeMethods.HTTP_SERVICE_CONFIG_SSL_QUERY)));
                Marshal.StructureToPtr(sslQuery, queryPtr, true);
                // Empty buffer for the first pass, which only learns the required size.
                thumbprintPtr = Marshal.AllocCoTaskMem(0);

                //query the info regarding the port first so we can determine the buffer size
                int intPtrSize;
                // With a zero-length buffer the call returns InsufficientBuffer and the needed
                // size in intPtrSize when a binding exists, or NoCerts when none does.
                error = NativeMethods.HttpQueryServiceConfigurationSsl(IntPtr.Zero,
                    NativeMethods.HttpServiceConfigSslCertInfo,
                    ref sslQuery,
                    Marshal.SizeOf(sslQuery),
                    thumbprintPtr,
                    0,
                    out intPtrSize,
                    IntPtr.Zero);

                //if the buffer was too small, query again with the required size
                if (error == InsufficientBuffer)
                {
                    // The second pass uses a buffer of the reported size. Any other error from the
                    // first pass skips this and falls through to the checks below.
                    Marshal.FreeCoTaskMem(thumbprintPtr);
                    var size = Convert.ToInt32(intPtrSize);

                    //get the pointer that hold the found data for that port
                    thumbprintPtr = Marshal.AllocCoTaskMem(size);

                    //query the info regarding the port
                    error = NativeMethods.HttpQueryServiceConfigurationSsl(IntPtr.Zero,
                        NativeMethods.HttpServiceConfigSslCertInfo,
                        ref sslQuery,
                        Marshal.SizeOf(sslQuery),
                        thumbprintPtr,
                        size,
                        out intPtrSize,
                        IntPtr.Zero);
                }

                // The output buffer holds an HTTP_SERVICE_CONFIG_SSL_SET. The hash must be copied
                // out here, before the finally block frees thumbprintPtr.
                if (error == NoError)
                {

                    //let's convert that pointer back to a real object and get the thumbprint property.
                    var thumbprintBin = GetSslHashFrom(((NativeMethods.HTTP_SERVICE_CONFIG_SSL_SET)Marshal.PtrToStructure(thumbprintPtr, typeof(NativeMethods.HTTP_SERVICE_CONFIG_SSL_SET))).Param);
                    thumbprint = GetThumbprintAsString(thumbprintBin);
                }
                else if (error == NoCerts)
                {
                    // This isn't an error, we just didn't find what we were looking for
                    thumbprint = null;
                }
                else
                {
                    Tracer.ErrorMsg("source=TlsPortAssociator, request=CurrentAssociation, correlationid="
                        + correlationId + ", message=Determining current port association failed in Native.HttpQueryServiceConfigurationSsl, error="
                        + GetWin32ErrorMessage(error));
                    return null;
                }
            }
            finally
            {
                //let go of any dynamic memory we used here
                Marshal.FreeHGlobal(sockAddrPtr);
                Marshal.FreeCoTaskMem(queryPtr);
                Marshal.FreeCoTaskMem(thumbprintPtr);

                int error = NativeMethods.HttpTerminate(NativeMethods.HttpInitializeConfig, IntPtr.Zero);
                if (error != 0)
                {
                    Tracer.WarningMsg("source=TlsPortAssociator, request=CurrentAssociation, correlationid="
                        + correlationId + ", message=Determining current port association failed to terminate interaction with HTTPSYS in Native.HttpTerminate, error="
                        + GetWin32ErrorMessage(error));
                    // A failed HttpTerminate discards a thumbprint already found, so the caller
                    // sees no association.
                    thumbprint = null;
                }
            }

            return thumbprint;
        }

        /// <summary>
        /// Convert our ssl hash handle into a byte[]
        /// </summary>
        /// <param name="sslInfo">the abstract ssl hash</param>
        /// <returns>a byte array</returns>
        private static byte[] GetSslHashFrom(NativeMethods.HTTP_SERVICE_CONFIG_SSL_PARAM sslInfo)
        {
            // Copies SslHashLength bytes from pSslHash. A length of zero yields an empty array.
            var hash = new byte[sslInfo.SslHashLength];
            for (var i = 0; i < sslInfo.SslHashLength; i++)
            {
                hash[i] = Marshal.ReadByte(sslInfo.pSslHash, i);
            }
            return hash;
        }

        /// <summary>
        /// Pack an <see cref="IPAddress"/> and port number into an SOCKADDR_IN structure.
        /// </summary>
        /// <param name="ipaddr">the ip address</param>
        /// <param name="port">the port</param>
        /// <returns>A <see cref="NativeMethods.SOCKADDR_IN"/> structure.</returns>
        private static NativeMethods.SOCKADDR_IN GetSockAddrFrom(IPAddress ipaddr, int port)
        {
            // The port goes in network byte order: 443 (0x01BB) is stored as bytes 01 BB. The cast
            // to short wraps ports above 32767 but keeps the same 16 bits. addr takes the first
            // four address bytes unchanged, so they land in memory in network order. Only IPv4
            // addresses fit.
            return new NativeMethods.SOCKADDR_IN()
            {
                family = 2, // AF_INET
                port = IPAddress.HostToNetworkOrder((short)port),
                addr = BitConverter.ToInt32(ipaddr.GetAddressBytes(), 0),
                zero = new byte[8]
            };
        }

        /// <summary>
        /// Falls back to the empty message when no exception is produced for the code, as for a
        /// success code.
        /// </summary>
        private static string GetWin32ErrorMessage(int errorCode)
        {
            const string message = "";
            var exception = Marshal.GetExceptionForHR(HRESULT_FROM_WIN32(errorCode));
            if (exception != null)
            {
                return exception.Message;
            }
            return message;
        }

        /// <summary>
        /// Maps a Win32 code to an HRESULT with facility 7, so 5 becomes 0x80070005. Zero and
        /// negative values pass through unchanged.
        /// </summary>
        private static int HRESULT_FROM_WIN32(int errorCode)
        {
            if (errorCode <= 0)
            {
                return errorCode;
            }
            return unchecked(((0xFFFF & errorCode) | (7 << 16) | unchecked((int)0x80000000)));
        }

        /// <summary>
        /// Get the thumbprint as a human readable string
        /// </summary>
        /// <param name="sslThumbprint">The thumbprint byte[]</param>
        /// <returns>a printable string</returns>
        private static string GetThumbprintAsString(byte[] sslThumbprint)
        {
            if (sslThumbprint == null)
            {
                throw new ArgumentNullException("sslThumbprint", "The thumbprint byte array cannot be null");
            }
            // Writes two uppercase hex digits per byte, so {0xAB, 0x01} gives "AB01". This is the
            // inverse of the parsing in Associate.
            var result = new StringBuilder();
            foreach (byte b in sslThumbprint)
            {
                result.AppendFormat("{0:X2}", b);
            }

            return result.ToString();
        }
    }
}
