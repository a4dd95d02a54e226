namespace MelteRo.Steps
{
    using System;
    using MelteRo.Pipes;
    using EapNetworkLib;

    /// <summary>
    /// The PipelineStepVerifySCNUsingSnmpSet provides a method to determine whether the device's current SNMP community name matches the provided value.
    /// There is no SNMP OID for determining the device's SCN, and the device doesn't appear to implement our EIO community name ID, per the EIO SNMP Interface Specification.
    /// To determine the device's SCN this pipeline step does an SNMP set to an OID that requires read/write access, writing back the value the OID holds.
    /// This step must be added after all other pipeline steps, since only one PDU v1 read/write versus read/read access occurs simultaneously.
    /// The SET uses the OID"1.3.6.1.2.1.1.4.0", since it is supported by all devices.
    /// </summary>
    internal class PipelineStepVerifySCNUsingSnmpSet : PipelineStep
    {
        #region Variables

        private string error = string.Empty;
        private INetworkManagerSnmp snmpManager;
        #endregion
        internal INetworkManagerSnmp SnmpManager
        {
            private get { return this.snmpManager ?? NetworkManager.Instance; }

            set { this.snmpManager = value; }
        }

        /// <summary>
        /// Executes the Step.
        /// </summary>
        /// <param name="stepResult">Output parameter for the step results.</param>
        /// <returns>>Returns true if the step succeeded.  Returns false if the stp failed.</returns>
        protected override bool Execute(out object stepResult)
        {
            // A standard system OID, chosen because every device supports it; a set on it needs
            // read/write access.
            const string OID = "1.3.6.1.2.1.1.4.0";
            string value;
            string setMatchValue;
            const string OIDTYPE = "OctetString";

            // retrieve snmpv1v2 community name from the realm
            NetLibDeviceCredentials netLibCredentials = null;
            object matchValueObject;
            Pipeline.Parameters.TryGetValue("matchValue", out matchValueObject);
            // A missing matchValue means the community name "public" is tried.
            string snmpPasswordV1V2 = matchValueObject == null ? "public" : matchValueObject as string;

            // override the default credentials with credentials in the pipeline step
            netLibCredentials = new NetLibDeviceCredentials();
            try
            {
                netLibCredentials.SnmpV1V2ReadWriteReadStatus = NetLibDeviceCredentials.NetLibCredentialStatus.Reading;
                netLibCredentials.SnmpReadWriteCommunityName = snmpPasswordV1V2;

                // The current value is written back, so the device keeps its contact. Success of
                // this write proves that the community name has write access on the device.
                value = this.SnmpManager.GetSnmpValue(Pipeline, OID, OIDTYPE, netLibCredentials);
                this.SnmpManager.SetSnmpValue(Pipeline, OID, OIDTYPE, value, netLibCredentials);

                // write the oid to flash.  Only neccesary for V1 since we're not caching that OID.
                DeviceAddress snmpDeviceAddress = new DeviceAddress() { HostAddress = Pipeline.Access.Address };

                // Pushes the cached write to the device at once, so that a wrong community name
                // produces its timeout inside this try.
                this.SnmpManager.SnmpWriteBackCache(snmpDeviceAddress);

                setMatchValue = "SET_Match";
                PipelineStep.Log.DebugFormat("PipelineStep #{0} VerifySCNUsingSnmpSet succeeded for OID {1}.", Pipeline.ExecuteNextOrderNumber, OID);
            }
            catch (EapNetworkTimeoutException)
            {
                // A timeout is read as a community-name mismatch, not as a failure, and the step
                // still succeeds.
                setMatchValue = "SET_NoMatch";
            }
            catch (Exception ex)
            {
                stepResult = string.Empty;
                this.AddResultDetails(string.Format("PipelineStep {0}: VerifySCNUsingSnmpSet failed", Pipeline.ExecuteNextOrderNumber, ex));
                return false;
            }

            stepResult = setMatchValue;
            return true;
        }
    }
}
