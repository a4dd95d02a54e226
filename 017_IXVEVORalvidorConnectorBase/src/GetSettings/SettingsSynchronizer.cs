using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Base.GetSettings
{
    /// <summary>
    /// Communicates and receives data from cloud.
    /// </summary>
    public class SettingsSynchronizer : ISettingsSynchronizer
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(SettingsSynchronizer));
        private readonly IRalvidorJsonClient ralvidorJsonClient;
        private readonly ICloudProxyData cloudProxyData;
        private readonly IConfigFile configFile;
        private readonly ICloudProxyAuditLogger log;
        private const string componentName = "IXVEVO.Ralvidor.Connector.Base.SettingsSynchronizer";

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsSynchronizer" /> class.
        /// </summary>
        public SettingsSynchronizer(IRalvidorJsonClient jsonClient, ICloudProxyData cloudProxyData, IConfigFile configFile, ICloudProxyAuditLogger log)
        {
            // The name reported on a null client differs from the parameter's name.
            Guard.ArgumentNotNull(jsonClient, "serverRestComm");
            Guard.ArgumentNotNull(cloudProxyData, nameof(cloudProxyData));
            Guard.ArgumentNotNull(configFile, nameof(configFile));
            Guard.ArgumentNotNull(log, nameof(log));

            this.ralvidorJsonClient = jsonClient;
            this.cloudProxyData = cloudProxyData;
            this.configFile = configFile;
            this.log = log;
        }


        /// <summary>
        /// Sync settings as an asynchronous operation.
        /// </summary>
        /// <returns></returns>
        public async Task<bool> SyncSettingsAsync(string address)
        {
            // An unregistered connector never contacts the cloud and reports false.
            if (!cloudProxyData.IsRegistered)
            {
                return false;
            }

            try
            {
                Tracer.DebugMsg("Getting configuration settings...");


                ConnectorConfigurationSettings connectorConfigurationSettings = null;

                // A null address falls back to the default settings endpoint.
                address = address ?? "/ProxyAPI/Settings/ConnectorConfig";

                var responseBody = await ralvidorJsonClient.GetAsync<ConnectorConfigurationSettings>(address);

                if (responseBody != null)
                {
                    log.LogAction(componentName, "ConnectorConfigurationSettings retrieved");
                    connectorConfigurationSettings = responseBody;
                }
                else
                {
                    log.LogError(componentName, "Unable to retrieve ConnectorConfigurationSettings due to null response");
                }

                if (connectorConfigurationSettings != null)
                {
                    Tracer.InfoMsg("Configuration settings successfully retrieved");
                    // Cloud flags and the announcement key are applied to the shared proxy data
                    // before the config file is written, so they take effect even if the
                    // write-back below fails.
                    cloudProxyData.IsExtendedFmx = connectorConfigurationSettings.ExtendedFmxFlag;
                    cloudProxyData.RequireRemoteEWSCSRFProtection = connectorConfigurationSettings.RemoteEWSCSRFProtectionFlag;
                    Tracer.InfoMsg("connectorId={0}", null, connectorConfigurationSettings.ConnectorId ?? "<empty>");
                    cloudProxyData.AnnouncementKey = connectorConfigurationSettings.AnnouncementKey;
                    // A null result from the config file skips the report to the cloud, and the
                    // method returns false.
                    var returnSettings = configFile.SetConnectorConfigurationSettings(connectorConfigurationSettings);
                    if (returnSettings != null)
                    {
                        try
                        {
                            Tracer.DebugMsg("Sending configuration settings back to cloud...");

                            HttpResponseMessage message = await ralvidorJsonClient.PutAsync("/ProxyAPI/Settings/UpdateConnectorConfig", returnSettings);
                            if (message != null)
                            {
                                if (message.StatusCode == HttpStatusCode.OK)
                                {
                                    log.LogAction(componentName, "ConnectorConfigurationSettings retrieved");
                                }
                                else
                                {
                                    log.LogError(componentName, "Unable to retrieve ConnectorConfigurationSettings");
                                }
                            }
                            else
                            {
                                log.LogError(componentName, "Unable to update ConnectorConfigurationSettins due to null response");
                            }

                            Tracer.InfoMsg("Configuration settings successfully sent to cloud");
                            // Returns true only when the PUT completes with an OK status; a
                            // non-OK status or a null response is logged and returns false.
                            return message != null && message.StatusCode == HttpStatusCode.OK;
                        }
                        catch (Exception e)
                        {
                            // A failed report back to the cloud falls through to return false,
                            // although the settings were already applied locally.
                            Tracer.ErrorMsg("Unexpected exception found when trying to send configuration settings to cloud", e);
                        }
                    }
                }
                else
                {
                    Tracer.InfoMsg("Failed to retrieve configuration settings");
                }
            }
            catch (Exception e)
            {
                Tracer.ErrorMsg("Unexpected exception found when trying to retrieve configuration settings", e);
            }


            return false;
        }
    }
}
