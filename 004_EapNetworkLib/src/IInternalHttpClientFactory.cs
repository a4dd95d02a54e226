using System.Net;

namespace EapNetworkLib
{
    /// <summary>
	/// The HttpClient factory.
	/// </summary>
    public interface IInternalHttpClientFactory
	{
		/// <summary>
		/// Create a InternalHttpClient.
		/// </summary>
		/// <param name="address">The URL of device to request.</param>
		/// <param name="proxy">The proxy to run.</param>
		/// <returns>The InternalHttpClient.</returns>
		IInternalHttpClient Create(string address, IWebProxy proxy);
	}
}
