using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;

namespace IXVEVO.Ralvidor.Connector.Ext.Firmware
{
    /// <summary>
    /// Opens raw TCP connections to the printer's print port (9100), over which a PJL firmware job is sent as it is.
    /// The environment variable RAW_PORT, when set, replaces 9100 (as SNMP_PORT and HTTP_PORT do for 161 and 80).
    /// </summary>
    public class PrinterStreamFactory : IPrinterStreamFactory
    {
        public const int PrinterPort = 9100;

        private readonly string address;
        private readonly AddressType addressType;
        private readonly TimeSpan timeout;
        private readonly int port;

        public PrinterStreamFactory(string address, AddressType addressType, TimeSpan timeout)
            : this(address, addressType, timeout, int.TryParse(Environment.GetEnvironmentVariable("RAW_PORT"), out int rawPort) ? rawPort : PrinterPort)
        {
        }

        public PrinterStreamFactory(string address, AddressType addressType, TimeSpan timeout, int port)
        {
            this.address = address;
            this.addressType = addressType;
            this.timeout = timeout;
            this.port = port;
        }

        public int SendBufferSize => 64 * 1024;

        public IPrinterNetworkConnection OpenNetworkConnection()
        {
            return new PrinterNetworkConnection(this.address, this.addressType, this.port, this.timeout);
        }

        /// <summary>
        /// One TCP connection to the printer; each chunk is written whole or fails with the timeout.
        /// </summary>
        private sealed class PrinterNetworkConnection : IPrinterNetworkConnection
        {
            private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("PrinterStreamFactory", typeof(PrinterStreamFactory));
            private readonly string address;
            private readonly AddressType addressType;
            private readonly int port;
            private readonly TimeSpan timeout;
            private TcpClient client;
            private NetworkStream stream;

            public PrinterNetworkConnection(string address, AddressType addressType, int port, TimeSpan timeout)
            {
                this.address = address;
                this.addressType = addressType;
                this.port = port;
                this.timeout = timeout;
            }

            public bool Open()
            {
                try
                {
                    this.client = this.addressType == AddressType.IPv6 ? new TcpClient(AddressFamily.InterNetworkV6) : new TcpClient();
                    this.client.SendTimeout = (int)this.timeout.TotalMilliseconds;
                    if (!this.client.ConnectAsync(this.address, this.port).Wait(this.timeout))
                    {
                        Tracer.WarningMsg("Connecting to {0}:{1} timed out", null, this.address, this.port);
                        this.Close();
                        return false;
                    }

                    this.stream = this.client.GetStream();
                    return true;
                }
                catch (Exception ex)
                {
                    Tracer.WarningMsg("Connecting to {0}:{1} failed: {2}", ex, this.address, this.port, ex.Message);
                    this.Close();
                    return false;
                }
            }

            public async Task<int> SendChunkAsync(byte[] imageBuffer, int bufferSize)
            {
                await this.stream.WriteAsync(imageBuffer, 0, bufferSize);
                return bufferSize;
            }

            public void Close()
            {
                this.stream?.Dispose();
                this.stream = null;
                this.client?.Close();
                this.client = null;
            }

            public void Dispose()
            {
                this.Close();
            }
        }
    }
}
