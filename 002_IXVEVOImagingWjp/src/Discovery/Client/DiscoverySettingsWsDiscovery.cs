/*
 * Holds the WS-Discovery settings: a hop limit (Ttl), how many probes to send, the delay between
 * retransmissions, the receive timeout, and two flags that select the network-connected and
 * PC-connected WS ports. Each value starts from an internal default constant, and the constructors
 * override some of them. Only the full constructor range-checks its arguments, keeping the default
 * for any value out of range. The hops constructor and the property setters store values
 * unchecked. The values round-trip through GetObjectData and the protected serialization
 * constructor by string keys.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Discovery.Client
{
    [Serializable]
    public class DiscoverySettingsWsDiscovery : DiscoverySettings
    {
        /// <summary>
        /// These defaults feed the field initializers and the four-argument constructor; being
        /// internal, other code in the assembly can read them too.
        /// </summary>
        internal const int TTL = 4;
        internal const int NUM_PROBE_TRANSMISSIONS = 3;
        internal const int RETRANSMISSION_DELAY = 50;
        internal const int RECEIVE_TIMEOUT = 5000;
        private int ttl = TTL;
        private int numberProbeTransmissions = NUM_PROBE_TRANSMISSIONS;
        private int retransmissionDelay = RETRANSMISSION_DELAY;
        private int receiveTimeout = RECEIVE_TIMEOUT;
        private bool useNetworkConnectedWSPort = true;
        private bool usePCConnectedWSPort = true;
        private string discoveryMethodName = "WS Discovery";

        public DiscoverySettingsWsDiscovery()
            : base()
        {
        }

        public DiscoverySettingsWsDiscovery(Type managedUnitType)
            : base(managedUnitType)
        {
        }

        public DiscoverySettingsWsDiscovery(Type managedUnitType, int hops)
            : base(managedUnitType)
        {
            // Stored without the 0 to 255 check that the full constructor applies.
            this.ttl = hops;
        }

        public DiscoverySettingsWsDiscovery(Type managedUnitType, int ttl, int numberProbeTransmissions,
            int retransmissionDelay, int receiveTimeout, bool useNetworkConnectedWSPort,
            bool usePCConnectedWSPort)
            : base(managedUnitType)
        {
            // Each check keeps the default instead of throwing. For example, ttl 300 leaves Ttl at
            // 4, and numberProbeTransmissions 0 leaves NumberProbeTransmissions at 3. The 0 to 255
            // limit is the range of one byte.
            if (ttl >= 0 && ttl <= 255)
            {
                this.ttl = ttl;
            }
            if (numberProbeTransmissions > 0)
            {
                this.numberProbeTransmissions = numberProbeTransmissions;
            }
            if (retransmissionDelay >= 0)
            {
                this.retransmissionDelay = retransmissionDelay;
            }
            if (receiveTimeout >= 0)
            {
                this.receiveTimeout = receiveTimeout;
            }
            this.useNetworkConnectedWSPort = useNetworkConnectedWSPort;
            this.usePCConnectedWSPort = usePCConnectedWSPort;
        }

        /// <summary>
        /// Passes the default constants for probe count, retransmission delay and receive timeout,
        /// so only ttl can fall back to its default here.
        /// </summary>
        public DiscoverySettingsWsDiscovery(Type managedUnitType, int ttl, bool useNetworkWSPort,
            bool usePCWSPort)
            : this(managedUnitType, ttl, NUM_PROBE_TRANSMISSIONS, RETRANSMISSION_DELAY, RECEIVE_TIMEOUT, useNetworkWSPort, usePCWSPort)
        {
        }

        protected DiscoverySettingsWsDiscovery(SerializationInfo si, StreamingContext context)
            : base(si, context)
        {
            // Values go through the property setters, so no range check applies; GetInt32 and
            // GetBoolean throw a SerializationException when a key is missing.
            this.Ttl = si.GetInt32("Ttl");
            this.NumberProbeTransmissions = si.GetInt32("NumberProbeTransmissions");
            this.RetransmissionDelay = si.GetInt32("RetransmissionDelay");
            this.ReceiveTimeout = si.GetInt32("ReceiveTimeout");
            this.UseNetworkConnectedWSPort = si.GetBoolean("UseNetworkWSPort");
            this.UsePCConnectedWSPort = si.GetBoolean("UsePCWSPort");
        }

        public override string DiscoveryMethodName
        {
            get { return discoveryMethodName; }
        }

        public int Ttl
        {
            set { ttl = value; }
            get { return ttl; }
        }

        public int NumberProbeTransmissions
        {
            set { numberProbeTransmissions = value; }
            get { return numberProbeTransmissions; }
        }

        public int RetransmissionDelay
        {
            set { retransmissionDelay = value; }
            get { return retransmissionDelay; }
        }

        public int ReceiveTimeout
        {
            set { receiveTimeout = value; }
            get { return receiveTimeout; }
        }

        public bool UseNetworkConnectedWSPort
        {
            set { useNetworkConnectedWSPort = value; }
            get { return useNetworkConnectedWSPort; }
        }

        public bool UsePCConnectedWSPort
        {
            set { usePCConnectedWSPort = value; }
            get { return usePCConnectedWSPort; }
        }


        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Ttl", Ttl);
            info.AddValue("NumberProbeTransmissions", NumberProbeTransmissions);
            info.AddValue("RetransmissionDelay", RetransmissionDelay);
            info.AddValue("ReceiveTimeout", ReceiveTimeout);
            // The boolean keys are "UseNetworkWSPort" and "UsePCWSPort" rather than the property
            // names; the serialization constructor must read the same strings.
            info.AddValue("UseNetworkWSPort", UseNetworkConnectedWSPort);
            info.AddValue("UsePCWSPort", UsePCConnectedWSPort);
        }
    }
}
