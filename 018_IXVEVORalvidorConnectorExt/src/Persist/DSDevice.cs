/*
 * Holds one stored device record for the connector: the cached device data from the base class
 * plus credential sets, last-good markers, lost-device state and an addressing choice. The two
 * copying constructors pass the credentials they set through CopyCredentials, so the new record
 * does not share those credential objects with its source. ResetLastGood clears the last-good
 * state in one step. ResolutionAddressing narrows the stored addressing to the method chosen in
 * ResolutionAddressMethod.
 */
using System;
using System.Net;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Connector.Ext.Credentials;
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;


namespace IXVEVO.Ralvidor.Connector.Ext.Persist
{
    public class DSDevice : CacheDevice
    {
        public DSDevice()
        {
            // Starts all three last-good store markers at None, the same state ResetLastGood
            // returns them to.
            LastGoodCredStore = DSCredentialsType.None;
            LastGoodSnmpCredStore = DSCredentialsType.None;
            LastGoodAdminCredStore = DSCredentialsType.None;
        }

        /// <summary>
        /// Typically used for testing only; does not populate all attributes
        /// </summary>
        /// <NOTE>
        /// Can not return null, null does not represent a valid value as used in encompassing APIs
        /// </NOTE>
        /// <param name="device"></param>
        public DSDevice(CacheDevice device) : base(device)
        {
            if (device != null)
            {
                // Only the device credentials are set here, as a deep copy. Stored-record values
                // such as Id and the cloud, local and last-good credentials stay at their
                // defaults, and the store markers are reset.
                DeviceCredentials = CopyCredentials(device.DeviceCredentials);
                LastGoodCredStore = DSCredentialsType.None;
                LastGoodSnmpCredStore = DSCredentialsType.None;
                LastGoodAdminCredStore = DSCredentialsType.None;
            }
        }

        public DSDevice(DSDevice dsDevice) : base(dsDevice)
        {
            if (dsDevice != null)
            {
                // Each credential set goes through CopyCredentials, so editing the new record's
                // credentials leaves the source's intact; the remaining values are assigned
                // directly from the source.
                CloudCredentials = CopyCredentials(dsDevice.CloudCredentials);
                DeviceCredentials = CopyCredentials(dsDevice.DeviceCredentials);
                Id = dsDevice.Id;
                IntrinsicAttribute = dsDevice.IntrinsicAttribute;
                LocalCredentials = CopyCredentials(dsDevice.LocalCredentials);
                LastGoodCredentials = CopyCredentials(dsDevice.LastGoodCredentials);
                InsertTime = dsDevice.InsertTime;
                UpdateTime = dsDevice.UpdateTime;
                LastGoodCrossPoolCredentials = CopyCredentials(dsDevice.LastGoodCrossPoolCredentials);
                DisableCloudCredentialSync = dsDevice.DisableCloudCredentialSync;
                Reboot = dsDevice.Reboot;
                P9100Enabled = dsDevice.P9100Enabled;
                RFUEnabled = dsDevice.RFUEnabled;
                LostDeviceStartTime = dsDevice.LostDeviceStartTime;
                IsLost = dsDevice.IsLost;
                BitronicsId = dsDevice.BitronicsId;
                SdaDeviceId = dsDevice.SdaDeviceId;
                SdaProtocols = dsDevice.SdaProtocols;
                SdaModel = dsDevice.SdaModel;
                // The last-good store markers are carried over here rather than reset to None as
                // in the other constructors.
                LastGoodCredStore = dsDevice.LastGoodCredStore;
                LastGoodAdminCredStore = dsDevice.LastGoodAdminCredStore;
                LastGoodSnmpCredStore = dsDevice.LastGoodSnmpCredStore;
                ResolutionAddressMethod = dsDevice.ResolutionAddressMethod;
            }
        }
        public DSDevice(DeviceIdentifier identifier, DiscoveredDevice discoveredDevice) : base(identifier, discoveredDevice)
        {
        }

        /// <summary>
        /// Document ids that stand for no device: the connector's local credentials for every
        /// device and the cloud's global credentials (CredentialsHelper reads them as -1 and -2).
        /// Stored devices start at 1.
        /// </summary>
        public const int DeviceDocIdLocal = -1;
        public const int DeviceDocIdGlobal = -2;

        /// <summary>
        /// The stored OCV status as the enum; text that does not parse gives Unknown.
        /// </summary>
        public IXVEVO.Ralvidor.Common.Api.Proxy.OcvStatus GetOcvStatus()
        {
            // Enum.TryParse is case-sensitive here, so a differently cased name gives Unknown, as
            // does null; numeric text such as "7" parses even when no member has that value.
            IXVEVO.Ralvidor.Common.Api.Proxy.OcvStatus status;
            return System.Enum.TryParse(OcvStatus, out status) ? status : IXVEVO.Ralvidor.Common.Api.Proxy.OcvStatus.Unknown;
        }

