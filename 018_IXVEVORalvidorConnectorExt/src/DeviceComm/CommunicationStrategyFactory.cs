using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Plugins;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Ext.Credentials;
using IXVEVO.Ralvidor.Connector.Ext.Persist;
using IXVEVO.Ralvidor.Connector.Ext.Wpp;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// Picks one communication strategy per device. OAuth is checked first, then legacy, then
    /// cross-pool, with default as the fallback.
    /// </summary>
    public class CommunicationStrategyFactory: ICommunicationStrategyFactory
    {
        private static readonly IXVEVO.Ralvidor.Common.Diagnostic.ITracer Tracer = IXVEVO.Ralvidor.Common.Diagnostic.InstrumentationFactory.CreateTracer("CommunicationStrategyFactory", typeof(CommunicationStrategyFactory));
        private readonly ICloudProxyData cloudProxyData;
        private readonly ICredentialStore credentialsStore;
        private readonly IIsvCredManager isvCredManager;
        private readonly IDeviceDS deviceDS;
        private readonly ICredentialsHelper credentialsHelper;
        private readonly ICommunicationHelper communicationHelper;
        private readonly IDeviceTokenClient deviceTokenClient;
        private readonly IJamServicesWppClient jamServicesWppClient;

        public const string OauthMclevel = "EN";
        public const string DefaultMinOauthMcversion = "7.00";

        /// <summary>
        /// Read from the MIN_OAUTH_MCVERSION environment variable on every access, falling back to
        /// "7.00". The value is never cached, so changes to the variable take effect at once.
        /// </summary>
        internal  static System.Version MinOauthMcversion
        {
            get
            {
                var minOauthMcversion = Mcid.GetMcidVersion(System.Environment.GetEnvironmentVariable("MIN_OAUTH_MCVERSION"), true);

                if (minOauthMcversion == null)
                {
                    Tracer.WarningMsg("MinOauthMcversion ENV Var MIN_OAUTH_MCVERSION not found");
                    minOauthMcversion = Mcid.GetMcidVersion(DefaultMinOauthMcversion);

                }

                Tracer.DebugMsg("MinOauthMcversion returning version={0}", null, minOauthMcversion);
                return minOauthMcversion; 
            }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="CommunicationStrategyFactory"/> class.
        /// </summary>
        public CommunicationStrategyFactory(ICloudProxyData cloudProxyData, ICredentialStore credentialsStore, IIsvCredManager isvCredManager, IDeviceDS deviceDS, ICredentialsHelper credentialsHelper, IDeviceTokenClient deviceTokenClient, ICommunicationHelper communicationHelper, IJamServicesWppClient jamServicesWppClient)
        {
            this.cloudProxyData = cloudProxyData;
            this.credentialsStore = credentialsStore;
            this.isvCredManager = isvCredManager;
            this.deviceDS = deviceDS;
            this.credentialsHelper = credentialsHelper;
            this.deviceTokenClient = deviceTokenClient;
            this.communicationHelper = communicationHelper;
            this.jamServicesWppClient = jamServicesWppClient;
        }

        public ICommunicationStrategy CreateCommunicationStrategy(DeviceIdentifier deviceIdentifier, string mcid)
        {
            ICommunicationStrategy commStrategy;

            // OAuth wins over the legacy and cross-pool flags. If both of those flags are set,
            // legacy is used.
            if (IsOAuth(deviceIdentifier, mcid))
            {
                commStrategy = new OAuthCommunicationStrategy(this.deviceTokenClient, this.jamServicesWppClient, this.communicationHelper);
                Tracer.DebugMsg("OAuthStrategy used");
            }
            else if (cloudProxyData.LegacyCommStrategy)
            {
                commStrategy = new LegacyCommunicationStrategy(credentialsHelper, communicationHelper, cloudProxyData);
                Tracer.DebugMsg("LegacyStrategy used");
            }
            else if (cloudProxyData.CrossPoolCommStrategy)
            {
                commStrategy = new CrossPoolCommunicationStrategy(communicationHelper, credentialsHelper, cloudProxyData, isvCredManager);
                Tracer.DebugMsg("CrossPoolStrategy used");
            }
            else
            {
                commStrategy = new DefaultCommunicationStrategy(credentialsStore, isvCredManager, deviceDS, credentialsHelper, communicationHelper, cloudProxyData);
                Tracer.DebugMsg("DefaultStrategy used");
            }

            return commStrategy;
        }

        /// <summary>
        /// OAuth needs a non-null MCID, a WPP-connected device, and an MCID that parses with level
        /// "EN" and a version of at least MinOauthMcversion. If any of these fails, the result is
        /// false.
        /// </summary>
        public static bool IsOAuth(DeviceIdentifier deviceIdentifier, string mcid)
        {
            // deviceIdentifier.Addressing is dereferenced below without a null check, so a null
            // Addressing throws when the mcid is present.
            Guard.ArgumentNotNull(deviceIdentifier, "deviceIdentifier");
            if(mcid != null)
            {
                // MCID==null until Pullprint 9
                if (deviceIdentifier.Addressing.IsWppConnectedDevice())
                {
                    // Determine OAUTH before anything else because we need it for the main switch
                    try
                    {
                        Mcid parsed;
                        // A parse failure returns false. ArgumentException thrown during the check
                        // is logged and also ends in false.
                        if (Mcid.TryParse(mcid, out parsed))
                        {
                            if (parsed.MCLevel == OauthMclevel && parsed.MCVersion >= MinOauthMcversion)
                            {
                                return true;
                            }
                        }

                    }
                    catch (System.ArgumentException e)
                    {
                        Tracer.WarningMsg("IsOauth() Error: " + e.Message + " MCID: " + mcid);

                    }
                }
                else
                {
                    Tracer.DebugMsg($"IsOauth() Not WPP Connected Device for deviceId: {deviceIdentifier.DeviceIdentity?.DeviceId}");
                }
            }
            return false;
        }

    }
}
