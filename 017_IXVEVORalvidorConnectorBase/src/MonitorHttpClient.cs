using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Base
{
	public class MonitorHttpClient: IMonitorHttpClient
	{
		/// <summary>
		/// One shared client for all posts so connections are reused rather than opened per call.
		/// </summary>
		private static readonly HttpClient Client = new HttpClient();

		public async Task<HttpResponseMessage> Post(Uri destination, HttpContent content, CancellationToken token)
		{
			var response = await Client.PostAsync(destination, content, token);
			return response;
		}
	}
}
