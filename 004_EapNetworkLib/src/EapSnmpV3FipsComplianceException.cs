using System;

namespace EapNetworkLib
{
    /// <summary>
    /// The SNMPv3 credentials use algorithms that are not FIPS compliant.
    /// </summary>
    [Serializable]
    public class EapSnmpV3FipsComplianceException : EapNetworkException
    {
        public EapSnmpV3FipsComplianceException(string message)
            : base(message)
        {
        }

        public EapSnmpV3FipsComplianceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
