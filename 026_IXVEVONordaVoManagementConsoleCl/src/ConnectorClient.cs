/*
 * Talks to a connector service over HTTP at a configurable base address: it reads the connector's
 * state, registration settings and discovery schedule, and it posts registration, proxy and
 * schedule updates as camel-cased JSON. Each async method logs, sends one GET or POST through the
 * private helpers on the single shared HttpClient, and returns an object the caller must
 * type-check: on success a deserialized body, a raw string or a status code; on an unsuccessful
 * reply usually the HttpStatusCode; and null or a rethrown exception when something throws. Most
 * failure paths also record a text in ConnectorStatus. The posting methods copy proxy settings
 * from Utility.UtilityInstance.ProxySetting() into their payload by the same branching. The
 * synchronous wrappers block on each task's Result, and Dispose releases the client, so no request
 * should follow it.
 */
using System;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Security;
using System.Security;
using System.Threading.Tasks;
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller  
{
	public class ConnectorClient : IDisposable
	{
        /// <summary>
        /// Sent as IsvApiKey only by RegisterAsync; UpdateRegisterAsync builds its payload without
        /// it.
        /// </summary>
        public static readonly string IsvApikey = @"IsvApiKey01234567890123456789012";
#region Singleton
        private static ConnectorClient connectorClientinstance;
#endregion
        /// <summary>
		/// Initializes a new instance of the <see cref="ConnectorClient"/> class.
		/// </summary>
		public ConnectorClient()
		{
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "Begin::ConnectorClient:ConnectorClient");
			// ServicePointManager is static, so this callback is process-wide rather than tied to
			// this client. It accepts a server certificate only when the platform reported no
			// policy errors, so a connector presenting a self-signed or mismatched certificate
			// over HTTPS fails the request instead.
			ServicePointManager.ServerCertificateValidationCallback= (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;

          

            var connectorURI = ConfigurationManager.AppSettings["connectorUri"];
            baseAddress = string.IsNullOrWhiteSpace(connectorURI)
                ? "http://localhost:12350/api/"
                : connectorURI;

			// These HttpClient properties are set here, before any request is sent, because
			// HttpClient rejects changes to them once it has started sending.
			client.Timeout = TimeSpan.FromMinutes(5);
			client.BaseAddress = new Uri(baseAddress);

			// Used by PostAsync and PutAsync, so a member written as FirstName goes on the wire as
			// "firstName" and ProxyPort as "proxyPort".
			var jsonFormatter = new JsonMediaTypeFormatter();
			jsonFormatter.SerializerSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();
			formatter = jsonFormatter;
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "End::ConnectorClient:ConnectorClient");
		
		}
		/// <summary>
		/// Null until GetRegistrationDetailAsync succeeds; each later success replaces it with a
		/// new object rather than updating the old one.
		/// </summary>
		public RegistrationRequest RegistrationRequestData
		{
			get { return registrationRequest; }
		}
		/// <summary>
		/// Null until RefreshAsync succeeds. A later failed refresh leaves the last good state in
		/// place.
		/// </summary>
		public ConnectorState ConnectorStateData
		{
			get { return connectorState; }
		}
		/// <summary>
		/// Set to the status-code name on an unsuccessful reply (404 gives "NotFound") or to
		/// "ServiceNotStarted" when a call throws. No shown success path resets it, so it can still
		/// hold an earlier failure after a later call succeeds.
		/// </summary>
		public string ConnectorStatus { get; set; }
		/// <summary>
		/// Reset to empty at the start of RefreshAsync, GetRegistrationDetailAsync and
		/// GetJamcScheduleStatusAsync.
		/// </summary>
		public string CurrentVersion { get; set; }
        private RegistrationRequest registrationRequest;
		private ConnectorState connectorState;
		private readonly JsonMediaTypeFormatter formatter;
        /// <summary>
        /// Copied into client.BaseAddress only by the constructor. PostAsync compares the two, so
        /// setting this to a different address afterwards makes PostAsync decline to send.
        /// </summary>
        public string baseAddress { get; set; }
        /// <summary>
        /// Shared by every request this instance makes until Dispose nulls it.
        /// </summary>
        private HttpClient client = new HttpClient();
        /// <summary>
        /// GETs "state". On a 2xx reply it deserializes a ConnectorState, caches it in
        /// ConnectorStateData and returns it. On any other status it returns the boxed
        /// HttpStatusCode; for example, 503 stores "ServiceUnavailable" in ConnectorStatus. An
        /// exception such as a refused connection returns null.
        /// </summary>
        public async Task<object> RefreshAsync()
		{
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "Begin::ConnectorClient:RefreshAsync");
          
			CurrentVersion = string.Empty;
			try
			{
				HttpResponseMessage response = await GetAsync("state");

                if (response.IsSuccessStatusCode)
				{
					var result= await response.Content.ReadAsAsync<ConnectorState>();
                    this.connectorState = result;
                    return result;
                }
				// Only the failure path writes ConnectorStatus; the success path above returns
				// before reaching it.
				ConnectorStatus = response.StatusCode.ToString();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ErrorLevel, "::ConnectorClient:RefreshAsync::Error Status code =" + response.StatusCode.ToString());
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "End::ConnectorClient:RefreshAsync");
                return response.StatusCode;
			}
			catch (Exception ex)
			{
				ConnectorStatus = "ServiceNotStarted";
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ExceptionLevel, "Error::ConnectorClient:RefreshAsync " + ex.Message);
                return null;

			}
        }
        /// <summary>
        /// GETs "settings", reads the body as RegistrationRequestResult and copies it field by
        /// field into a new RegistrationRequest. That object is cached in RegistrationRequestData
        /// and returned. Other statuses return the HttpStatusCode, and exceptions return null.
        /// </summary>
        public async Task<object> GetRegistrationDetailAsync()
        {
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "Begin::ConnectorClient:GetRegistrationDetailAsync");
          
            CurrentVersion = string.Empty;
            try
            {
                HttpResponseMessage response = await GetAsync("settings");

                if (response.IsSuccessStatusCode)
                {
                    registrationRequest = new RegistrationRequest();
                    RegistrationRequestResult _regRequest = new RegistrationRequestResult();
                    _regRequest = await response.Content.ReadAsAsync<RegistrationRequestResult>();
                    // Fifteen properties are copied by hand. A property added to both types stays
                    // at its default in RegistrationRequestData until a line is added here.
                    registrationRequest.ConnectorGUID = _regRequest.ConnectorGUID;
                    registrationRequest.ConnectorId = _regRequest.ConnectorId;
                    registrationRequest.Email= _regRequest.Email;
                    registrationRequest.FirstName = _regRequest.FirstName;
                    registrationRequest.IsvApiKey = _regRequest.IsvApiKey;
                    registrationRequest.LastName = _regRequest.LastName;
                    registrationRequest.Notes = _regRequest.Notes;
                    registrationRequest.Phone = _regRequest.Phone;
                    registrationRequest.ProxyHost = _regRequest.ProxyHost;
                    registrationRequest.ProxyPassword = _regRequest.ProxyPassword;
                    registrationRequest.ProxyPort = _regRequest.ProxyPort;
                    registrationRequest.ProxyUserName = _regRequest.ProxyUserName;
                    registrationRequest.RegistrationKey = _regRequest.RegistrationKey;
                    registrationRequest.UseProxy = _regRequest.UseProxy;
                    registrationRequest.UseProxyCredentials = _regRequest.UseProxyCredentials;
                    return registrationRequest;
                }
                ConnectorStatus = response.StatusCode.ToString();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "End::ConnectorClient:GetRegistrationDetailAsync");
                return response.StatusCode;
            }
            catch (Exception ex)
            {
                ConnectorStatus = "ServiceNotStarted";
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ExceptionLevel, "Error::ConnectorClient:GetRegistrationDetailAsync" + ex.Message);
                return null;
            }
        }
		/// <summary>
		/// Posts the registration key, the fixed ISV key, contact details and current proxy
		/// settings to "settings/isv". Success and failure alike return the HttpStatusCode, so
		/// callers compare it, for example with HttpStatusCode.OK. After an exception it runs
		/// HandleException with the UI policy and returns null.
		/// </summary>
		public async Task<object> RegisterAsync(string regKey, string jamFirstName, string jamLastName, string jamEmail,string jamPhone , string jamNotes)
		{
			try
			{
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "Begin::ConnectorClient:RegisterAsync");
             
                // ProxySetting may yield null, which the check below handles by leaving every
                // proxy field of the request at its default.
                ProxyInfo ObjProxy = Utility.UtilityInstance.ProxySetting();
                RegistrationRequest request = new RegistrationRequest
				{
                    RegistrationKey = regKey,
                    IsvApiKey= IsvApikey,
                    FirstName=jamFirstName,
                    LastName=jamLastName,
                    Email=jamEmail,
                    Phone=jamPhone,
                    Notes=jamNotes
                };

                // When UseDefault is false, the host, port and UseProxy are filled only if the
                // address is non-blank and the port converts to a number above zero. Address
                // "proxy" with port "8080" gives ProxyHost "proxy", ProxyPort 8080 and UseProxy
                // true; port "0" leaves all three unset. Credentials are copied whenever
                // UseProxyCred is true, even when UseDefault is true.
                if (ObjProxy != null)
                {
                    if (!ObjProxy.UseDefault)
                    {
                        // The && skips the port conversion when the address is blank. If ProxyPort
                        // holds text that is not a number, Convert.ToInt32 throws FormatException,
                        // and the outer catch turns that into a null result.
                        if (!string.IsNullOrWhiteSpace(ObjProxy.ProxyAddress) && Convert.ToInt32(ObjProxy.ProxyPort) > 0)
                        {
                            request.ProxyHost = ObjProxy.ProxyAddress;
                            request.ProxyPort = Convert.ToInt32(ObjProxy.ProxyPort);
                            request.UseProxy = true;
                            UriBuilder uriBuilder = new UriBuilder();
                            uriBuilder.Host = ObjProxy.ProxyAddress;
                            uriBuilder.Port = Convert.ToInt32(ObjProxy.ProxyPort);
                        }
                        if (ObjProxy.UseProxyCred == true)
                        {
                            request.UseProxyCredentials = true;
                            request.ProxyUserName = ObjProxy.UserName;
                            request.ProxyPassword = ObjProxy.Password;
                        }
                        UriBuilder uriBuilder2 = new UriBuilder();
                        uriBuilder2.Host = ObjProxy.ProxyAddress;
                        uriBuilder2.Port = Convert.ToInt32(ObjProxy.ProxyPort);
                        uriBuilder2.UserName = ObjProxy.UserName;
                        uriBuilder2.Password = new System.Net.NetworkCredential(string.Empty, ObjProxy.Password).Password;
                    }
                    else if (ObjProxy.UseProxyCred == true)
                    {
                        request.UseProxyCredentials = true;
                        request.ProxyUserName = ObjProxy.UserName;
                        request.ProxyPassword = ObjProxy.Password;
                    }
                }
                // The anonymous object fixes exactly which fields go into the JSON, camel-cased by
                // the formatter (registrationKey, isvApiKey, and so on). ProxyPassword is passed
                // through NetworkCredential so that its Password property yields plain text for
                // serialization, whichever of the string or SecureString constructors the
                // property's type selects.
                var requestobj = new { request.RegistrationKey, request.IsvApiKey, request.FirstName, request.LastName, request.Email, request.Phone, request.Notes, request.ProxyHost,request.ProxyPort,request.UseProxy,request.UseProxyCredentials ,request.ProxyUserName, ProxyPassword =new System.Net.NetworkCredential(string.Empty, request.ProxyPassword).Password};
                // The relative path resolves under the base address, for example
                // ".../api/settings/isv" with the default base.
                var response = await PostAsync("settings/isv", requestobj);
           
                if (response.IsSuccessStatusCode)
				{
					var result = await response.Content.ReadAsAsync<RegistrationResponse>();
					return response.StatusCode ;
				}
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "End::ConnectorClient:RegisterAsync");
                return response.StatusCode;
			}
			catch (Exception ex)
			{
				ConnectorStatus = "ServiceNotStarted";
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ExceptionLevel, "Error::ConnectorClient:RegisterAsync" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.UIPolicy);
                return null;
			}
        }
        /// <summary>
        /// Same flow as RegisterAsync, but the payload carries no ISV key and goes to "settings"
        /// instead of "settings/isv". It returns the status code, or null after HandleException.
        /// </summary>
        public async Task<object> UpdateRegisterAsync(string regKey, string jamFirstName, string jamLastName, string jamEmail, string jamPhone, string jamNotes)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "Begin::ConnectorClient:UpdateRegisterAsync");
             
                ProxyInfo ObjProxy = Utility.UtilityInstance.ProxySetting();
                RegistrationRequest request = new RegistrationRequest
                {
                    RegistrationKey = regKey,
                    FirstName = jamFirstName,
                    LastName = jamLastName,
                    Email = jamEmail,
                    Phone = jamPhone,
                    Notes = jamNotes
                };

                if (ObjProxy != null)
                {
                    if (!ObjProxy.UseDefault)
                    {
                        if (!string.IsNullOrWhiteSpace(ObjProxy.ProxyAddress) && Convert.ToInt32(ObjProxy.ProxyPort) > 0)
                        {
                            request.ProxyHost = ObjProxy.ProxyAddress;
                            request.ProxyPort = Convert.ToInt32(ObjProxy.ProxyPort);
                            request.UseProxy = true;
                            UriBuilder uriBuilder = new UriBuilder();
                            uriBuilder.Host = ObjProxy.ProxyAddress;
                            uriBuilder.Port = Convert.ToInt32(ObjProxy.ProxyPort);
                        }
                        if (ObjProxy.UseProxyCred == true)
                        {
                            request.UseProxyCredentials = true;
                            request.ProxyUserName = ObjProxy.UserName;
                            request.ProxyPassword = ObjProxy.Password;
                        }
                        UriBuilder uriBuilder2 = new UriBuilder();
                        uriBuilder2.Host = ObjProxy.ProxyAddress;
                        uriBuilder2.Port = Convert.ToInt32(ObjProxy.ProxyPort);
                        uriBuilder2.UserName = ObjProxy.UserName;
                        uriBuilder2.Password = new System.Net.NetworkCredential(string.Empty, ObjProxy.Password).Password;
                    }
                    else if (ObjProxy.UseProxyCred == true)
                    {
                        request.UseProxyCredentials = true;
                        request.ProxyUserName = ObjProxy.UserName;
                        request.ProxyPassword = ObjProxy.Password;
                    }
                }

                // Unlike RegisterAsync's payload, this one has no isvApiKey field; the rest of the
                // field set and its order are the same.
                var requestobj = new { request.RegistrationKey,  request.FirstName, request.LastName, request.Email, request.Phone, request.Notes, request.ProxyHost, request.ProxyPort, request.UseProxy, request.UseProxyCredentials, request.ProxyUserName, ProxyPassword = new System.Net.NetworkCredential(string.Empty, request.ProxyPassword).Password };


                // UpdateProxyDetailsAsync posts to this same "settings" path with a smaller
                // payload.
                var response = await PostAsync("settings", requestobj);
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<RegistrationResponse>();
                    return response.StatusCode;
                }
                
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "End::ConnectorClient:UpdateRegisterAsync");
                return response.StatusCode;
            }
            catch (Exception ex)
            {
                ConnectorStatus = "ServiceNotStarted";
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ExceptionLevel, "Error::ConnectorClient:UpdateRegisterAsync" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.UIPolicy);
                return null;
            }
        }
        /// <summary>
        /// Posts only the registration key field and the proxy fields to "settings". It returns the
        /// HttpResponseMessage itself whatever the status, so the caller can inspect it. Unlike the
        /// other posting methods, it rethrows after HandleException instead of returning null.
        /// </summary>
        public async Task<object> UpdateProxyDetailsAsync()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ErrorLevel, "Begin::ConnectorClient:UpdateProxyDetailsAsync");
                ProxyInfo proxyInfo = Utility.UtilityInstance.ProxySetting();
                RegistrationRequest request = new RegistrationRequest
                {
                    RegistrationKey = "regKey"
                };

                if (proxyInfo != null)
                {
                    if (!proxyInfo.UseDefault)
                    {
                        if (!string.IsNullOrWhiteSpace(proxyInfo.ProxyAddress) && Convert.ToInt32(proxyInfo.ProxyPort) > 0)
                        {
                            request.ProxyHost = proxyInfo.ProxyAddress;
                            request.ProxyPort = Convert.ToInt32(proxyInfo.ProxyPort);
                            request.UseProxy = true;
                            UriBuilder uriBuilder = new UriBuilder();
                            uriBuilder.Host = proxyInfo.ProxyAddress;
                            uriBuilder.Port = Convert.ToInt32(proxyInfo.ProxyPort);
                        }
                        if (proxyInfo.UseProxyCred == true)
                        {
                            request.UseProxyCredentials = true;
                            request.ProxyUserName = proxyInfo.UserName;
                            request.ProxyPassword = proxyInfo.Password;
                        }
                        UriBuilder uriBuilder2 = new UriBuilder();
                        uriBuilder2.Host = proxyInfo.ProxyAddress;
                        uriBuilder2.Port = Convert.ToInt32(proxyInfo.ProxyPort);
                        uriBuilder2.UserName = proxyInfo.UserName;
                        uriBuilder2.Password = new NetworkCredential(string.Empty, proxyInfo.Password).Password;
                    }
                    else if (proxyInfo.UseProxyCred == true)
                    {
                        request.UseProxyCredentials = true;
                        request.ProxyUserName = proxyInfo.UserName;
                        request.ProxyPassword = proxyInfo.Password;
                    }
                }

                // Only proxy-related fields and RegistrationKey are sent; there are no contact
                // details.
                var requestobj = new { request.RegistrationKey, request.ProxyHost, request.ProxyPort, request.UseProxy, request.UseProxyCredentials, request.ProxyUserName, ProxyPassword = new NetworkCredential(string.Empty, request.ProxyPassword).Password };

                var response = await PostAsync("settings", requestobj);

                if (response.IsSuccessStatusCode)
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.ErrorLevel, "ConnectorClient:UpdateProxyDetailsAsync: Updated proxy details to JAMC successfully.");
                }
                else
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.ErrorLevel, "ConnectorClient:UpdateProxyDetailsAsync: Request failed. Status code :" + response.StatusCode.ToString());
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ErrorLevel, "End::ConnectorClient:UpdateProxyDetailsAsync()");
                // Boxed as object; UpdateProxyDetails casts it back to HttpResponseMessage.
                return response;
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ExceptionLevel, "Error::ConnectorClient:UpdateProxyDetailsAsync" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.UIPolicy);
                throw ex;
            }
        }
        /// <summary>
        /// Nulling the field makes a second Dispose call do nothing. Any request made after Dispose
        /// reaches a null client.
        /// </summary>
        public void Dispose()
        {
            if (client != null)
            {
                client.Dispose();
                client = null; //turn the reference to null 
            }
        }

        /// <summary>
        /// Blocks on RegisterAsync through Result and returns its HttpStatusCode or null. An
        /// exception that escapes RegisterAsync arrives wrapped in an AggregateException, which is
        /// logged here and rethrown.
        /// </summary>
        public object Response(string jamRegistrationkey , string jamFirstName, string jamLastName, string jamEmail,string jamPhone,string jamNotes)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "Begin::ConnectorClient:Response()");
             
                var hostresult = RegisterAsync(jamRegistrationkey, jamFirstName, jamLastName, jamEmail, jamPhone, jamNotes);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "End::ConnectorClient:Response()");
               
                return hostresult.Result;
            }
            catch(Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ErrorLevel, "Exception::ConnectorClient:Response() : "+ex.Message);
               
                throw ex;
            }
            
        }
        /// <summary>
        /// Blocking wrapper for UpdateRegisterAsync. It returns the HttpStatusCode, or null when
        /// the async call swallowed an exception.
        /// </summary>
        public object UpdateRegResponse(string jamRegistrationkey, string jamFirstName, string jamLastName, string jamEmail, string jamPhone, string jamNotes)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "Begin::ConnectorClient:Response()");
             

                var hostresult = UpdateRegisterAsync(jamRegistrationkey, jamFirstName, jamLastName, jamEmail, jamPhone, jamNotes);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "End::ConnectorClient:Response()");
               
                return hostresult.Result;
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ErrorLevel, "Exception::ConnectorClient:UpdateRegResponse() : " + ex.Message);

               
                throw ex;
            }

        }
        /// <summary>
        /// Blocking wrapper for GetRegistrationDetailAsync. It returns a RegistrationRequest, an
        /// HttpStatusCode or null, and on success it also refreshes RegistrationRequestData.
        /// </summary>
        public object GetJAMRegDetail()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "Begin::ConnectorClient:Response()");
              
                var hostresult = GetRegistrationDetailAsync();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "End::ConnectorClient:Response()");
                    
                return hostresult.Result;
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ErrorLevel, "Exception::ConnectorClient:GetJAMRegDetail() : " + ex.Message);
                
                throw ex;
            }

        }
        /// <summary>
        /// Blocking wrapper for RefreshAsync. It returns a ConnectorState, an HttpStatusCode or
        /// null, and a success also updates ConnectorStateData.
        /// </summary>
        public object GetJAMStateDetail()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "Begin::ConnectorClient:Response()");
             

                var hostresult = RefreshAsync();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "End::ConnectorClient:Response()");
              
                return hostresult.Result;
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ErrorLevel, "Exception::ConnectorClient:GetJAMRegDetail() : " + ex.Message);
               
                throw ex;
            }

        }

        /// <summary>
        /// Blocks on UpdateProxyDetailsAsync. The cast works because that method returns the
        /// HttpResponseMessage itself. Its rethrown exceptions surface here as an
        /// AggregateException from Result.
        /// </summary>
        public HttpResponseMessage UpdateProxyDetails()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "Begin::ConnectorClient:UpdateProxyDetails()");
                var hostresult = UpdateProxyDetailsAsync();
                HttpResponseMessage hostResMessage = null; 
                if(hostresult != null)
                {
                    hostResMessage = (HttpResponseMessage)hostresult.Result;
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "End::ConnectorClient:UpdateProxyDetails()");
               
                return hostResMessage;
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ErrorLevel, "Exception::ConnectorClient:UpdateProxyDetails() : " + ex.Message);

                throw ex;
            }

        }

        /// <summary>
        /// Blocking wrapper for UpdateJamcScheduleAsync. It returns the HttpStatusCode, or null
        /// after an exception.
        /// </summary>
        public object UpdateJamcResponse(DiscoveryParams objDiscoveryParams)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "Begin::ConnectorClient:Response()");
           
                var hostresult = UpdateJamcScheduleAsync(objDiscoveryParams);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "End::ConnectorClient:Response()");
           
                return hostresult.Result;
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ErrorLevel, "Exception::ConnectorClient:UpdateJamcResponse() : " + ex.Message);
               
                throw ex;
            }

        }
        /// <summary>
        /// Copies DiscoveryType, Recurrence and AddressRanges from the argument into a new
        /// DiscoveryParams, adds the proxy fields by the same rules as RegisterAsync, and posts to
        /// "scheduleddiscovery". It returns the status code either way. A null argument throws
        /// while the object is built; the catch then sets "ServiceNotStarted", calls
        /// HandleException and returns null.
        /// </summary>
        public async Task<object> UpdateJamcScheduleAsync(DiscoveryParams objdiscoveryParams)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "Begin::ConnectorClient:UpdateJamcScheduleAsync");
              
                ProxyInfo proxyInfo = Utility.UtilityInstance.ProxySetting();
                // A fresh object is built so the caller's DiscoveryParams gets no proxy fields
                // written into it.
                DiscoveryParams request = new DiscoveryParams
                {
                    DiscoveryType = objdiscoveryParams.DiscoveryType,
                    Recurrence = objdiscoveryParams.Recurrence,
                    AddressRanges= objdiscoveryParams.AddressRanges

                };

                if (proxyInfo != null)
                {
                    if (!proxyInfo.UseDefault)
                    {
                        if (!string.IsNullOrWhiteSpace(proxyInfo.ProxyAddress) && Convert.ToInt32(proxyInfo.ProxyPort) > 0)
                        {
                            request.ProxyHost = proxyInfo.ProxyAddress;
                            request.ProxyPort = Convert.ToInt32(proxyInfo.ProxyPort);
                            request.UseProxy = true;
                            UriBuilder uriBuilder = new UriBuilder();
                            uriBuilder.Host = proxyInfo.ProxyAddress;
                            uriBuilder.Port = Convert.ToInt32(proxyInfo.ProxyPort);
                        }
                        if (proxyInfo.UseProxyCred == true)
                        {
                            request.UseProxyCredentials = true;
                            request.ProxyUserName = proxyInfo.UserName;
                            request.ProxyPassword = proxyInfo.Password;
                        }
                        UriBuilder uriBuilder2 = new UriBuilder();
                        uriBuilder2.Host = proxyInfo.ProxyAddress;
                        uriBuilder2.Port = Convert.ToInt32(proxyInfo.ProxyPort);
                        uriBuilder2.UserName = proxyInfo.UserName;
                        uriBuilder2.Password = new System.Net.NetworkCredential(string.Empty, proxyInfo.Password).Password;
                    }
                    else if (proxyInfo.UseProxyCred == true)
                    {
                        request.UseProxyCredentials = true;
                        request.ProxyUserName = proxyInfo.UserName;
                        request.ProxyPassword = proxyInfo.Password;
                    }
                }
                // Only the schedule fields and the proxy fields are serialized, with the password
                // turned into plain text as in RegisterAsync.
                var requestobj = new { request.DiscoveryType, request.Recurrence,request.AddressRanges, request.ProxyHost, request.ProxyPort, request.UseProxy, request.UseProxyCredentials, request.ProxyUserName, ProxyPassword = new System.Net.NetworkCredential(string.Empty, request.ProxyPassword).Password };

                var response = await PostAsync("scheduleddiscovery", requestobj);

                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<DiscoveryParams>();
                    return response.StatusCode;
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "End::ConnectorClient:UpdateJamcScheduleAsync");
                return response.StatusCode;
            }
            catch (Exception ex)
            {
                ConnectorStatus = "ServiceNotStarted";
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ExceptionLevel, "Error::ConnectorClient:UpdateJamcScheduleAsync" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.UIPolicy);
                return null;
            }
        }


        /// <summary>
        /// ToString on the result gives the raw body text on success, or the status name (for
        /// example "NotFound") on an unsuccessful reply. When the async method returned null after
        /// an exception, ToString throws NullReferenceException, which is logged and rethrown.
        /// </summary>
        public string GetJAMCSchdeuleDetail()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "Begin::ConnectorClient:Response()");
             
                var hostresult = GetJamcScheduleStatusAsync();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "End::ConnectorClient:Response()");
              
                return hostresult.Result.ToString();
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ErrorLevel, "Exception::ConnectorClient:GetJAMCSchdeuleDetail() : " + ex.Message);
              
                throw ex;
            }
        }

        /// <summary>
        /// GETs "scheduleddiscovery" and returns the body as an unparsed string on success.
        /// Otherwise it returns the HttpStatusCode, or null after an exception, setting
        /// ConnectorStatus in both of those cases.
        /// </summary>
        public async Task<object> GetJamcScheduleStatusAsync()
        {
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "Begin::ConnectorClient:GetJamcScheduleStatusAsync");
           
            CurrentVersion = string.Empty;
            try
            {
                HttpResponseMessage response = await GetAsync("scheduleddiscovery");

                if (response.IsSuccessStatusCode)
                {
                    
                    return  await response.Content.ReadAsStringAsync();
               }
                ConnectorStatus = response.StatusCode.ToString();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "End::ConnectorClient:GetJamcScheduleStatusAsync");
                return response.StatusCode;
            }
            catch (Exception ex)
            {
                ConnectorStatus = "ServiceNotStarted";
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ExceptionLevel, "Error::ConnectorClient:GetJamcScheduleStatusAsync" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Sends only while the client's BaseAddress equals a Uri rebuilt from the baseAddress
        /// property; otherwise it logs and returns null instead of a task. Awaiting that null
        /// throws NullReferenceException in the caller, whose catch block then handles it. The body
        /// is written by the camel-case formatter.
        /// </summary>
        private Task<HttpResponseMessage> PostAsync<T>(string requestUri, T value)
		{
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "::ConnectorClient:PostAsync");
			if (client.BaseAddress == new Uri(baseAddress))
			{
				return client.PostAsync(requestUri, value, formatter);
			}
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.ErrorLevel, "::ConnectorClient:PostAsync:Baseaddress doesn't match");
            return null;
		}

		/// <summary>
		/// The catch only sees exceptions raised while the request is being started, such as a null
		/// client after Dispose. Network and timeout failures are stored in the returned task and
		/// surface when the caller awaits it.
		/// </summary>
		private Task<HttpResponseMessage> GetAsync(string requestUri)
		{
			try
			{
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "::ConnectorClient:GetAsync");
               
				return client.GetAsync(requestUri);
			}
			catch (Exception ex)
			{
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ExceptionLevel, "Error::ConnectorClient:GetAsync:" + ex.Message);
               
				throw ex;
			}

		}

		/// <summary>
		/// Uses the same camel-case formatter as PostAsync but has no base-address check.
		/// </summary>
		private Task<HttpResponseMessage> PutAsync<T>(string requestUri, T value)
		{
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "::ConnectorClient:PutAsync");
			return client.PutAsync(requestUri, value, formatter);
		}

		/// <summary>
		/// Produces indented JSON with camel-cased names, so a FirstName member becomes "firstName"
		/// on its own line. It uses its own settings, not the formatter field.
		/// </summary>
		private static Task<string> SerializeAsync<T>(T value)
		{
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.VerboseLevel, "::ConnectorClient:SerializeAsync");

            // Json.NET 13 has no SerializeObjectAsync; the serialization runs as a task instead.
            return Task.Run(() => JsonConvert.SerializeObject(
				value,
				Formatting.Indented,
				new JsonSerializerSettings
				{
					ContractResolver = new CamelCasePropertyNamesContractResolver()
				}));
		}

        //Converting normal string to secure string
        public static SecureString GetSecureStringFromString(string input)
        {
            // Characters are appended in order, so the result holds the same text as the input. An
            // empty string gives an empty SecureString, and a null input throws
            // NullReferenceException in the foreach.
            SecureString completedSecureString = new SecureString();
            foreach (char c in input)
            {
                //append char one by one
                completedSecureString.AppendChar(c);
            }
            //set read only
            completedSecureString.MakeReadOnly();
            // The returned instance is read-only, so further AppendChar calls throw. SecureString
            // is IDisposable, and nothing here disposes the instance it returns.
            return completedSecureString;
        }
    }
}
