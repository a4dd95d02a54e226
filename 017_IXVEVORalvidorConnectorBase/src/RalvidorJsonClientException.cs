using System;
using System.Net;

namespace IXVEVO.Ralvidor.Connector.Base
{
	/// <summary>
	/// Carries the HTTP status code of a failed server call alongside the message.
	/// </summary>
	public class RalvidorJsonClientException : Exception
	{
		public RalvidorJsonClientException(string message, HttpStatusCode statusCode)
			: base(message)
		{
			StatusCode = statusCode;
		}

		public HttpStatusCode StatusCode { get; private set; }
	}
}
