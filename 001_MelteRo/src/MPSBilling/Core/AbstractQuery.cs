using System;
using EapNetworkLib;

namespace MPSBilling.Core
{
	/// <summary>
	/// An abstract class that sets up SNMP Get and SNMP Get Next queries.
	/// </summary>
	public abstract class AbstractQuery : IQuery
	{
		/// <summary>
		/// Subclasses supply the raw GET NEXT result as signed bytes, matching ValueBytes.
		/// </summary>
		public abstract sbyte[] ReadGetNextBytes();
		public abstract string ReadNext();
		public abstract string Read();
		public abstract sbyte[] ReadBytes();
		public abstract string DebugString();
		public abstract int GetQueryTimeoutMillis();

		/// <summary>
		/// SnmpSetting
		/// </summary>
		protected SnmpSetting SnmpSetting = new SnmpSetting();

		protected DeviceAddress DeviceAddress;

		/// <summary>
		/// The Ex3Port of the query
		/// </summary>
		protected internal int Ex3Port;

		protected internal string RequestedOid;

		protected internal string Value;

		protected internal sbyte [] ValueBytes;

		/// <summary>
		/// SNMP OID set to retrieve
		/// </summary>
		protected string ReturnedSnmpOid;

		/// <summary>
		/// String holding the value returned by SNMP GET/GET NEXT
		/// </summary>
		protected string ReturnedSnmpValue;

		/// <summary>
		/// The type of value returned by the set of SNMP OID'S
		/// </summary>
		protected SnmpOidType ReturnedSnmpType;

		/// <summary>
		/// The bytes of the value returned by the SNMP GET/GET NEXT
		/// </summary>
		protected sbyte[] ReturnedSnmpValueBytes;

		/// <summary>
		/// The requested return value type.
		/// </summary>
		protected int RmType;

		/// <summary>
		/// The default snmp call timeout value in milliseconds.
		/// </summary>
		protected int QueryTimeoutMillis = 2000;

		/// <summary>
		/// Copies each credential field into the passed setting's DeviceCredentials, so the
		/// caller's SnmpSetting object is changed, not a new one.
		/// </summary>
		protected AbstractQuery (int requestedReturnValueType, int ex3Port, SnmpSetting snmpSetting, NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
		{
			this.SnmpSetting = snmpSetting;
			this.SnmpSetting.DeviceCredentials.SnmpReadCommunityName = credentials.SnmpReadCommunityName;
			this.SnmpSetting.DeviceCredentials.SnmpReadWriteCommunityName = credentials.SnmpReadWriteCommunityName;
			this.SnmpSetting.DeviceCredentials.SnmpV3Username = credentials.SnmpV3Username;
			this.SnmpSetting.DeviceCredentials.SnmpV3PrivacyProtocol = credentials.SnmpV3PrivacyProtocol;
			this.SnmpSetting.DeviceCredentials.SnmpV3PrivacyPassword = credentials.SnmpV3PrivacyPassword;
			this.SnmpSetting.DeviceCredentials.SnmpV3AuthenticationProtocol = credentials.SnmpV3AuthenticationProtocol;
			this.SnmpSetting.DeviceCredentials.SnmpV3AuthenticationPassword = credentials.SnmpV3AuthenticationPassword;
			this.DeviceAddress = deviceAddress;
			// Any SNMPv3 credential switches the version to 3; otherwise the version already on
			// the setting stays as it is.
			if (this.SnmpSetting.DeviceCredentials.HasSnmpV3Credentials)
				this.SnmpSetting.Version = SnmpVersionType.version3;
			// The OID is read from the setting once here, so later changes to SnmpSetting.Oid do
			// not change RequestedOid.
			this.RequestedOid = this.SnmpSetting.Oid;
			this.RmType = requestedReturnValueType;
			this.Ex3Port = ex3Port;
			// Replaces the 2000 ms default with the setting's timeout.
			this.QueryTimeoutMillis = snmpSetting.Timeout.TimeoutMillis;
		}

	}
}
