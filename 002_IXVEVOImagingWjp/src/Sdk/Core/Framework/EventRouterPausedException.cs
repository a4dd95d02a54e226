namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// It indicates that the <see cref="EventRouter"/> is paused.
    /// </summary>
    [Serializable]
    public class EventRouterPausedException : CoreFrameworkException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public EventRouterPausedException()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="msg">String expressing the exception</param>
        public EventRouterPausedException(string msg)
            : base(msg)
        {
        }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="msg">String expressing the exception</param>
        /// <param name="inner">Internal exception that caused this condition</param>
		public EventRouterPausedException(string msg, Exception inner)
            : base(msg, inner)
		{
		}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="info">SerializationInfo to use to reconstitute this exception </param>
        /// <param name="context">StreamingContext to use to reconstitute this exception</param>
        protected EventRouterPausedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
