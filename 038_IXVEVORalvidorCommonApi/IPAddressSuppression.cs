namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Removes IP addresses from what is sent to the cloud when the connector is set not to expose them.
    /// </summary>
    internal static class IPAddressSuppression
    {
        /// <summary>
        /// A copy of the identifier whose addressing holds no IP address; the identifier itself is left as it is.
        /// </summary>
        public static DeviceIdentifier Suppress(DeviceIdentifier identifier)
        {
            if (identifier?.Addressing == null)
            {
                return identifier;
            }

            return new DeviceIdentifier
            {
                DeviceIdentity = identifier.DeviceIdentity,
                DeviceCredentials = identifier.DeviceCredentials,
                Addressing = Suppress(identifier.Addressing)
            };
        }

        /// <summary>
        /// A copy of the addressing without its IP addresses.
        /// </summary>
        public static Addressing Suppress(Addressing addressing)
        {
            if (addressing == null)
            {
                return null;
            }

            return new Addressing
            {
                HostName = addressing.HostName,
                VerifiedHostName = addressing.VerifiedHostName,
                UseHostName = addressing.UseHostName,
                AddressType = addressing.AddressType == AddressType.HostName ? AddressType.HostName : AddressType.Unspecified
            };
        }
    }
}
