using System;

namespace IXVEVO.Imaging.Wjp.Communication
{
    /// <summary>
    /// Represents an exception caused by a protocol error (e.g., SNMP timeout, etc.)
    /// </summary>
    public class ProtocolException : CommunicationException
    {
        /// <summary>
        /// Constructs the ProtocolException
        /// </summary>
        public ProtocolException()
            : base()
        {
        }

        /// <summary>
        /// Constructs the ProtocolException with a message string
        /// </summary>
        public ProtocolException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructs the ProtocolException with a message string and rethrows inner exception
        /// </summary>
        public ProtocolException(string message, System.Exception e)
            : base(message, e)
        {
        }
    }
}
