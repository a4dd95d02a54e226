// Stand-in for the Zebra link-OS SDK's Zebra.Sdk.Comm.TcpConnection, which no registry serves: a plain TCP
// connection to the printer's raw port.
using System;
using System.IO;
using System.Net.Sockets;

namespace Zebra.Sdk.Comm
{
    /// <summary>A connection to a printer's TCP port (9100 takes ZPL and SGD commands).</summary>
    public class TcpConnection : Connection
    {
        public const int DEFAULT_ZPL_TCP_PORT = 9100;

        private TcpClient client;

        /// <summary>
        /// The environment variable ZEBRA_ZPL_PORT, when set, is used in place of port 9100, so that a printer
        /// stand-in or a test can listen on a free port.
        /// </summary>
        public TcpConnection(string address, int port)
        {
            Address = address;
            PortNumber = port == DEFAULT_ZPL_TCP_PORT && int.TryParse(Environment.GetEnvironmentVariable("ZEBRA_ZPL_PORT"), out int moved) ? moved : port;
        }

        private string Address { get; }

        private int PortNumber { get; }

        protected override Stream OpenStream()
        {
            client = new TcpClient();
            client.Connect(Address, PortNumber);
            return client.GetStream();
        }

        protected override bool WaitForData(int milliseconds)
        {
            return client.Client.Poll(milliseconds * 1000, SelectMode.SelectRead);
        }

        protected override void CloseConnection()
        {
            client?.Close();
            client = null;
        }
    }
}
