using IXVEVO.Ralvidor.Common.Api.Proxy;
using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Connector.Ext.Web
{
    /// <summary>
    /// Credentials to try against one device, grouped by type.
    /// </summary>
    public class DeviceCredentialCollection
    {
        public DeviceCredentialCollection()
        {
            // The default constructor leaves every list empty and non-null, so callers can add
            // items without null checks.
            this.DeviceIdentifier = new DeviceIdentifier();
            this.Admin = new List<AdminCredentials>();
            this.SnmpV1V2Read = new List<SnmpV1V2Read>();
            this.SnmpV1V2ReadWrite = new List<SnmpV1V2ReadWrite>();
            this.SnmpV3 = new List<SnmpV3>();
        }
        /// <summary>
        /// Lists are stored as passed, not copied. Null arguments stay null, and later changes to
        /// the caller's lists show through here.
        /// </summary>
        public DeviceCredentialCollection(DeviceIdentifier deviceIdentifier, bool tryDefaultCredentials, List<AdminCredentials> admin, List<SnmpV1V2Read> read, List<SnmpV1V2ReadWrite> readWrite, List<SnmpV3> v3)
        {
            this.DeviceIdentifier = deviceIdentifier;
            this.TryDefaultCredentials = tryDefaultCredentials;
            this.Admin = admin;
            this.SnmpV1V2Read = read;
            this.SnmpV1V2ReadWrite = readWrite;
            this.SnmpV3 = v3;
        }

        /// <summary>
        /// These properties are set only by a constructor, but the list contents can still change.
        /// </summary>
        public DeviceIdentifier DeviceIdentifier { get; }

        public bool TryDefaultCredentials { get; set; }
        public List<AdminCredentials> Admin { get; }
        public List<SnmpV1V2Read> SnmpV1V2Read { get; }
        public List<SnmpV1V2ReadWrite> SnmpV1V2ReadWrite { get; }
        public List<SnmpV3> SnmpV3 { get; }
    }

    /// <summary>
    /// Holds one response per credential type. Each one starts in the Failed state.
    /// </summary>
    public class DeviceCredentialResponse
    {
        public DeviceCredentialResponse()
        {
            this.AdminCredentialResponse = new AdminCredentialResponse();
            this.ReadCredentialResponse = new ReadCredentialResponse();
            this.ReadWriteCredentialResponse = new ReadWriteCredentialResponse();
            this.V3CredentialResponse = new V3CredentialResponse();
        }

        public AdminCredentialResponse AdminCredentialResponse { get; set; }

        public ReadCredentialResponse ReadCredentialResponse { get; set; }

        public ReadWriteCredentialResponse ReadWriteCredentialResponse { get; set; }

        public V3CredentialResponse V3CredentialResponse { get; set; }
    }

    public class AdminCredentialResponse
    {
        public AdminCredentialResponse()
        {
            // Starts as "Failed", so it reads Failed unless a caller replaces State. Admin stays
            // null until it is set.
            this.State = new State() { Result = "Failed" };
        }

        public State State { get; set; }

        public AdminCredentials Admin { get; set; }
    }

    public class ReadCredentialResponse
    {
        public ReadCredentialResponse()
        {
            // Same default as the admin response. SnmpV1V2Read stays null until it is set.
            this.State = new State() { Result = "Failed" };
        }

        public State State { get; set; }

        public SnmpV1V2Read SnmpV1V2Read { get; set; }

    }

    public class ReadWriteCredentialResponse
    {
        public ReadWriteCredentialResponse()
        {
            this.State = new State() { Result = "Failed" };
        }

        public State State { get; set; }

        public SnmpV1V2ReadWrite SnmpV1V2ReadWrite { get; set; }
    }

    public class V3CredentialResponse
    {
        public V3CredentialResponse()
        {
            this.State = new State() { Result = "Failed" };
        }

        public State State { get; set; }

        public SnmpV3 SnmpV3 { get; set; }
    }
}
