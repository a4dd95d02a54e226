using System;
using System.Runtime.Serialization;

using IXVEVO.Imaging.Wjp.Discovery.Client;

namespace IXVEVO.Imaging.Wjp.Moab.Resolver.Methods
{
	/// <summary>
	/// The exception that is thrown when a Win32Printer is not valid for various reasons.
	/// </summary>
	[Serializable]
	public class Win32PrinterException : DiscoveryException
	{
		/// <summary>
		/// Initializes a new instance of the Win32PrinterException class.
		/// </summary>
		public Win32PrinterException()  : base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the Win32PrinterException class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public Win32PrinterException ( String message ) : base ( message )
		{
		}

		/// <summary>
		/// Initializes a new instance of the Win32PrinterException class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The exception that is the cause of the current exception.</param>
		public Win32PrinterException ( String message, Exception innerException ) : base ( message, innerException )
		{
		}

		/// <summary>
		/// Initializes a new instance of the Win32PrinterException class.
		/// </summary>
		protected Win32PrinterException(SerializationInfo info, StreamingContext context) : base (info,context)
		{
		}
	}
}
