using System.Net;

namespace EapNetworkLib
{
    /// <summary>
    /// Every Create builds a new EapWebClient, which also re-applies the process-wide
    /// ServicePointManager settings.
    /// </summary>
    public class EapWebClientFactory : IEapWebClientFactory
    {
        /// <summary>
        /// The interface member just forwards to the static Create, so both routes build the same
        /// client.
        /// </summary>
        IEapWebClient IEapWebClientFactory.Create( string address, IInternalHttpClientFactory factory, IWebProxy proxy )
        {
            return Create( address, factory, proxy );
        }

        /// <summary>
        /// Initializes and returns an instance of EapWebClient with a plain URL.
        /// </summary>
        /// <param name="address">A string that represents the base address of the document rooted at the web service to make EAP requests against.</param>
        /// <param name="factory">Creates an EapWebClient for custom certificate validation to be set after construction.</param>
        /// <param name="proxy">Configuration details for a particular proxy</param>
        /// <returns>An initialized instance of EapWebClient</returns>
        public static IEapWebClient Create( string address, IInternalHttpClientFactory factory = null, IWebProxy proxy = null )
        {
            return new EapWebClient( address, factory, proxy );
        }
    }
}
