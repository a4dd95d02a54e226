using System;

namespace IXVEVO.Ralvidor.Connector.Base
{
    public class RalvidorJsonClientConfig : IRalvidorJsonClientConfig
    {
        private readonly ICloudProxyData info;

        public RalvidorJsonClientConfig(ICloudProxyData info)
        {
            this.info = info;
        }

        public Uri RalvidorLocation
        {
			get
			{
				// A missing location gives null rather than an exception.
				if (info.RalvidorLocation == null)
				{
					return null;
				}

				// Throws UriFormatException if the stored location is not a valid absolute URI.
				return new Uri (info.RalvidorLocation);
			}
		}

        public string Id
        {
            get { return info.ConnectorGuid.ToString(); }
        }

        public string AuthKey
        {
	        get
	        {
				byte[] array = info.AuthorizationKey;
				// No key gives null; otherwise the raw key bytes are sent as Base64, e.g. bytes 1,
				// 2, 3 become "AQID".
				if (array == null)
				{
					return null;
				}

				return Convert.ToBase64String(array);
			}
        }

		public System.Net.IWebProxy WebProxy
        {
            get { return info.WebProxy; }
        }
    }
}
