using System;
using System.Globalization;
using System.IO;
using System.Net;
using IXVEVO.Ralvidor.CommunicationLibrary.Utility;
using NetToolWorks.Snmp.Management;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter
{
    internal class NtwManagerFactory : INtwManagerFactory
    {
        /// <summary>
        /// One tracer is shared by all instances.
        /// </summary>
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(NtwManagerFactory));

        /// <summary>
        /// The handlers are attached to static events and never detached, so each new factory adds
        /// another pair and each error is logged once per factory created.
        /// </summary>
        public NtwManagerFactory()
        {
            ManagerFactory.DecodeError += ManagerFactoryDecodeError;
            ManagerFactory.Error += ManagerFactoryError;
        }
        /// <summary>
        /// Only the address family of the local end point is used; its address and port are not
        /// bound.
        /// </summary>
        public ISnmpProtocolManager GetVersion1Manager(string community, IPEndPoint localEndPoint)
        {
            return new NtwSnmpV1Manager(new SnmpUdpV1Manager(community, new UdpClientWrapper(localEndPoint.AddressFamily)));
        }

        public ISnmpProtocolManager GetVersion2CManager(string community, IPEndPoint localEndPoint)
        {
            return new NtwSnmpV2CManager(new SnmpUdpV2CManager(community, new UdpClientWrapper(localEndPoint.AddressFamily)));
        }

        public ISnmpProtocolManager GetVersion3Manager(SnmpV3Credential v3Credential, IPEndPoint localEndPoint)
        {
            // The credential is required; the end point is dereferenced without a check.
            Guard.ArgumentNotNull(v3Credential, "v3Credential");

            return new NtwSnmpV3Manager(new SnmpUdpV3Manager(
                v3Credential.UserName,
                v3Credential.AuthenticationPassphrase,
                SnmpV3PassphraseAlgorithmConverter.ToNtwSnmpAuthenticationAlgorithm(v3Credential.AuthenticationAlgorithm),
                v3Credential.PrivacyPassphrase,
                SnmpV3PassphraseAlgorithmConverter.ToNtwSnmpPrivacyAlgorithm(v3Credential.PrivacyAlgorithm),
                new NetToolWorks.Snmp.SnmpContextInformation()
                {
                    EngineID = null,
                    Name = v3Credential.Context
                },
                new UdpClientWrapper(localEndPoint.AddressFamily)));
        }

        /// <summary>
        /// Logs a warning for bytes the underlying library could not decode.
        /// </summary>
        private void ManagerFactoryDecodeError(object sender, NetToolWorks.Snmp.DecodeErrorEventArgs eventArgs)
        {
            Exception decodeException = eventArgs.GetException();
            IPEndPoint endpoint = eventArgs.LocalEndPoint;

            // Only the size of the undecodable data is logged, as the raw bytes may carry community strings
            string dataLength = eventArgs.Data != null ? eventArgs.Data.Length.ToString(CultureInfo.InvariantCulture) : string.Empty;

            Tracer.WarningMsg(string.Format("msg=Failed to decode bytes into an SNMP object, endpoint_address: {0}{1}",
                endpoint.Address,
                string.IsNullOrEmpty(dataLength) ? "" : "data_length=" + dataLength), decodeException);
        }

        private void ManagerFactoryError(object sender, ErrorEventArgs eventArgs)
        {
            Exception ex = eventArgs.GetException();
            Tracer.WarningMsg("ManagerFactory error", ex);
        }
    }
}
