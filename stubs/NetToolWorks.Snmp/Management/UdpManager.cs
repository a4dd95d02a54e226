// Stand-in for NetToolWorks.Snmp.Management: the managers ManagerFactory hands out (SNMPv1, v2c, v3 over UDP).
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;

namespace NetToolWorks.Snmp.Management
{
    /// <summary>
    /// A manager for one SNMP version: v1/v2c by community, v3 by USM user with engine discovery.
    /// </summary>
    internal sealed class UdpManager : IManager
    {
        private const int DefaultPort = 161;
        private const string NotInTimeWindows = "1.3.6.1.6.3.15.1.1.2.0";

        private readonly int version;
        private readonly string community;
        private readonly SnmpUser user;
        private readonly SnmpContextInformation context;
        private readonly SnmpTransport transport;
        private readonly ConcurrentDictionary<string, Tuple<SnmpAuthoritiveEngineInformation, DateTime>> engines =
            new ConcurrentDictionary<string, Tuple<SnmpAuthoritiveEngineInformation, DateTime>>();

        /// <summary>An SNMPv1 (version 0) or SNMPv2c (version 1) manager.</summary>
        internal UdpManager(int version, string community, IPEndPoint localEndPoint)
        {
            this.version = version;
            this.community = community;
            this.transport = new SnmpTransport(localEndPoint);
        }

        /// <summary>An SNMPv3 manager.</summary>
        internal UdpManager(SnmpUser user, SnmpContextInformation context, IPEndPoint localEndPoint)
        {
            this.version = 3;
            this.user = user;
            this.context = context ?? new SnmpContextInformation();
            this.transport = new SnmpTransport(localEndPoint);
        }

        public SnmpVariableCollection Get(string host, string oid, int timeout)
        {
            return this.Get(host, DefaultPort, new[] { oid }, timeout);
        }

        public SnmpVariableCollection Get(string host, string[] oids, int timeout)
        {
            return this.Get(host, DefaultPort, oids, timeout);
        }

        public SnmpVariableCollection Get(string host, int port, string[] oids, int timeout)
        {
            return this.Request(host, port, WithNulls(new GetPdu(), oids), timeout);
        }

        public SnmpVariableCollection GetNext(string host, string oid, int timeout)
        {
            return this.GetNext(host, DefaultPort, new[] { oid }, timeout);
        }

        public SnmpVariableCollection GetNext(string host, int port, string[] oids, int timeout)
        {
            return this.Request(host, port, WithNulls(new GetNextPdu(), oids), timeout);
        }

        public SnmpVariableCollection Set(string host, SnmpVariableCollection variables, int timeout)
        {
            return this.Request(host, DefaultPort, new SetPdu { Variables = variables }, timeout);
        }

        public void Dispose()
        {
            this.transport.Dispose();
        }

        public override string ToString()
        {
            return this.version == 3 ? "SNMPv3 manager" : this.version == 1 ? "SNMPv2c manager" : "SNMPv1 manager";
        }

        private static CommonPduBase WithNulls(CommonPduBase pdu, string[] oids)
        {
            foreach (string oid in oids)
            {
                pdu.Variables.Add(new SnmpNullVariable(oid));
            }

            return pdu;
        }

        private SnmpVariableCollection Request(string host, int port, CommonPduBase pdu, int timeout)
        {
            IPEndPoint remote = this.transport.Resolve(host, port);
            pdu.RequestID = SnmpTransport.NextRequestId();
            SnmpProtocolBase answer = this.version == 3 ? this.RequestV3(remote, pdu, timeout, true) : this.RequestCommunity(remote, pdu, timeout);
            if (answer == null)
            {
                throw new SnmpManagementException("Timeout waiting for a response from " + remote + ".", null);
            }

            if (answer.PDU.Type == PduType.Report)
            {
                throw new SnmpManagementException(
                    answer.PDU.Variables.Aggregate("Report received", (text, v) => text + ", " + v.ObjectIdentifier + "=" + v),
                    answer);
            }

            if (answer.PDU.ErrorStatus != SnmpErrorStatus.NoError)
            {
                throw new SnmpManagementException(string.Format("{0} error at index {1}", answer.PDU.ErrorStatus, answer.PDU.ErrorIndex), answer);
            }

            return answer.PDU.Variables;
        }

        private SnmpProtocolBase RequestCommunity(IPEndPoint remote, CommonPduBase pdu, int timeout)
        {
            byte[] request = this.version == 0
                ? new SnmpVersion1 { Community = this.community, PDU = pdu }.Encode()
                : new SnmpVersion2C { Community = this.community, PDU = pdu }.Encode();
            return this.transport.Exchange<SnmpProtocolBase>(remote, request, timeout, data =>
            {
                SnmpProtocolBase answer = this.version == 0 ? (SnmpProtocolBase)new SnmpVersion1() : new SnmpVersion2C();
                answer.Decode(data);
                return answer.PDU.RequestID == pdu.RequestID ? answer : null;
            });
        }

        private SnmpProtocolBase RequestV3(IPEndPoint remote, CommonPduBase pdu, int timeout, bool mayResynchronise)
        {
            SnmpAuthoritiveEngineInformation engine = this.Engine(remote, timeout);
            var message = new SnmpVersion3 { PDU = pdu };
            message.Header.AuthoritiveEngineInformation = engine;
            message.Header.Context = new SnmpContextInformation { Name = this.context.Name ?? string.Empty, EngineID = this.context.EngineID ?? engine.EngineID };
            message.Header.Username = this.user.Username;
            message.Header.AuthenticationAlgorithm = this.user.AuthenticationAlgorithm;
            message.Header.PrivacyAlgorithm = this.user.PrivacyAlgorithm;
            message.Header.MessageFlags = SnmpMessageFlags.Authentication | SnmpMessageFlags.Privacy | SnmpMessageFlags.Reportable;
            message.Header.MessageID = pdu.RequestID;
            byte[] request = message.Encode(this.user.AuthenticationPassword, this.user.PrivacyPassword);

            SnmpVersion3 answer = this.transport.Exchange(remote, request, timeout, data =>
            {
                message.Decode(data, this.user.AuthenticationPassword, this.user.PrivacyPassword);
                return message.Header.MessageID == pdu.RequestID ? message : null;
            });

            if (answer != null && mayResynchronise && answer.PDU.Type == PduType.Report
                && answer.PDU.Variables.Any(v => v.ObjectIdentifier == NotInTimeWindows))
            {
                // The report carries the agent's current boots and time: take them and send once more.
                this.engines[remote.ToString()] = Tuple.Create(answer.Header.AuthoritiveEngineInformation, DateTime.UtcNow);
                pdu.RequestID = SnmpTransport.NextRequestId();
                return this.RequestV3(remote, pdu, timeout, false);
            }

            return answer;
        }

        /// <summary>The agent's engine information, discovered once and its time advanced by the seconds since.</summary>
        private SnmpAuthoritiveEngineInformation Engine(IPEndPoint remote, int timeout)
        {
            Tuple<SnmpAuthoritiveEngineInformation, DateTime> known;
            if (!this.engines.TryGetValue(remote.ToString(), out known))
            {
                known = Tuple.Create(this.transport.DiscoverEngine(remote, timeout), DateTime.UtcNow);
                this.engines[remote.ToString()] = known;
            }

            return new SnmpAuthoritiveEngineInformation
            {
                EngineID = known.Item1.EngineID,
                Boots = known.Item1.Boots,
                Time = known.Item1.Time + (int)(DateTime.UtcNow - known.Item2).TotalSeconds
            };
        }
    }
}
