/*
 * A subclass of DeviceQueryException with no members of its own; the Canon queries catch it
 * separately to skip optional values.
 */
using System;

namespace MPSBilling
{
    [Serializable]
    public class DeviceQueryUnsupportedOidException : DeviceQueryException
    {
        public DeviceQueryUnsupportedOidException()
        {
        }

        public DeviceQueryUnsupportedOidException(string msg)
            : base(msg)
        {
        }
    }
}
