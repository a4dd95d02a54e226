/*
 * Holds a per-device snapshot of credential status for SNMP and admin access, in the shape
 * attached to CredentialStateDeviceResponse. The constructor starts both parts as NotAttempted,
 * with source None, an empty location list and the current UTC time, and the SNMP part defaults to
 * SnmpV3. DeviceInfo keeps the device's identity fields and the connector id. SnmpState and
 * AdminState get their shared fields from BaseCredentialState, and SnmpState adds only the SNMP
 * credential type.
 */
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Plugins;
using IXVEVO.Ralvidor.Connector.Ext.Credentials;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    public class CredentialStateInformation
    {
        public CredentialStateInformation(DeviceIdentifier deviceIdentifier, int? connectorId)
        {
            DeviceInfo = new DeviceInfo(deviceIdentifier, connectorId);

            Snmp = new SnmpState()
            {
                SnmpType = CredentialType.SnmpV3,
                Source = DSCredentialsType.None,
                Status = Status.NotAttempted,
                Locations = new List<string>(),
                LastUpdated = DateTime.UtcNow,

            };

            Admin = new AdminState()
            {
                Source = DSCredentialsType.None,
                Status = Status.NotAttempted,
                Locations = new List<string>(),
                LastUpdated = DateTime.UtcNow
            };
        }

        public DeviceInfo DeviceInfo { get; set; }

        public SnmpState Snmp { get; set; }

        public AdminState Admin { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class DeviceInfo
    {
        public DeviceInfo(DeviceIdentifier deviceIdentifier, int? connectorId)
        {
            // A missing identifier or identity gives DeviceId 0, and the model name and serial
            // number are then null.
            DeviceId = deviceIdentifier?.DeviceIdentity?.DeviceId ?? 0;
            ModelName = deviceIdentifier?.DeviceIdentity?.ModelName;
            SerialNumber = deviceIdentifier?.DeviceIdentity?.SerialNumber;
            ConnectorId = connectorId;
        }

        public long DeviceId { get; set; }

        public string ModelName { get; set; }

        public string SerialNumber { get; set; }

        public int? ConnectorId { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class SnmpState : BaseCredentialState
    {
        public CredentialType SnmpType { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class AdminState : BaseCredentialState
    {}

    [ExcludeFromCodeCoverage]
    public class BaseCredentialState
    {
        public Status Status { get; set; }

        public DSCredentialsType Source { get; set; }

        /// <summary>
        /// CredentialStateInformation starts this as an empty list, so fresh state objects carry no
        /// null here.
        /// </summary>
        public IEnumerable<string> Locations { get; set; }

        public DateTime? LastUpdated { get; set; }
    }
}
