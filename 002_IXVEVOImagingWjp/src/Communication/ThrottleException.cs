using System;

namespace IXVEVO.Imaging.Wjp.Communication
{
    /// <summary>
    /// Thrown when an SNMP thread is overthrottled (i.e. too many devices throttling each other)
    /// </summary>
    public class ThrottleException : CommunicationException
    {
        /// <summary>
        /// Adds no data of its own; the type alone tells callers the request was throttled.
        /// </summary>
        public ThrottleException()
            : base()
        { }

        public ThrottleException(string message)
            : base(message)
        { }

        public ThrottleException(string message, Exception e)
            : base(message, e)
        { }
    }
}
