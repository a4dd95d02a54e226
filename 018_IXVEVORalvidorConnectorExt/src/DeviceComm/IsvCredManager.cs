/*
 * Asks a registered callback endpoint for a device's credentials and falls back to the credentials
 * already on the given identifier. GetDeviceCredentialsAsync posts the identifier as JSON with the
 * API key from cloudProxyData, then reads the credentials from the first returned entry. Failures
 * are traced and reported through resultResponder as a server log work result instead of being
 * thrown. The instance owns one HttpClient, which Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using Newtonsoft.Json;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
	public class IsvCredManager : IIsvCredManager, IDisposable
	{
		private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("IsvCredManager", typeof(IsvCredManager));
		private HttpClient client;
		private readonly ICloudProxyData cloudProxyData;
		private readonly IWorkResultResponder resultResponder;

		public IsvCredManager(ICloudProxyData cloudProxyData, IWorkResultResponder resultResponder)
			: this(cloudProxyData, resultResponder, null)
		{
		}

		/// <summary>
		/// A non-null delegatingHandler becomes the HttpClient's handler; null gives a default
		/// client. cloudProxyData is not null-checked here but is read on every credential request.
		/// </summary>
		protected IsvCredManager(ICloudProxyData cloudProxyData, IWorkResultResponder resultResponder, DelegatingHandler delegatingHandler)
		{
			Guard.ArgumentNotNull(resultResponder, "resultResponder");
			this.resultResponder = resultResponder;
			this.cloudProxyData = cloudProxyData;
			if (delegatingHandler == null)
			{
				client = new HttpClient();
			}
			else
			{
				client = new HttpClient(delegatingHandler);
			}
		}

		public async Task<DeviceCredentials> GetDeviceCredentialsAsync(DeviceIdentifier identifier)
		{
			Guard.ArgumentNotNull(identifier, "identifier");
			// A blank API key or a missing callback URI skips the request, and the method returns
			// identifier.DeviceCredentials unchanged.
			if (string.IsNullOrWhiteSpace(cloudProxyData.IsvApiKey))
			{
				Tracer.WarningMsg("GetDeviceCredentialsAsync() cloudProxyData.IsvApiKey Null or whitespace");
			}
			else if (cloudProxyData.CredentialCallbackUri == null)
			{
				Tracer.InfoMsg("GetDeviceCredentialsAsync() No credential callback URI is registered");
			}
			else
			{
				string deviceAddress = identifier?.Addressing?.Address;
				try
				{
					Tracer.InfoMsg("GetDeviceCredentialsAsync() POST ISV Credential Callback, for address=" + deviceAddress);
					HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, cloudProxyData.CredentialCallbackUri);
					httpRequestMessage.Headers.Add("X-API-KEY", cloudProxyData.IsvApiKey);
					// The body is a one-element array, and the reply is read as a result list from
					// which only the first entry is used.
					httpRequestMessage.Content = new StringContent(JsonConvert.SerializeObject(new DeviceIdentifier[]
					{
						identifier
					}), Encoding.UTF8, "application/json");
					HttpResponseMessage httpResponseMessage = await client.SendAsync(httpRequestMessage);
					HttpResponseMessage httpResponseMessage2 = httpResponseMessage;
					// A non-success status throws here, so it takes the catch path and then the
					// fallback return.
					httpResponseMessage2.EnsureSuccessStatusCode();
					Tracer.InfoMsg("GetDeviceCredentialsAsync() Successful POST");
					EnumerableResults<DeviceIdentifier> enumerableResults = await httpResponseMessage2.Content.ReadAsAsync<EnumerableResults<DeviceIdentifier>>();
					DeviceIdentifier deviceIdentifier = enumerableResults.Results.FirstOrDefault();
					// An empty result list falls through to the fallback return below.
					if (deviceIdentifier != null)
					{
						return deviceIdentifier.DeviceCredentials;
					}
				}
				catch (Exception ex)
				{
					Tracer.ErrorMsg("Error in GetDeviceCredentialsAsync " + ex.Message);
					var version = cloudProxyData.Version;
					ServerLogMessageResponse logMessage = new ServerLogMessageResponse
					{
						ET = "ISVCM1",
						Title = "GetDeviceCredentialsAsync Exception, for address=" + deviceAddress,
						Result = "Failed",
						Status = ex.Message
					};
					logMessage.AddCustomData("version", version);
					// The exception is not rethrown; after this report the caller still gets the
					// identifier's own credentials.
					await resultResponder.PostResult(new WorkResult("wr.server_log_msg.default", new Dictionary<string, string>(), logMessage));
				}
			}
			return identifier.DeviceCredentials;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing && client != null)
			{
				client.Dispose();
				// Setting client to null makes a second Dispose call do nothing.
				client = null;
			}
		}
	}
}
