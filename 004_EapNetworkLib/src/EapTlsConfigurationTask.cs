/*
 * Declares three serializable exceptions for EAP-TLS certificate and connection failures, each
 * deriving directly from EapNetworkException so that one handler for that base catches all of
 * them. None adds state; each constructor only forwards its arguments to the base.
 */
using log4net;
using System;

namespace EapNetworkLib
{

    [Serializable]
    public class EapTlsCertificateInvalidException : EapNetworkException
    {        
        public EapTlsCertificateInvalidException(string message) : base(message)
        {
        }

        public EapTlsCertificateInvalidException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    [Serializable]
    public class EapConnectionRefusedException : EapNetworkException
    {
        public EapConnectionRefusedException(string message) : base(message)
        {
        }

        public EapConnectionRefusedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Sits beside the refused-connection type rather than above it, so catching this one does not
    /// catch that.
    /// </summary>
    [Serializable]
    public class EapConnectionException : EapNetworkException
    {
        public EapConnectionException(string message) : base(message)
        {
        }

        public EapConnectionException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

}
