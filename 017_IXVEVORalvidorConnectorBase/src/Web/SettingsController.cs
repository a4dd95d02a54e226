using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Web.Http;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Code;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    /// <summary>
    /// Represents a connector's general settings.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// The registration key used by the connector.
        /// </summary>
        public string RegistrationKey { get; set; }

        /// <summary>
        /// The reason this connector is being installed.
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        /// True if the connector is going to use the web proxy.
        /// </summary>
        public bool UseProxy { get; set; }

        /// <summary>
        /// The proxy host if the connector is using a web proxy.
        /// </summary>
        public string ProxyHost { get; set; }

        /// <summary>
        /// The proxy port if the connector is using a web proxy.
        /// </summary>
        public int? ProxyPort { get; set; }

        /// <summary>
        /// True if the proxy uses authentication
        /// </summary>
        public bool UseProxyCredentials { get; set; }

        /// <summary>
        /// The proxy user name if the connector is using a web proxy that uses authentication.
        /// </summary>
        public string ProxyUserName { get; set; }

        /// <summary>
        /// The proxy password if the connector is using a web proxy that uses authentication.
        /// </summary>
        public string ProxyPassword { get; set; }

        /// <summary>
        /// The Isv API Key to use for Isv Registration.
        /// </summary>
        public string IsvApiKey { get; set; }

        /// <summary>
        /// Version of the connector
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// The connectors Guid we've been provisioned 
        /// </summary>
        public string ConnectorGuid { get; set; }
        
        /// <summary>
        /// The connectors Id we've been provisioned.
        /// </summary>
        public string ConnectorId { get; set; }

        /// <summary>
        /// Used to notify/set the apikey that the UI should use for operations until otherwise informed.
        /// </summary>
        public string ApiKey { get; set; }
    }

    [RoutePrefix("api/settings")]
    public class SettingsController : BaseInternalController
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof (SettingsController));

        private readonly IConnector cloudProxy;
        private readonly IRalvidorJsonClient ralvidorJsonClient;
        private readonly ICloudProxyData cloudProxyData;
        private readonly IConnectorHost connectorHost;

        /// <summary>
        /// This is the maximum length of Notes. Other strings checked by ValidateString are limited
        /// to 1024 characters.
        /// </summary>
        private const int DefaultNotesLength = 512;

        public SettingsController(IConnector cloudProxy, IRalvidorJsonClient ralvidorJsonClient, ICloudProxyData cloudProxyData, IConnectorHost connectorHost)
        {
            Guard.ArgumentNotNull(cloudProxy, "cloudProxy");
            this.cloudProxy = cloudProxy;

            Guard.ArgumentNotNull(ralvidorJsonClient, "ralvidorJsonClient");
            this.ralvidorJsonClient = ralvidorJsonClient;

            Guard.ArgumentNotNull(cloudProxyData, "cloudProxyData");
            this.cloudProxyData = cloudProxyData;

            Guard.ArgumentNotNull(connectorHost, "connectorHost");
            this.connectorHost = connectorHost;
        }

        /// <summary>
        /// Gets the settings associated with this connector.
        /// </summary>
        /// <returns>The settings associated with this connector.</returns>
        [Route("")]
        [AllowAnonymousAccess]
        public Settings Get()
        {
            Tracer.DebugMsg("Entering SettingsController Get Method");
            var result = GetSettings();
            Tracer.DebugMsg("Exiting SettingsController Get Method");
            return result;
        }

        /// <summary>
        /// Sets the settings associated with this connector.
        /// </summary>
        /// <param name="settings">The settings to apply to this connector.</param>
        /// <returns>The settings associated with this connector.</returns>
        [Route("")]
        [AllowAnonymousAccess]
        public async Task<Settings> Post(Settings settings)
        {
            Guard.ArgumentNotNull(settings, "settings");
            Tracer.DebugMsg("Entering SettingsController Post Method");

            // This route only updates configuration; ISV registration goes through PostIsvAsync.
            if (settings.IsvApiKey != null)
            {
                Tracer.DebugMsg("settings.IsApiKey is not null.  Throwing HttpException");
                ThrowHttpException(HttpStatusCode.BadRequest, "Error while processing JACC registration: Isv Api Key should not be provided for this request.");
            }

            // ThrowHttpException throws HttpResponseException, which the ArgumentException
            // handlers here do not catch.
            try
            {
                // Proxy settings are stored before the configuration step, so a 400 from the next
                // block still leaves them applied. BuildWebProxy edits the current
                // WebProxyInformation in place when one exists.
                var webProxyInformation = BuildWebProxy(settings);
                cloudProxy.WebProxyInformation = webProxyInformation;
            }
            catch (ArgumentException)
            {
                ThrowHttpException(HttpStatusCode.BadRequest, "Error in Web Proxy Settings.");
            }

            try
            {
                // BuildConfiguration returns cloudProxy.Configuration itself when it is set. The
                // registration key and notes are therefore changed on that object before the
                // server update is sent.
                var identification = BuildConfiguration(settings);
                var info = identification.CloudProxyInformation;
                info.UpdateReason = "settings_post";
                await cloudProxy.UpdateConfigurationWithServerUpdateAsync(identification.RegistrationKey, info);

                // Only whether a key is set is logged, never its value.
                Tracer.DebugMsg("Configuration.RegistrationKey = " + MaskSecret(identification.RegistrationKey));
                Tracer.DebugMsg("Configuration.Version         = " + identification.Version);
                Tracer.DebugMsg("Configuration.Notes           = " + identification.CloudProxyInformation.InstallInfo);
            }
            catch (ArgumentException)
            {
                ThrowHttpException(HttpStatusCode.BadRequest, "Error in Install Info and Contacts.");
            }

            Settings result = GetSettings();

            Tracer.DebugMsg("Exiting SettingsController Post Method");
            return result;
        }

        [Route("isv")]
        [AllowAnonymousAccess]
        public async Task<Settings> PostIsvAsync(Settings settings)
        {
            Guard.ArgumentNotNull(settings, "settings");

            // RegistrationKey and IsvApiKey must be both present, which registers, or both absent,
            // which only updates the server record.
            if (settings.IsvApiKey == null && settings.RegistrationKey != null)
            {
                ThrowHttpException(HttpStatusCode.BadRequest, "Error while processing JACC registration: Isv API Key was not provided in request.");
            }

            if (settings.IsvApiKey != null && settings.RegistrationKey == null)
            {
                ThrowHttpException(HttpStatusCode.BadRequest, "Error while processing JACC registration: Registration Key was not provided in request.");

            }


            try
            {
                cloudProxy.WebProxyInformation = BuildWebProxy(settings);

            }
            catch (ArgumentException)
            {
                ThrowHttpException(HttpStatusCode.BadRequest, "Error in Web Proxy Settings.");           
            }

            var identification = new CloudProxyIdentification();

            try
            {
                // Marks this connector as JaccIsv and stamps the host's intrinsic id for that type
                // before either branch below uses the configuration.
                identification = BuildInstallInfoAndContacts(settings);
                cloudProxy.Configuration.CloudProxyInformation.CloudProxyType =
                    CloudProxyInformationCloudProxyType.JaccIsv;
                cloudProxy.Configuration.CloudProxyInformation.CloudProxyTypeSpecified = true;
                cloudProxy.Configuration.CloudProxyInformation.InstallInfo = identification.CloudProxyInformation.InstallInfo;
                cloudProxy.Configuration.CloudProxyInformation.IntrinsicId =
                    connectorHost.GetIntrinsicId(CloudProxyInformationCloudProxyType.JaccIsv);
            }
            catch (ArgumentException)
            {
                ThrowHttpException(HttpStatusCode.BadRequest, "Error in Install Info and Contacts.");
            }

            string proxyApiKey = null;
            if (settings.RegistrationKey != null && settings.IsvApiKey != null)
            {
                Tracer.InfoMsg("PostIsvAsync - Registering Connector...");
                try
                {
                    // The returned API key goes back in the result for the UI to use. On the
                    // update branch ApiKey stays null.
                    proxyApiKey =
                        await cloudProxy.RegisterIsvCustomerAsync(settings.RegistrationKey, settings.IsvApiKey, settings.Version);
                    cloudProxy.UpdateConfigurationWithoutServerUpdate(settings.RegistrationKey, identification.CloudProxyInformation);
                }
                catch (InvalidOperationException e)
                {
                    // An InvalidOperationException from registration is reported as an already
                    // registered connector.
                    Tracer.InfoMsg("PostIsvAsync - returning BadRequest", e);
                    ThrowHttpException(HttpStatusCode.BadRequest, "Connector is already registered.");
                }
                catch (RalvidorJsonClientException e)
                {
                    // Only a 400 from the cloud is passed to the caller with its message; other
                    // statuses are rethrown as they are.
                    if (e.StatusCode == HttpStatusCode.BadRequest)
                    {
                        ThrowHttpException(HttpStatusCode.BadRequest, e.Message);
                    }
                    throw;
                }
            }
            else
            {
                try
                {
                    var info = cloudProxy.Configuration.CloudProxyInformation;
                    info.UpdateReason = "isv_registration";
                    info.IntrinsicId = cloudProxy.Configuration.CloudProxyInformation.IntrinsicId;
                    var response = await ralvidorJsonClient.PutAsync<CloudProxyInformation, HttpResponseMessage>("/ProxyAPI/Proxies/CloudProxyInformation", info);
                    // A null or unsuccessful response is only logged; the request still returns
                    // the current settings.
                    if (response == null || (!response.IsSuccessStatusCode))
                    {
                        Tracer.InfoMsg("Attempt to update cloud proxy information returned a null response.");
                    }
                }
				catch (WebException ex)
                {
                    // Every network failure is answered with 400, and only the message tells them
                    // apart.
                    switch (ex.Status)
                    {
                        case WebExceptionStatus.NameResolutionFailure:
                        {
                            const string message =
                                "Service could not update settings. Check your network connection. Returning fault status: Network unavailable.";
                            Tracer.DebugMsg(message);
                            ThrowHttpException(HttpStatusCode.BadRequest, message);
                        }
                            // ThrowHttpException always throws. The break is here because C# needs
                            // each case section to end in a jump the compiler can see.
                            break;

                        case WebExceptionStatus.ConnectFailure:
                        {
                            const string message =
                                "Service could not update settings. Service unavailable. Returning fault status: No server contact.";
                            Tracer.DebugMsg(message);
                            ThrowHttpException(HttpStatusCode.BadRequest, message);
                        }
						    break;
                        default:
                        {
                            const string message =
                                "Posted update to RALVIDOR cloud did not succeed. Returning fault status: Invalid connector";
                            Tracer.DebugMsg(message);
                            ThrowHttpException(HttpStatusCode.BadRequest, message);
                        }
						    break;
                    }
                }
            }

            var result = GetSettings();
            result.ApiKey = proxyApiKey;

            return result;
        }

        /// <summary>
        /// The message is sent as a JSON string body with the given status.
        /// </summary>
        private static void ThrowHttpException(HttpStatusCode status, string message)
        {
            HttpResponseMessage response = new HttpResponseMessage
                                           {
                                               StatusCode = status,
                                               Content = new ObjectContent<string>(message, new JsonMediaTypeFormatter())
                                           };

            throw new HttpResponseException(response);
        }

        private WebProxyInformation BuildWebProxy(Settings settings)
        {
            var webProxyInformation = cloudProxy.WebProxyInformation ?? new WebProxyInformation();

            // A host and a positive port are both needed to record a user-defined proxy. With
            // UseProxy false the host and port are still stored, but the selection is UseNone.
            // Otherwise the default proxy is selected, and any earlier host and port are left as
            // they were.
            if (!String.IsNullOrWhiteSpace(settings.ProxyHost) && settings.ProxyPort > 0)
            {
                webProxyInformation.WebProxySelection = settings.UseProxy ? WebProxySelection.UseUserDefined : WebProxySelection.UseNone;
                webProxyInformation.UserDefinedServer = ValidateUriString(settings.ProxyHost);
                webProxyInformation.UserDefinedPort = settings.ProxyPort ?? 0;
            }
            else
            {
                webProxyInformation.WebProxySelection = WebProxySelection.UseDefault;
            }

            if (!String.IsNullOrWhiteSpace(settings.ProxyUserName))
            {
                webProxyInformation.UseCredentials = settings.UseProxyCredentials;
                webProxyInformation.IsUserStored = true;
                // "********" is the placeholder GetSettings sends back, so posting it unchanged
                // keeps the stored user name or password.
                if (settings.ProxyUserName != "********")
                    webProxyInformation.UserName = ValidateString(settings.ProxyUserName, false, 0);
                if (settings.ProxyPassword != "********")
                    webProxyInformation.Password = ValidateString(settings.ProxyPassword, false, 0);
            }
            else
            {
                // A blank user name turns credentials off, but the stored user name and password
                // values are not cleared.
                webProxyInformation.UseCredentials = false;
                webProxyInformation.IsUserStored = false;
            }

            return webProxyInformation;
        }

        private CloudProxyIdentification BuildConfiguration(Settings settings)
        {
            CloudProxyIdentification identification = cloudProxy.Configuration ?? new CloudProxyIdentification();
            if (identification.CloudProxyInformation == null)
                identification.CloudProxyInformation = new CloudProxyInformation();

            identification.RegistrationKey = ValidateString(settings.RegistrationKey, false, 0);

            var cloudProxyIdentification = BuildInstallInfoAndContacts(settings);
            identification.CloudProxyInformation.InstallInfo = cloudProxyIdentification.CloudProxyInformation.InstallInfo;

            return identification;
        }

        /// <summary>
        /// Checks Notes against DefaultNotesLength on a fresh object and never touches cloudProxy.
        /// </summary>
        private static CloudProxyIdentification BuildInstallInfoAndContacts(Settings settings)
        {
            var identification = new CloudProxyIdentification();
            if (identification.CloudProxyInformation == null)
                identification.CloudProxyInformation = new CloudProxyInformation();

            identification.CloudProxyInformation.InstallInfo = ValidateString(settings.Notes, true, DefaultNotesLength);
            return identification;
        }

        /// <summary>
        /// Stored proxy credentials come back as "********". Host and port are returned only when
        /// the host is non-blank and the port positive, which matches what BuildWebProxy records.
        /// </summary>
        private Settings GetSettings()
        {
            Tracer.DebugMsg("Entering GetSettings");
            Settings result = new Settings();

            if (cloudProxy != null)
            {
                var identification = cloudProxy.Configuration;
                if (identification != null)
                {
                    result.RegistrationKey = identification.RegistrationKey;
                    result.Version = identification.Version;
                    result.ConnectorGuid = identification.CloudProxyID;
                    result.ConnectorId = cloudProxyData.ConnectorId.ToString();

                    var info = identification.CloudProxyInformation;
                    if (info != null)
                    {
                        result.Notes = info.InstallInfo;
                    }
                }

                var webProxyInformation = cloudProxy.WebProxyInformation;
                if (webProxyInformation != null)
                {
                    if (!String.IsNullOrWhiteSpace(webProxyInformation.UserDefinedServer) && webProxyInformation.UserDefinedPort > 0)
                    {
                        result.UseProxy = webProxyInformation.WebProxySelection == WebProxySelection.UseUserDefined;
                        result.ProxyHost = webProxyInformation.UserDefinedServer;
                        result.ProxyPort = webProxyInformation.UserDefinedPort != 0 ? webProxyInformation.UserDefinedPort : (int?)null;
                    }

                    if (webProxyInformation.IsUserStored)
                    {
                        result.UseProxyCredentials = webProxyInformation.UseCredentials;
                        result.ProxyUserName = "********";
                        result.ProxyPassword = "********";
                    }     
                }
            }


            Tracer.DebugMsg("Settings.RegistrationKey = " + MaskSecret(result.RegistrationKey));
            Tracer.DebugMsg("Settings.Version         = " + result.Version);
            Tracer.DebugMsg("Settings.Notes           = " + result.Notes);
            Tracer.DebugMsg("Exiting GetSettings");
            return result;
        }

        private static string MaskSecret(string secret)
        {
            // Null or empty input is returned as is, so the log still shows whether a key was set.
            return String.IsNullOrEmpty(secret) ? secret : "********";
        }

        /// <summary>
        /// Null and empty strings pass. The limit is length when validLength is true and 1024
        /// otherwise. For example, a 600-character note checked against 512 throws "string length
        /// exceeded 512 characters."
        /// </summary>
        private static string ValidateString(string input, bool validLength, int length)
        {
            if (!String.IsNullOrEmpty(input))
            {
                var validateLength = validLength ? length : 1024;

                if (input.Length > validateLength)
                {
                    throw new ArgumentException("string length exceeded " + validateLength + " characters.");
                }
            }

            return input;
        }

        internal static string ValidateUriString(string uri)
        {
            string output;
            if (!String.IsNullOrEmpty(uri))
            {
                try
                {
                    var tempUri = new Uri(uri);
                    output = tempUri.Host;
                }
                catch (UriFormatException)
                {
                    //normal uri construction will fail if there is no http(s) scheme, so we need to verify its a hostname only.
                    if (Uri.CheckHostName(uri) == UriHostNameType.Unknown)
                    {
                        throw new ArgumentException("invalid uri string");
                    }
                    output = uri;
                }
            }
            else
                return uri;
            
            return output;
        }
    }
}
