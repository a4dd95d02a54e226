using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace IXVEVO.Ralvidor.Common.Code.EventRouter
{
    /// <summary>
    ///  Thrown during delivery of an event when the ILocalEventRouter has entered a Paused state.
    /// </summary>
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class EventRouterPausedException : System.Exception
    {
        /// <summary>
        /// Creates an instance of EventRouterPausedException
        /// </summary>
        public EventRouterPausedException() : base() { }

        /// <summary>
        /// Creates an instance of EventRouterPausedException
        /// </summary>
        public EventRouterPausedException(string message) : base(message) { }

        /// <summary>
        /// Creates an instance of EventRouterPausedException
        /// </summary>
        public EventRouterPausedException(string msg, System.Exception inner) : base(msg, inner) { }
        
        /// <summary>
        /// Used to get info about the exception for serialization/remoting
        /// </summary>
        protected EventRouterPausedException(SerializationInfo info, StreamingContext context)
            : base(info, context) {}

    }

}
