/*
 * Discovery-specific exception; MultipleRequestsThreadSafe.Enqueue throws it when a GUID is
 * already queued.
 */
using System;
using System.Runtime.Serialization;

namespace IXVEVO.IndependentDiscovery
{
    [Serializable]
    public class EAPDiscoveryException : Exception
    {
        public EAPDiscoveryException() { }
        public EAPDiscoveryException(string message) : base(message) { }
        public EAPDiscoveryException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Rebuilds the exception on deserialization, which the Serializable attribute calls for.
        /// </summary>
        protected EAPDiscoveryException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
