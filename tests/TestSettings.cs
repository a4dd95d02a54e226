using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Win32;
using Xunit;

// The tests start real services (snmpd, web hosts, stand-ins) and set process-wide state (console, settings):
// they run one class at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    internal static class TestPorts
    {
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }

    internal static class TestRegistry
    {
        /// <summary>
        /// The client's handlers may still be writing a value on their threads; Mono's registry then refuses to
        /// remove the key's folder until they are done.
        /// </summary>
        public static void DeleteKey(string path)
        {
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    Registry.LocalMachine.DeleteSubKeyTree(path, false);
                    break;
                }
                catch (IOException) when (attempt < 20)
                {
                    Thread.Sleep(100);
                }
            }
        }
    }
}
