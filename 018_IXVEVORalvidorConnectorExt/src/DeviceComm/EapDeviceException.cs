/*
 * A serializable exception type with no state of its own; each constructor passes its arguments
 * unchanged to the matching System.Exception constructor.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    [ExcludeFromCodeCoverage]
    [Serializable]
    public class EapDeviceException : Exception
    {
        public EapDeviceException()
        {
        }

        public EapDeviceException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Lets the [Serializable] type be rebuilt from SerializationInfo; only base Exception data
        /// is restored, since this class declares no fields.
        /// </summary>
        protected EapDeviceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public EapDeviceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
