using System;
using System.Runtime.Serialization;

namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
    /// <summary>
    /// An exception for the CoreFramework namespace.
    /// </summary>
	[Serializable]
    public class CoreFrameworkException : WjpException
    {
		/// <summary>
		/// Default Constructor
		/// </summary>
		public CoreFrameworkException()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="msg">String expressing the exception</param>
		public CoreFrameworkException(string msg) : base(msg)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="msg">String expressing the exception</param>
        /// <param name="inner">Internal exception that caused this condition</param>
		public CoreFrameworkException(string msg, Exception inner) : base(msg, inner)
		{
		}

        /// <summary>
		/// Constructor
		/// </summary>
        /// <param name="info">SerializationInfo to use to reconstitute this exception </param>
        /// <param name="context">StreamingContext to use to reconstitute this exception</param>
        protected CoreFrameworkException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
