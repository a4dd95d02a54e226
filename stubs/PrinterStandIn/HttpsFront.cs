// Stands in for a printer's HTTPS side (its embedded web server on 443): TLS on 127.0.0.1 with a self-signed
// certificate made by Debian's openssl at start, each connection's bytes passed on to the stand-in's plain HTTP side
// and its answers back, so a resource answers the same over HTTPS as over HTTP.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace PrinterStandIn
{
    public sealed class HttpsFront : IDisposable
    {
        private readonly TcpListener listener;
        private readonly int httpPort;
        private readonly X509Certificate2 certificate;

        public HttpsFront(int port, int httpPort, string folder)
        {
            this.httpPort = httpPort;
            string key = Path.Combine(folder, "https.key"), cert = Path.Combine(folder, "https.crt"), pfx = Path.Combine(folder, "https.pfx");
            Run($"req -x509 -newkey rsa:2048 -nodes -keyout {key} -out {cert} -subj /CN=127.0.0.1 -days 30");
            Run($"pkcs12 -export -inkey {key} -in {cert} -out {pfx} -passout pass: -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
            certificate = new X509Certificate2(pfx, string.Empty);
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Listen) { IsBackground = true, Name = "PrinterStandIn HTTPS" }.Start();
        }

        public int Port { get; }

        public void Dispose()
        {
            listener.Stop();
        }

        private static void Run(string arguments)
        {
            using (var openssl = Process.Start(new ProcessStartInfo("openssl", arguments) { UseShellExecute = false, RedirectStandardError = true }))
            {
                string error = openssl.StandardError.ReadToEnd();
                openssl.WaitForExit();
                if (openssl.ExitCode != 0)
                {
                    throw new InvalidOperationException("openssl " + arguments + ": " + error);
                }
            }
        }

        private void Listen()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }

                Task.Run(() => Pass(client));
            }
        }

        private void Pass(TcpClient client)
        {
            try
            {
                using (client)
                using (var tls = new SslStream(client.GetStream()))
                using (var http = new TcpClient("127.0.0.1", httpPort))
                {
                    tls.AuthenticateAsServer(certificate);
                    var plain = http.GetStream();
                    var answers = Task.Run(() => plain.CopyTo(tls));
                    tls.CopyTo(plain);
                    http.Client.Shutdown(SocketShutdown.Send);
                    answers.Wait();
                }
            }
            catch (Exception)
            {
                // the connection ends
            }
        }
    }
}
