using System;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Http
{
    /// <summary>
    /// Checks that a TLS handshake with the device succeeds on the port given in the address, or on HTTPS port 443 by default.
    /// </summary>
    public class SslValidator : ISslValidation
    {
   
        public async System.Threading.Tasks.Task ValidateAsync(string address, SslProtocols protocol, int timeout, RemoteCertificateValidationCallback callback)
        {//https secure port # = 443, http = 80
            // The connect is synchronous and is not bounded by timeout. The timeout only sets
            // ReadTimeout on the stream.
            string host = address;
            int port = 443;
            Uri uri;
            if (Uri.TryCreate(address, UriKind.Absolute, out uri) && !string.IsNullOrEmpty(uri.DnsSafeHost))
            {
                host = uri.DnsSafeHost;
                port = uri.Port;
            }
            using (TcpClient client = new TcpClient(host, port))
            using (SslStream sslStream = new SslStream(client.GetStream(), true, callback))
            {
                sslStream.ReadTimeout = timeout;

                // The host from the address doubles as the target host name for SNI and certificate checks. No
                // client certificates are offered, and revocation is not checked. Certificate
                // acceptance is decided by the callback passed in.
                await sslStream.AuthenticateAsClientAsync(host, new System.Security.Cryptography.X509Certificates.X509Certificate2Collection(), protocol, false);
            }
        }
    }
}
