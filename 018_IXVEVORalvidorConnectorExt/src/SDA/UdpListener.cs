namespace IXVEVO.Ralvidor.Connector.Ext.SDA
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Connector.Base;

    /// <summary>
    /// Answers the pings of USB agent PCs looking for the connector. It binds the first free port
    /// of the UdpPort list and answers each datagram with the port of the external web API, where
    /// the agent then reaches the connector.
    /// </summary>
    public class UdpListener : IUdpListener
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("UdpListener", typeof(UdpListener));

        private readonly ICloudProxyData cloudProxyData;
        private UdpClient udpClient;
        private CancellationTokenSource cancellationTokenSource;

        public UdpListener(ICloudProxyData cloudProxyData)
        {
            Guard.ArgumentNotNull(cloudProxyData, nameof(cloudProxyData));
            this.cloudProxyData = cloudProxyData;
        }

        /// <summary>
        /// The port bound by StartListener; 0 before.
        /// </summary>
        public int Port { get; private set; }

        public bool StartListener()
        {
            var ports = (this.cloudProxyData.UdpPort ?? string.Empty)
                .Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => int.TryParse(p, NumberStyles.Integer, CultureInfo.InvariantCulture, out var port) ? port : -1)
                .Where(p => p >= 0 && p <= IPEndPoint.MaxPort);

            foreach (var port in ports)
            {
                try
                {
                    this.udpClient = new UdpClient(new IPEndPoint(IPAddress.Any, port));
                    this.Port = ((IPEndPoint)this.udpClient.Client.LocalEndPoint).Port;
                    this.cancellationTokenSource = new CancellationTokenSource();
                    Tracer.InfoMsg("UDP listener bound to port {0}", null, this.Port);
                    return true;
                }
                catch (SocketException e)
                {
                    Tracer.InfoMsg("UDP port {0} is not available: {1}", null, port, e.Message);
                }
            }

            Tracer.WarningMsg("No UDP port of the list {0} could be bound.", null, this.cloudProxyData.UdpPort);
            return false;
        }

        public async Task Listen()
        {
            var client = this.udpClient;
            var token = this.cancellationTokenSource?.Token ?? CancellationToken.None;
            while (client != null && !token.IsCancellationRequested)
            {
                UdpReceiveResult received;
                try
                {
                    received = await client.ReceiveAsync();
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                catch (SocketException e)
                {
                    if (token.IsCancellationRequested)
                    {
                        break;
                    }

                    Tracer.WarningMsg("UDP receive failed.", e);
                    continue;
                }

                try
                {
                    Tracer.DebugMsg("UDP ping from {0}", null, received.RemoteEndPoint);
                    var answer = Encoding.UTF8.GetBytes(this.cloudProxyData.WebApiPort ?? string.Empty);
                    await client.SendAsync(answer, answer.Length, received.RemoteEndPoint);
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
                {
                    Tracer.WarningMsg("UDP answer to {0} failed.", e, received.RemoteEndPoint);
                }
            }
        }

        public void StopListener()
        {
            this.cancellationTokenSource?.Cancel();
            this.udpClient?.Close();
            this.udpClient = null;
        }

        public void PerformDispose()
        {
            this.StopListener();
            this.cancellationTokenSource?.Dispose();
            this.cancellationTokenSource = null;
        }
    }
}
