// Stand-in for NetToolWorks.Snmp.Management: the UDP exchange and SNMPv3 engine discovery the managers share.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace NetToolWorks.Snmp.Management
{
    /// <summary>
    /// One UDP socket that sends a request and waits for the matching answer.
    /// </summary>
    internal sealed class SnmpTransport : IDisposable
    {
        private static int requestId = new Random().Next(1, int.MaxValue / 2);
        private readonly IPEndPoint localEndPoint;
        private UdpClient client;

        internal SnmpTransport(IPEndPoint localEndPoint)
        {
            this.localEndPoint = localEndPoint ?? new IPEndPoint(IPAddress.Any, 0);
        }

        internal static int NextRequestId()
        {
            return System.Threading.Interlocked.Increment(ref requestId) & int.MaxValue;
        }

        internal static IPEndPoint Resolve(string host, int port, AddressFamily family)
        {
            IPAddress address;
            if (!IPAddress.TryParse(host, out address))
            {
                try
                {
                    address = Dns.GetHostAddresses(host).OrderBy(a => a.AddressFamily == family ? 0 : 1).First();
                }
                catch (Exception e)
                {
                    throw new ResolveException("Cannot resolve host " + host + ".", e);
                }
            }

            return new IPEndPoint(address, port);
        }

        internal IPEndPoint Resolve(string host, int port)
        {
            return Resolve(host, port, this.localEndPoint.AddressFamily);
        }

        /// <summary>Sends the request and returns the first answer from the remote end point that decodes and matches; null on timeout.</summary>
        internal T Exchange<T>(IPEndPoint remote, byte[] request, int timeout, Func<byte[], T> decodeMatching) where T : class
        {
            if (this.client == null)
            {
                this.client = new UdpClient(this.localEndPoint);
            }

            this.client.Send(request, request.Length, remote);
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(timeout);
            while (true)
            {
                int remaining = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                if (remaining <= 0)
                {
                    return null;
                }

                this.client.Client.ReceiveTimeout = remaining;
                byte[] data;
                IPEndPoint from = null;
                try
                {
                    data = this.client.Receive(ref from);
                }
                catch (SocketException e) when (e.SocketErrorCode == SocketError.TimedOut || e.SocketErrorCode == SocketError.WouldBlock)
                {
                    return null;
                }
                catch (SocketException e) when (e.SocketErrorCode == SocketError.ConnectionReset)
                {
                    // An ICMP port-unreachable from an earlier send; keep waiting for the answer.
                    ManagerFactory.OnError(new System.IO.ErrorEventArgs(e));
                    continue;
                }

                if (!from.Address.Equals(remote.Address) || from.Port != remote.Port)
                {
                    continue;
                }

                try
                {
                    T answer = decodeMatching(data);
                    if (answer != null)
                    {
                        return answer;
                    }
                }
                catch (SnmpException e)
                {
                    ManagerFactory.OnDecodeError(new DecodeErrorEventArgs(data, (IPEndPoint)this.client.Client.LocalEndPoint, e));
                }
            }
        }

        /// <summary>Asks the agent for its authoritative engine id, boots and time with an unauthenticated reportable request.</summary>
        internal SnmpAuthoritiveEngineInformation DiscoverEngine(IPEndPoint remote, int timeout)
        {
            int id = NextRequestId();
            var discovery = new SnmpVersion3 { PDU = new GetPdu { RequestID = id } };
            discovery.Header.MessageID = id;
            discovery.Header.MessageFlags = SnmpMessageFlags.Reportable;
            SnmpVersion3 report = this.Exchange(remote, discovery.Encode(), timeout, data =>
            {
                var answer = new SnmpVersion3();
                answer.Decode(data);
                return answer.Header.MessageID == id ? answer : null;
            });
            if (report == null)
            {
                throw new SnmpManagementException("Timeout waiting for the SNMPv3 engine discovery report from " + remote + ".", null);
            }

            return report.Header.AuthoritiveEngineInformation;
        }

        public void Dispose()
        {
            if (this.client != null)
            {
                this.client.Close();
                this.client = null;
            }
        }
    }
}
