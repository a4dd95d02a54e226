// Stands in for the download host of the console client's update packages: serves the files of one
// folder over HTTPS (GET /<file name>) on 127.0.0.1, with a certificate it makes for itself at start
// (CN and subject alternative names 127.0.0.1 and localhost; 127.0.0.1 also as a DNS name, the
// form Mono's TLS compares an address with). The client accepts the host only once
// that certificate is trusted (cert-sync --user <pem>, or a test's validation callback).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace DownloadHostStandIn
{
    public class DownloadHost : IDisposable
    {
        private readonly string folder;
        private readonly TcpListener listener;
        private readonly List<string> requests = new List<string>();

        public DownloadHost(string folder, int port)
        {
            this.folder = Path.GetFullPath(folder);
            Certificate = CreateCertificate();
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public X509Certificate2 Certificate { get; }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>
        /// The paths asked for so far, in order.
        /// </summary>
        public IList<string> Requests
        {
            get
            {
                lock (requests)
                {
                    return requests.ToArray();
                }
            }
        }

        public void Start()
        {
            listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "DownloadHost" }.Start();
        }

        public void Dispose()
        {
            listener.Stop();
        }

        /// <summary>
        /// The certificate in PEM form, as cert-sync reads it.
        /// </summary>
        public string CertificatePem()
        {
            return "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(Certificate.Export(X509ContentType.Cert), Base64FormattingOptions.InsertLineBreaks) + "\n-----END CERTIFICATE-----\n";
        }

        public static X509Certificate2 CreateCertificate()
        {
            var random = new SecureRandom();
            var keyGenerator = new RsaKeyPairGenerator();
            keyGenerator.Init(new KeyGenerationParameters(random, 2048));
            AsymmetricCipherKeyPair keys = keyGenerator.GenerateKeyPair();

            var name = new X509Name("CN=127.0.0.1");
            var generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(BigInteger.ProbablePrime(64, random));
            generator.SetIssuerDN(name);
            generator.SetSubjectDN(name);
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddYears(1));
            generator.SetPublicKey(keys.Public);
            generator.AddExtension(X509Extensions.SubjectAlternativeName, false, new GeneralNames(new[] { new GeneralName(GeneralName.IPAddress, "127.0.0.1"), new GeneralName(GeneralName.DnsName, "127.0.0.1"), new GeneralName(GeneralName.DnsName, "localhost") }));
            Org.BouncyCastle.X509.X509Certificate certificate = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", keys.Private, random));

            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry("host", new AsymmetricKeyEntry(keys.Private), new[] { new X509CertificateEntry(certificate) });
            using (var pfx = new MemoryStream())
            {
                store.Save(pfx, "host".ToCharArray(), random);
                return new X509Certificate2(pfx.ToArray(), "host", X509KeyStorageFlags.Exportable);
            }
        }

        private void Accept()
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

                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var ssl = new SslStream(client.GetStream()))
            {
                try
                {
                    ssl.AuthenticateAsServer(Certificate, false, SslProtocols.Tls12, false);
                    string[] requestLine = ReadLine(ssl).Split(' ');
                    while (ReadLine(ssl).Length > 0)
                    {
                    }

                    string path = requestLine.Length > 1 ? Uri.UnescapeDataString(requestLine[1].Split('?')[0]) : string.Empty;
                    lock (requests)
                    {
                        requests.Add(path);
                    }

                    // Only names of files directly in the folder are served.
                    string file = Path.Combine(folder, Path.GetFileName(path));
                    bool found = requestLine[0] == "GET" && Path.GetFileName(path).Length > 0 && File.Exists(file);
                    byte[] body = found ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes("Not found");
                    byte[] head = Encoding.ASCII.GetBytes((found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") + "\r\nContent-Type: application/octet-stream\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                    ssl.Write(head, 0, head.Length);
                    ssl.Write(body, 0, body.Length);
                    ssl.Flush();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("DownloadHost: " + ex.Message);
                }
            }
        }

        private static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
            {
                if (b != '\r')
                {
                    line.Append((char)b);
                }
            }

            return line.ToString();
        }
    }
}