        public DeviceCredentials CloudCredentials {get;set;}
        public int Id { get; set; }
        public DeviceIntrinsicAttribute IntrinsicAttribute { get;set; }
        public DeviceCredentials LocalCredentials { get;set; }
        public DeviceCredentials LastGoodCredentials { get; set; }
        public DeviceCredentials LastGoodCrossPoolCredentials { get; set; }
        public DeviceMonitorWork Reboot { get; set; }
        public DateTime? InsertTime { get; set; }
        public DateTime? UpdateTime { get; set; }
        public string P9100Enabled { get; set; }
        public string RFUEnabled { get; set; }
        public DateTime? LostDeviceStartTime { get; set; }
        public bool IsLost { get; set; }
        public bool DisableCloudCredentialSync { get; set; }
        public string SdaDeviceId { get; set; }
        public string BitronicsId { get; set; }
        public string SdaProtocols { get; set; }
        /// <summary>
        /// Cleared to None by ResetLastGood, together with the other two store markers and both
        /// last-good credential sets; the DSDevice copy constructor carries all three over.
        /// </summary>
        public DSCredentialsType LastGoodCredStore { get; set; }
        public DSCredentialsType LastGoodSnmpCredStore { get; set; }
        public DSCredentialsType LastGoodAdminCredStore { get; set; }
        /// <summary>
        /// Chooses which single address field ResolutionAddressing exposes; values other than
        /// IPAddress, HostName and IPv6Address expose the whole Addressing.
        /// </summary>
        public AddressingMethod ResolutionAddressMethod { get; set; }

        public string SdaModel { get; set; }

        /// <summary>
        /// Builds a fresh Addressing holding only the field named by ResolutionAddressMethod,
        /// leaving the other fields of the result at their defaults. For example, with HostName
        /// selected and Addressing holding both an IP address and a host name, the result carries
        /// just the host name. A null Addressing is returned as null, and the default case hands
        /// back the stored object itself rather than a new one.
        /// </summary>
        public Addressing ResolutionAddressing
        {
            get
            {
                if (Addressing == null)
                {
                    return Addressing;
                }

                switch (ResolutionAddressMethod)
                {
                    case AddressingMethod.IPAddress:
                        return new Addressing() { IPAddress = Addressing.IPAddress };
                    case AddressingMethod.HostName:
                        return new Addressing() { HostName = Addressing.HostName };
                    case AddressingMethod.IPv6Address:
                        return new Addressing() { IPv6Address = Addressing.IPv6Address };
                    default:
                        return Addressing;
                }
            }
        }

        /// <summary>
        /// Clears every last-good marker and both last-good credential sets, and leaves the cloud,
        /// local and device credentials untouched.
        /// </summary>
        public void ResetLastGood()
        {
            LastGoodCredStore = DSCredentialsType.None;
            LastGoodAdminCredStore = DSCredentialsType.None;
            LastGoodSnmpCredStore = DSCredentialsType.None;
            LastGoodCrossPoolCredentials = null;
            LastGoodCredentials = null;
        }

        /// <summary>
        /// Makes a deep copy of a credential set. Each of the Admin, SnmpV1V2Read,
        /// SnmpV1V2ReadWrite and SnmpV3 parts is rebuilt as a new object only when it is present in
        /// the source, so a missing part stays null in the copy. Fields are assigned one by one,
        /// and a null source field is skipped, leaving whatever value the new object starts with.
        /// Null input gives null.
        /// </summary>
        public static DeviceCredentials CopyCredentials(DeviceCredentials deviceCredentials)
        {
            if (deviceCredentials == null)
            {
                return null;
            }

            var copy = new DeviceCredentials();
            if (deviceCredentials.Admin != null)
            {
                copy.Admin = new AdminCredentials();
                if (deviceCredentials.Admin.UserName != null)
                {
                    copy.Admin.UserName = deviceCredentials.Admin.UserName;
                }

                if (deviceCredentials.Admin.Password != null)
                {
                    copy.Admin.Password = deviceCredentials.Admin.Password;
                }
            }

            if (deviceCredentials.SnmpV1V2Read != null)
            {
                copy.SnmpV1V2Read = new SnmpV1V2Read();
                if (deviceCredentials.SnmpV1V2Read.Password != null)
                {
                    copy.SnmpV1V2Read.Password = deviceCredentials.SnmpV1V2Read.Password;
                }
            }

            if (deviceCredentials.SnmpV1V2ReadWrite != null)
            {
                copy.SnmpV1V2ReadWrite = new SnmpV1V2ReadWrite();
                if (deviceCredentials.SnmpV1V2ReadWrite.Password != null)
                {
                    copy.SnmpV1V2ReadWrite.Password = deviceCredentials.SnmpV1V2ReadWrite.Password;
                }
            }

            if (deviceCredentials.SnmpV3 != null)
            {
                copy.SnmpV3 = new SnmpV3();
                if (deviceCredentials.SnmpV3.AuthenticationPassword != null)
                {
                    copy.SnmpV3.AuthenticationPassword = deviceCredentials.SnmpV3.AuthenticationPassword;
                }

                if (deviceCredentials.SnmpV3.AuthenticationProtocol != null)
                {
                    copy.SnmpV3.AuthenticationProtocol = deviceCredentials.SnmpV3.AuthenticationProtocol;
                }

                if (deviceCredentials.SnmpV3.Context != null)
                {
                    copy.SnmpV3.Context = deviceCredentials.SnmpV3.Context;
                }

                if (deviceCredentials.SnmpV3.PrivacyPassword != null)
                {
                    copy.SnmpV3.PrivacyPassword = deviceCredentials.SnmpV3.PrivacyPassword;
                }

                if (deviceCredentials.SnmpV3.PrivacyProtocol != null)
                {
                    copy.SnmpV3.PrivacyProtocol = deviceCredentials.SnmpV3.PrivacyProtocol;
                }

                if (deviceCredentials.SnmpV3.UserName != null)
                {
                    copy.SnmpV3.UserName = deviceCredentials.SnmpV3.UserName;
                }
            }

            return copy;
        }
        
    }
}
