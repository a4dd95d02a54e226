/*
 * Defines a serializable exception that adds no members of its own; its constructors only pass an
 * optional message and inner exception to the base class.
 */
using System;

namespace MelteRo.Steps.MpsBilling.Printers.Common
{
    [Serializable]
    public class EapMPSBillingNetworkException : Exception
    {
        public EapMPSBillingNetworkException() { }

        public EapMPSBillingNetworkException(string message) : base(message) { }

        public EapMPSBillingNetworkException(string message, Exception innerException) : base(message, innerException) { }
    }
}
