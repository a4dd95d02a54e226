/*
 * Serializable base exception for the framework. The protected constructor lets serialization
 * rebuild an instance from SerializationInfo, and the others forward the message and inner
 * exception.
 */
using System;
using System.Runtime.Serialization;

namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework 
{	
	[Serializable]
	public class WjpException : Exception
	{
		#region Constructors
		public WjpException ()
		{			
		}

		public WjpException (string msg) : base (msg)
		{			
		}

		public WjpException (string msg, Exception inner) : base (msg, inner)
		{			
		}

		protected WjpException (SerializationInfo info, StreamingContext context) : base (info, context)
		{			
		}
		#endregion Constructors
	}
}
