using System;
using System.Runtime.Serialization;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// DeviceResultManagerException is thrown by the device result manager.
    /// </summary>
    [Serializable]
    public class DeviceResultManagerException : Exception
    {
        /// <summary>
        /// Shared default text for the parameterless and inner-exception-only constructors, so
        /// those two always carry this message and point administrators to the logs. Constructors
        /// that take a message pass the caller's text to the base class unchanged instead; if that
        /// text is null, .NET's Exception falls back to its own generic message, not this one.
        /// </summary>
        private const string devResultMngrException = @"Device Result Manager Exception occurred. See logs.";

        /// <summary>Initializes a new instance of DeviceResultManagerException Class</summary>
        public DeviceResultManagerException()
            : this(devResultMngrException)
        {
        }

        /// <summary>Initializes a new instance of DeviceResultManagerException Class</summary>
        /// <param name="message">Exception Message</param>
        public DeviceResultManagerException(string message) : base(message)
        {
        }

        /// <summary>Initializes a new instance of DeviceResultManagerException Class</summary>
        /// <param name="innerException">Exception object / inner exception object</param>
        public DeviceResultManagerException(Exception innerException) : this(devResultMngrException, innerException) { }

        /// <summary>Initializes a new instance of DeviceResultManagerException Class</summary>
        /// <param name="message">Exception Message</param>
        /// <param name="innerException">Exception object / inner exception object</param>
        public DeviceResultManagerException(string message, Exception innerException) : base(message, innerException)
        {
            /* do nothing */
        }

        /// <summary>Initializes a new instance of DeviceResultManagerException Class</summary>
        /// <param name="info">SerializationInfo object that holds the serialized data associated with the exception</param>
        /// <param name="context">StreamingContext object containing the contextual information about the source or destination</param>
        protected DeviceResultManagerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            /* do nothing */
        }
    }
}
