// Stand-in for NetToolWorks.Snmp.Management: receives SNMP traps, notifications and informs on UDP end points.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace NetToolWorks.Snmp.Management
{
    /// <summary>
    /// Listens on the end points in PortBindings. SNMPv1 traps raise Trap, SNMPv2-Trap PDUs (v2c or v3) raise Notify,
    /// v1/v2c inform requests are acknowledged and raise Inform; for SNMPv3 messages NotificationUser is asked for the user.
    /// </summary>
    public class TrapListener : IDisposable
    {
        private readonly Dictionary<IPEndPoint, UdpClient> sockets = new Dictionary<IPEndPoint, UdpClient>();

        public TrapListener()
        {
            this.PortBindings = new PortBindingCollection(this);
        }

        public event TrapHandler Trap;

        public event NotificationHandler Notify;

        public event InformHandler Inform;

        public event BadMessageHandler BadMessage;

        public event TrapListenerNetworkErrorHandler NetworkError;

        public event NotificationUserHandler NotificationUser;

        public PortBindingCollection PortBindings { get; }

        public void Dispose()
        {
            this.PortBindings.Clear();
        }

        internal void Start(IPEndPoint endPoint)
        {
            var client = new UdpClient(endPoint);
            lock (this.sockets)
            {
                this.sockets[endPoint] = client;
            }

            new Thread(() => this.Listen(endPoint, client)) { IsBackground = true, Name = "TrapListener " + endPoint }.Start();
        }

        internal void Stop(IPEndPoint endPoint)
        {
            UdpClient client;
            lock (this.sockets)
            {
                if (!this.sockets.TryGetValue(endPoint, out client))
                {
                    return;
                }

                this.sockets.Remove(endPoint);
            }

            client.Close();
        }

        private void Listen(IPEndPoint endPoint, UdpClient client)
        {
            while (true)
            {
                byte[] data;
                IPEndPoint from = null;
                try
                {
                    data = client.Receive(ref from);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException e)
                {
                    lock (this.sockets)
                    {
                        if (!this.sockets.ContainsValue(client))
                        {
                            return;
                        }
                    }

                    this.NetworkError?.Invoke(this, new TrapListenerNetworkErrorArgs(e));
                    continue;
                }

                try
                {
                    this.Handle(client, from, data);
                }
                catch (SnmpException e)
                {
                    this.BadMessage?.Invoke(this, new BadMessageEventArgs(from.Address.ToString(), e));
                }
            }
        }

        private void Handle(UdpClient client, IPEndPoint from, byte[] data)
        {
            string address = from.Address.ToString();
            SnmpProtocolBase message;
            string community = null;
            switch (SnmpProtocolBase.PeekVersion(data))
            {
                case 0:
                    var v1 = new SnmpVersion1();
                    v1.Decode(data);
                    message = v1;
                    community = v1.Community;
                    break;
                case 1:
                    var v2 = new SnmpVersion2C();
                    v2.Decode(data);
                    message = v2;
                    community = v2.Community;
                    break;
                case 3:
                    var v3 = new SnmpVersion3();
                    v3.Decode(data, (engineId, username) =>
                    {
                        var args = new NotificationUserEventArgs();
                        this.NotificationUser?.Invoke(this, args);
                        return args.User;
                    });
                    message = v3;
                    break;
                default:
                    throw new SnmpException("Unsupported SNMP version in a received notification.");
            }

            switch (message.PDU.Type)
            {
                case PduType.Trap:
                    this.Trap?.Invoke(this, new TrapEventArgs(address, from.Port, (TrapPdu)message.PDU));
                    break;
                case PduType.V2Trap:
                    this.Notify?.Invoke(this, new NotificationEventArgs(address, from.Port, message.PDU));
                    break;
                case PduType.Inform:
                    if (community != null)
                    {
                        // Acknowledge with a response carrying the same request id and bindings (RFC 3416 4.2.7).
                        var response = new ResponsePdu { RequestID = message.PDU.RequestID, Variables = message.PDU.Variables };
                        byte[] answer = new SnmpVersion2C { Community = community, PDU = response }.Encode();
                        client.Send(answer, answer.Length, from);
                    }

                    this.Inform?.Invoke(this, new InformEventArgs(address, from.Port, message.PDU));
                    break;
                default:
                    throw new SnmpException("Received a " + message.PDU.Type + " PDU where a notification was expected.");
            }
        }
    }
}
