using System.Net;

namespace EapNetworkLib
{
    /// <summary>
	/// The interface for EapWebClient Factory.
	/// </summary>
    public interface IEapWebClientFactory
	{
		/// <summary>
		/// Create the EapWebClient based on the parameters.
		/// </summary>
		/// <param name="address">The URL of device to request</param>
		/// <param name="factory">The InternalHttpClient Factory</param>
		/// <param name="proxy">The default proxy</param>
		/// <returns>The EapWebClient after create</returns>
		IEapWebClient Create(string address, IInternalHttpClientFactory factory = null, IWebProxy proxy = null);
	}
}
