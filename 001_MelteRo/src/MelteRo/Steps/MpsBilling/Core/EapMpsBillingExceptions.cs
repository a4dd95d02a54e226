using System;

namespace MelteRo.Steps.MpsBilling.Core
{
    /// <summary>
    /// The exception that is thrown when the MPS Billing step has no device data to add to the submission.
    /// </summary>
    [Serializable]
    public class EapMpsBillingNoDataAddedException : Exception
    {
        public EapMpsBillingNoDataAddedException(string message) : base(message)
        {
        }

        public EapMpsBillingNoDataAddedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }


    /// <summary>
    /// Base exception type for problems querying a device for SNMP-based MPS Billing data.
    /// </summary>
    [Serializable]
    public abstract class EapMpsBillingDeviceQueryException : Exception
    {
        /// <summary>
        /// Protected because the type is abstract, so only derived types construct it. Catching
        /// this base type handles unsupported-OID and general query failures in one clause.
        /// </summary>
        protected EapMpsBillingDeviceQueryException(string message) : base(message)
        {
        }

        protected EapMpsBillingDeviceQueryException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }


    /// <summary>
    /// The exception that is thrown when a device reports an OID is not supported.
    /// </summary>
    [Serializable]
    public class EapMpsBillingDeviceQueryUnsupportedOidException : EapMpsBillingDeviceQueryException
    {
        public EapMpsBillingDeviceQueryUnsupportedOidException(string message) : base(message)
        {
        }

        /// <summary>
        /// Pass the underlying device error as innerException so its original cause and stack trace
        /// stay reachable.
        /// </summary>
        public EapMpsBillingDeviceQueryUnsupportedOidException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }


    /// <summary>
    /// The exception that is thrown for general exceptions thrown when querying a device.
    /// </summary>
    [Serializable]
    public class EapMpsBillingDeviceQueryGeneralException : EapMpsBillingDeviceQueryException
    {
        /// <summary>
        /// Use this for query failures other than an unsupported OID, so handlers can tell the two
        /// apart.
        /// </summary>
        public EapMpsBillingDeviceQueryGeneralException(string message) : base(message)
        {
        }

        public EapMpsBillingDeviceQueryGeneralException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
