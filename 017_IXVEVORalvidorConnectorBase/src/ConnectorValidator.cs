namespace IXVEVO.Ralvidor.Connector.Base
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Net;
	using System.Net.NetworkInformation;
	using System.Net.Sockets;

	using IXVEVO.Ralvidor.Common.Api.Proxy;
	using IXVEVO.Ralvidor.Common.Diagnostic;
	using IXVEVO.Ralvidor.Common.Http;
	using IXVEVO.Ralvidor.Common.Utility;

	#endregion

	/// <summary>
	/// A utility class for running connectivity tests.
	/// </summary>
	/// 
	public class ConnectorValidator : IValidator
	{
		private static ITracer tracer = InstrumentationFactory.CreateTracer(typeof(ConnectorValidator));
		private ICloudProxyAuditLogger logger;
		private IHttpWebRequestFactory httpWebRequestFactory;
		private ICloudProxyData cpData;
		private const string componentName = "IXVEVO.Ralvidor.Proxy.ConnectorValidator";
		private const int defaultPingTimeout = 1000;
		/// <summary>
		/// Initializes a new instance of the <see cref="ConnectorValidator" /> class.
		/// </summary>
		/// <param name="logger">The audit logger</param>
		/// <param name="cpData">The client data</param>
		public ConnectorValidator(ICloudProxyAuditLogger logger, ICloudProxyData cpData, IHttpWebRequestFactory factory)
		{
			Guard.ArgumentNotNull(logger, "logger");
			Guard.ArgumentNotNull(cpData, "cpData");
			Guard.ArgumentNotNull(factory, "factory");

			this.logger = logger;
			this.cpData = cpData;
			this.httpWebRequestFactory = factory;
		}

		/// <summary>
		/// Validates the network.
		/// </summary>
		/// <returns>Validation result.</returns>
		public ValidationResult ValidateNetwork()
		{
			tracer.DebugMsg("ValidateNetwork() Start");

			ValidationResult validationResult = null;
			List<string> messages = new List<string>();

			// check for local network
			if (NetworkInterface.GetIsNetworkAvailable() == false)
			{
				string message = "JACC client network is not avaialble";
				messages.Add(message);
				validationResult = new ValidationResult(false, messages);
				logger.LogError(componentName, string.Format(CultureInfo.InvariantCulture, "TROUBLESHOOTING FAIL - Network Validation - {0}", message));
				return validationResult;
			}

			// validate available network, configuration and it's accessibility(ping Gateway servers & Dns servers)
			validationResult = ValidateAvaialableNetworks();

			tracer.DebugMsg("ValidateNetwork() End");

			return validationResult;
		}

		/// <summary>
		/// Validates the RALVIDOR server.
		/// </summary>
		/// <param name="ralvidorUrl">The RALVIDOR URL.</param>
		/// <returns>Validation result.</returns>
		public ValidationResult ValidateRalvidorServer(string ralvidorUrl)
		{
			tracer.DebugMsg("ValidateRalvidorServer() Start");

			Guard.ArgumentNotNullOrEmpty(ralvidorUrl, "ralvidorUrl");

			IWebProxy webProxy = cpData.WebProxy;

			// This is localized in the case of internet connectivity being temporarily lost and Proxy doesn't resolve.
			Uri proxyUri = GetProxyUri(webProxy, ralvidorUrl);

			List<string> messages = new List<string>();

			bool verifyResult = true;

			if (proxyUri != null)
			{
				// RALVIDOR: Connected to cloud using proxy server
				string host = proxyUri.Host;
				int port = proxyUri.Port;

				try
				{
					// Opening the socket confirms only that the proxy host and port accept TCP. It
					// does not confirm that the proxy forwards traffic.
					using (TcpClient client = new TcpClient(host, port))
					{
						verifyResult = client.Connected;
						
						if (verifyResult)
						{
							logger.LogInfo(componentName, string.Format(CultureInfo.InvariantCulture, "TROUBLESHOOTING PASS - Web Proxy Server Url Port Validation - {0} {1} {2}", "Connection to configured Web Proxy Server Url port succeeded", host, port));
						}
						else
						{
							logger.LogInfo(componentName, string.Format(CultureInfo.InvariantCulture, "TROUBLESHOOTING FAIL - Web Proxy Server Url Port Validation - {0} {1} {2}", "Connection to configured Web Proxy Server Url port failed to connect", host, port));
						}
					}
				}
				catch (Exception e)
				{
					verifyResult = false;

					messages.Add(e.Message);
					tracer.ErrorMsg("Error during client.Connect()", e);
					logger.LogError(componentName, string.Format(CultureInfo.InvariantCulture, "TROUBLESHOOTING FAIL - Web Proxy Server Url Port Validation - {0} {1} {2}", "Connection to configured Web Proxy Server failed", host, port), e);
				}
			}

			// GetHttpResponseFromRalvidorUrl logs and rethrows its errors and raises one for a
			// non-OK status, so either case makes verifyResult false here.
			try
			{
				// RALVIDOR: Connect to Cloud RALVIDOR
				GetHttpResponseFromRalvidorUrl(ralvidorUrl, webProxy);
			}
			catch (Exception e)
			{
				verifyResult = false;

				tracer.ErrorMsg("Error during GetHttpResponseFromRalvidorUrl()", e);

				// Failure to connect to the cloud means failure to complete activation.
				messages.Add(e.Message);

				logger.LogError(componentName, string.Format(CultureInfo.InvariantCulture, "TROUBLESHOOTING FAIL - RALVIDOR Server - {0} {1}", "Connection to RALVIDOR Server failed", ralvidorUrl));

				if (proxyUri == null)
				{
					logger.LogError(componentName, string.Format(CultureInfo.InvariantCulture, "TROUBLESHOOTING FAIL - Web Proxy Server is not configured"));
				}
				else
				{					
					logger.LogError(componentName, string.Format(CultureInfo.InvariantCulture, "TROUBLESHOOTING FAIL - Web Proxy Server Url - {0}", proxyUri));
				}
			}

			tracer.DebugMsg("ValidateRalvidorServer() End");

			return new ValidationResult(verifyResult, messages);
		}

		/// <summary>
		/// Gets the proxy URI.
		/// </summary>
		/// <param name="webProxy">The web proxy.</param>
		/// <param name="ralvidorUrl">The RALVIDOR URL.</param>
		/// <returns>Proxy URI used to connect to RALVIDOR</returns>
		private static Uri GetProxyUri(IWebProxy webProxy, string ralvidorUrl)
		{
			// If no proxy as non RALVIDOR activation has no sense of a proxy.
			Uri proxyUri = null;

			if (webProxy != null)
			{
				// See if we are connected to the cloud using a proxy.  
				// If so then get the proxy server and port so connectivity can be verified.
				Uri cloudUri = new Uri(ralvidorUrl);
				Uri proxyServer = webProxy.GetProxy(cloudUri);

				// Proxy gets set to the request url when no proxy was needed.
				if (proxyServer != cloudUri)
				{
					// Proxy used to connect to RALVIDOR
					proxyUri = proxyServer;
				}
			}

			return proxyUri;
		}

		/// <summary>
		/// Gets the HTTP response from RALVIDOR URL.
		/// </summary>
		/// <param name="ralvidorUrl">The RALVIDOR URL.</param>
		/// <param name="proxy">The proxy.</param>
		private void GetHttpResponseFromRalvidorUrl(string ralvidorUrl, IWebProxy proxy)
		{
			Uri cloudUri = new Uri(ralvidorUrl);
			IHttpWebRequestWrapper httpRequest = httpWebRequestFactory.CreateRequest(cloudUri);
			httpRequest.Method = "GET";
		
			// Setup the proxy so we can access the internet in the case of non enrolled connectors.
			httpRequest.Proxy = proxy;
			if (ralvidorUrl != null && proxy != null)
			{
				tracer.DebugMsg("ralvidorUrl=" + ralvidorUrl + ", proxy=" + proxy.GetProxy(cloudUri).ToString() + ", isBypassed=" + proxy.IsBypassed(cloudUri).ToString());
			}
			IHttpWebResponseWrapper response = null;
			try
			{
				// Send the request and get a response.
				response = httpRequest.GetResponse();				

				// Check to see if the expected HTTP status was received which indicates if the server response is "ok" or ready.
				if (response != null)
				{
					if (response.StatusCode == HttpStatusCode.OK)
					{
						// This is expected one, used to know that cloud connection can be made
						logger.LogInfo(componentName, string.Format(CultureInfo.InvariantCulture, "TROUBLESHOOTING PASS - RALVIDOR Server Url - {0} {1}", "Connection to RALVIDOR Server succeeded", ralvidorUrl));
					}
					else
					{
						logger.LogInfo(componentName, string.Format(CultureInfo.InvariantCulture, "TROUBLESHOOTING FAIL - RALVIDOR Server Url - {0} {1}", "Connection to RALVIDOR Server failed", ralvidorUrl));
						throw new WebException(string.Format(CultureInfo.InvariantCulture, "Connection to RALVIDOR Server failed with status {0}", response.StatusCode));
					}
				}
			}
			catch (Exception e)
			{
				tracer.ErrorMsg("Error in GetHttpResponseFromRalvidorUrl()", e);

				logger.LogError("ConectorValidator","GetHttpResponseFromRalvidorUrl() Exception", e);
				throw;
			}
			finally
			{
				if (response != null)
				{
					response.Close();
					response = null;
				}
			}
		}

		/// <summary>Validates the avaialable networks.</summary>
		/// <returns>Returns if Validate AvaialableNetworks </returns>
		private ValidationResult ValidateAvaialableNetworks()
		{
			List<string> messages = new List<string>();
			ValidationResult validationResult = null;

			// The filter drops interfaces that are down, of unknown type or loopback. Where never
			// returns null, so an empty set yields a passing result with no messages.
			IEnumerable<NetworkInterface> upAndRunningNetworkInterfaces =
				NetworkInterface.GetAllNetworkInterfaces().Where(
						network => network.OperationalStatus == OperationalStatus.Up &&
						network.NetworkInterfaceType != NetworkInterfaceType.Unknown &&
						network.NetworkInterfaceType != NetworkInterfaceType.Loopback);

			// check for any running networks
			if (upAndRunningNetworkInterfaces == null)
			{
				string message = "The JACC client is not connected to a valid running network";
				messages.Add(message);
				validationResult = new ValidationResult(false, messages);
				logger.LogError(componentName, string.Format(CultureInfo.InvariantCulture, "TROUBLESHOOTING FAIL - Network Validation - {0}", message));
				return validationResult;
			}

			// get the ip configuration for each network
			bool verifyResult = true;
			foreach (NetworkInterface network in upAndRunningNetworkInterfaces)
			{
				logger.LogInfo(componentName, "Validating network - " + network.Name);
				// Every qualifying interface is checked, and a single failing one makes the whole
				// result false. Messages from all interfaces collect in one list.
				bool networkResult = ValidateNetworkConfiguration(network.GetIPProperties(), messages);
				if (networkResult == true)
				{
					logger.LogInfo(componentName, string.Format(CultureInfo.InvariantCulture, "TROUBLESHOOTING PASS - Network Validation - No issues found with network - {0}", network.Name));
				}
				else
				{
					verifyResult = false;
					logger.LogError(componentName, string.Format(CultureInfo.InvariantCulture, "TROUBLESHOOTING FAIL - Network Validation - One or more issues found with network - {0}", network.Name));
				}
			}
			return new ValidationResult(verifyResult, messages);
		}

		/// <summary>
		/// Validate network configuration such as if gatewaay servers, DNS server and its responses(ping)
		/// </summary>
		/// <param name="config">Configuration properties of a network interface</param>
		/// <param name="messages">List of messages</param>
		/// <returns>true if DNS and Gateway servers properly configured and pingable else false</returns>
		private bool ValidateNetworkConfiguration(IPInterfaceProperties config, List<String> messages)
		{
			bool verification = true;

			// An exception keeps the verification value reached so far. Checks not yet run count
			// as passed.
			try
			{
				// Dns servers
				if (config.DnsAddresses.Count == 0)
				{
					// No Dns servers configure. Problem.
					verification = false;
					string message = "No Dns servers configured";
					messages.Add(message);
					// We want to write an error log here.
					logger.LogError(componentName, string.Format(CultureInfo.InvariantCulture, "TROUBLESHOOTING FAIL - Dns Server - {0}", message));
				}
				foreach (IPAddress address in config.DnsAddresses)
				{
					if (!IsPingable(address))
					{
						verification = false;
						string message = "Cannot ping Dns Server " + address.ToString();
						messages.Add(message);
						logger.LogError(componentName, string.Format(CultureInfo.InvariantCulture, "TROUBLESHOOTING FAIL - Dns Server - {0}", message));
					}
				}

				// Gateway servers.
				if (config.GatewayAddresses.Count == 0)
				{
					// No Gateway servers configured. Problem.
					verification = false;
					string message = "No Gateway servers configured";
					messages.Add(message);
					// We want to write an error log here.
					logger.LogError(componentName, string.Format(CultureInfo.InvariantCulture, "TROUBLESHOOTING FAIL - Gateway Server - {0}", message));
				}
				foreach (GatewayIPAddressInformation gateway in config.GatewayAddresses)
				{
					if (!IsPingable(gateway.Address))
					{
						verification = false;
						string message = "Cannot ping Gateway Server " + gateway.Address.ToString();
						messages.Add(message);
						// We want to write an error log here.
						logger.LogError(componentName, string.Format(CultureInfo.InvariantCulture, "TROUBLESHOOTING FAIL - Gateway Server - {0}", message));
					}
				}
			}
			catch (Exception e)
			{
				logger.LogError(componentName, e.Message, e);
			}

			return verification;
		}

		/// <summary>Determines whether the specified address is pingable.</summary>
		/// <param name="address">The address.</param>
		/// <returns>Returns if Is Pingable </returns>
		private static bool IsPingable(IPAddress address)
		{
			bool verification = false;

			try
			{
				using (Ping ping = new Ping())
				{
					// Each address waits up to 1000 ms, so the total time grows with the number of
					// DNS and gateway addresses on every interface.
					PingReply reply = ping.Send(address, defaultPingTimeout);
					if (reply.Status == IPStatus.Success)
					{
						verification = true;
					}
				}
				return verification;
			}
			catch (Exception)
			{
				// Occurs when an unplugged network interface is unable to be pinged.
				return false;
			}
		}
	}
}
