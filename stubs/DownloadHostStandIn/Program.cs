// Stands in for the download host of the console client's update packages: serves a folder over
// HTTPS on 127.0.0.1 until end of input or Ctrl-C, and writes its certificate to
// DownloadHostStandIn.pem in the current folder (trust it with: cert-sync --user DownloadHostStandIn.pem).
// Usage: mono DownloadHostStandIn.exe <folder> [port]  (default 8443)
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;

namespace DownloadHostStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8443;
            if (args.Length < 1 || !Directory.Exists(args[0]) || (args.Length > 1 && !int.TryParse(args[1], out port)))
            {
                Console.Error.WriteLine("usage: DownloadHostStandIn.exe <folder> [port]");
                return 2;
            }

            using (var host = new DownloadHost(args[0], port))
            {
                File.WriteAllText("DownloadHostStandIn.pem", host.CertificatePem());
                host.Start();
                foreach (string file in Directory.GetFiles(args[0]))
                {
                    using (var sha = SHA512.Create())
                    using (FileStream stream = File.OpenRead(file))
                    {
                        Console.WriteLine("https://127.0.0.1:" + host.Port + "/" + Path.GetFileName(file) + " SHA-512 " + BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", string.Empty));
                    }
                }

                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                new Thread(() =>
                {
                    while (Console.ReadLine() != null)
                    {
                    }

                    stop.Set();
                }) { IsBackground = true }.Start();
                stop.Wait();
            }

            return 0;
        }
    }
}
