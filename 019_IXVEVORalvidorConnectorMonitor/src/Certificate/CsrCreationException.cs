/*
 * Declares a serializable exception type, with the usual message, inner-exception and
 * deserialization constructors, each passing its arguments to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace IXVEVO.Ralvidor.Connector.Monitor.Certificate
{
    [Serializable]
    public class CsrCreationException : Exception
    {
        public CsrCreationException() { }
        public CsrCreationException(string message) : base(message) { }
        public CsrCreationException(string message, Exception exception) : base(message, exception) { }
        /// <summary>
        /// Runtime serialization calls this to rebuild the exception; the base constructor restores
        /// the message and inner exception from the serialized data.
        /// </summary>
        protected CsrCreationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
