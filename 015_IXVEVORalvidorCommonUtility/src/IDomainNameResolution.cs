/*
 * Declares host name and address lookups, three of them asynchronous.
 */
using System.Net;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Common.Utility
{
    public interface IDomainNameResolution
    {
        string RetrieveHostName();
        
        Task<string> RetrieveHostNameAsync(string address);

        Task<string> RetrieveIPAddressAsync(string hostName);

        /// <summary>
        /// Returns an array, not a single address string.
        /// </summary>
        Task<IPAddress[]> RetrieveIPAddressesAsync(string hostName);
    }
}
