namespace IXVEVO.Ralvidor.Connector.Ext.DeviceAnnouncementListener
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// One device announcement. Fields are filled from numeric variable ids, and ValidPacket stays
    /// false until the reader sets it.
    /// </summary>
    public class DevicePacket
    {

        public bool ValidPacket { get; set; }
        public DevicePacket()
        {
            this.ValidPacket = false;
        }

        public PacketHeader Header { get; set; }
        public string ProductName { get; set; }
        public string MacAddress { get; set; }
        public string IpAddress { get; set; }
        public string DeviceSerialNumber { get; set; }
        public string AdminPasswordHash { get; set; }

        private const int PROCUCT_NAME = 1017;
        private const int MAC_ADDRESS = 1025;
        private const int IP_ADDRESS = 1026;
        private const int DEVICE_SERIAL_NUMBER = 1028;
        private const int ADMIN_PASSWORD_HASH = 1110;

        /// <summary>
        /// Unknown ids are ignored. If an id appears twice in the source, the last value read wins;
        /// a null dictionary leaves every field unchanged.
        /// </summary>
        public void SetDeviceVariables(IDictionary<int, string> deviceVariables)
        {
            if (deviceVariables != null)
            {

                foreach (KeyValuePair<int, string> kvp in deviceVariables)
                {
                    switch (kvp.Key)
                    {
                        case PROCUCT_NAME:
                            this.ProductName = kvp.Value;
                            break;
                        case MAC_ADDRESS:
                            this.MacAddress = kvp.Value;
                            break;
                        case IP_ADDRESS:
                            this.IpAddress = kvp.Value;
                            break;
                        case DEVICE_SERIAL_NUMBER:
                            this.DeviceSerialNumber = kvp.Value;
                            break;
                        case ADMIN_PASSWORD_HASH:
                            this.AdminPasswordHash = kvp.Value;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Throws InvalidCastException for a non-DevicePacket, and NullReferenceException if any of
        /// this packet's fields is null. All five fields must be set before comparing or hashing.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj == null) return false;
            DevicePacket dp = (DevicePacket)obj;
            return this.ProductName.Equals(dp.ProductName)
                && this.MacAddress.Equals(dp.MacAddress)
                && this.IpAddress.Equals(dp.IpAddress)
                && this.DeviceSerialNumber.Equals(dp.DeviceSerialNumber)
                && this.AdminPasswordHash.Equals(dp.AdminPasswordHash);
        }

        public override int GetHashCode()
        {
            // The usual 17/23 combination of all five fields. Arithmetic is unchecked by default,
            // so overflow wraps instead of throwing.
            int hash = 17;
            hash = hash * 23 + this.ProductName.GetHashCode();
            hash = hash * 23 + this.MacAddress.GetHashCode();
            hash = hash * 23 + this.IpAddress.GetHashCode();
            hash = hash * 23 + this.DeviceSerialNumber.GetHashCode();
            hash = hash * 23 + this.AdminPasswordHash.GetHashCode();
            return hash;
        }
    }
}
