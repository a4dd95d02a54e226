/*
 * Declares a serializable exception type that adds nothing beyond Exception's message and inner
 * exception.
 */
using System;

namespace MPSBilling
{
    [Serializable]
    public class EapMPSBillingNetworkException : Exception
    {
        public EapMPSBillingNetworkException() { }
        public EapMPSBillingNetworkException(string message) : base(message) { }
        /// <summary>
        /// Keeps the underlying exception available as InnerException.
        /// </summary>
        public EapMPSBillingNetworkException(string message, Exception innerException) : base(message, innerException) { }
    }
}
