using System;
using IXVEVO.Ralvidor.CommunicationLibrary.Snmp;
using IXVEVO.Ralvidor.CommunicationLibrary.Snmp.Composite;
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Snmp
{
    /// <summary>
    /// Builds SnmpGetTest instances from the injected SNMP client, credentials helper and device
    /// store.
    /// </summary>
    public class SnmpGetTestFactory : IDiagnosticTestFactory
    {
        private ICompositeSnmp compositeSnmp;
        private ICredentialsHelper credentialsHelper;

        public SnmpGetTestFactory(ICompositeSnmp compositeSnmp, ICredentialsHelper credentialsHelper, Persist.IDeviceDS deviceDS)
        {
            this.compositeSnmp = compositeSnmp;
            this.credentialsHelper = credentialsHelper;
            this.deviceDS = deviceDS;
        }

        public bool CanCreate(string name)
        {
            // Exact, case-sensitive match; "snmpget" is not recognised.
            return string.Equals(name, "SnmpGet");
        }

        public DeviceDiagnosticTest Create()
        {
            return SnmpGetTest.Create(compositeSnmp, credentialsHelper, deviceDS);
        }

        private Persist.IDeviceDS deviceDS;
    }
}
