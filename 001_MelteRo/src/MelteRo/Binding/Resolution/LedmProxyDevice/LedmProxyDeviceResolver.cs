using System;
using System.Globalization;

namespace MelteRo.Binding.Resolution.LedmProxyDevice
{
    /// <summary>
    /// IMPORTANT: This class is executed by the <type cref="DeviceResolverSelector" /> OR by the
    /// <type cref="SoDeviceInstanceResolver" /> The combination of both of these classes duplicates the work of
    /// determining the best resolver, and therefore care needs to be exercised when enhancing the
    /// best resolver selection rules to maintain parity between these classes.
    /// </summary>
    internal class LedmProxyDeviceResolver : DeviceResolver
    {
        #region Constants

        // Constants
        private const string PCConnected = "PCConnected";
        #endregion

        #region Constructors

        internal LedmProxyDeviceResolver()
            : base()
        {
            ResolutionPipelineNames = new DiscoveryPipelineNames()
            {
                PrinterModel = "DiscoveryGetPrinterModelLedm",
                PrinterModelRaw = "DiscoveryGetPrinterModelRawLedm",
                DeviceFirmwareVersion = "GetDeviceFirmwareVersionLedm",
                NetworkModelNumber = "DiscoveryGetNetworkModelNumberLedm",
                NetworkFirmwareVersion = "GetNetworkFirmwareVersionLedm"
            };
        }

        #endregion

        #region Protected Methods

        protected override void ResolveOptionalDeviceModelInformation(ref DeviceInstanceIdentity deviceInstanceIdentity, DeviceAccess access, RequestOptions options)
        {
            // Set PCConnected and the proxy type that we are using
            deviceInstanceIdentity.DeviceReference.DeviceClassSpec.AddDeviceAttribute(PCConnected);
            deviceInstanceIdentity.DeviceReference.DeviceClassSpec.AddDeviceAttribute(Enum.GetName(typeof(PCConnectedAccess.Proxy), PCConnectedAccess.Proxy.LedmProxy));

            base.ResolveOptionalDeviceModelInformation(ref deviceInstanceIdentity, access, options);
        }

        protected override bool TryResolveDiscreteDeviceModel(ref DeviceInstanceIdentity deviceInstanceIdentity, DeviceAccess access, RequestOptions options)
        {
            // Get the port used to proxy our connection
            var pipeline = PipelineBuilder.BuildInternalPipeline("GetLedmProxyPort", access, options, null, null);
            var result = (string)pipeline.Execute();
            // A non-numeric port string makes Convert throw a FormatException; a null string
            // becomes port 0.
            access.PcConnectedAccess.LedmProxyPort = Convert.ToInt32(result, CultureInfo.InvariantCulture);

            // Simulated MFPs will provide this MCID that we can use to allow the device resolution
            // to continue as if it where a smart device bestResolver
            pipeline = PipelineBuilder.BuildInternalPipeline("GetLedmProxyMcid", access, options, null, null);
            // The MCID is stored on the access so TryResolveManagementContract can read it later,
            // so this step must run first.
            access.PcConnectedAccess.MCID = (string)pipeline.Execute();

            // The hostuuid is the prefix to use for some of our LEDM resources.  This 
            // should make discrimination of interesting LEDM resoruces by checking the
            // start of the resource
            pipeline = PipelineBuilder.BuildInternalPipeline("GetLedmProxyUuid", access, options, null, null);
            access.PcConnectedAccess.LedmPrefixUUID = (string)pipeline.Execute();
            // The base lookup runs only after port, MCID and prefix are set, since its LEDM
            // pipelines use them.
            return base.TryResolveDiscreteDeviceModel(ref deviceInstanceIdentity, access, options);
        }

        protected override bool TryResolveDiscreteNetworkModel(ref DeviceInstanceIdentity networkInstanceIdentity, DeviceAccess access, RequestOptions options)
        {
            // Network model steps always report failure for LEDM proxies.
            return false;
        }

        protected override bool TryResolveDiscreteEmbeddedNetworkModel(ref DeviceInstanceIdentity networkInstanceIdentity, DeviceAccess access, RequestOptions options)
        {
            return false;
        }

        protected override DeviceClassManagementContract TryResolveManagementContract(DeviceAccess access, RequestOptions options)
        {
            DeviceClassManagementContract mcidWrapper = null;

            // Without an MCID from the proxy, null is returned and no contract is built.
            if (!string.IsNullOrEmpty(access.PcConnectedAccess?.MCID))
            {
                mcidWrapper = DeviceClassManagementContract.Create(access.PcConnectedAccess.MCID);
            }

            return mcidWrapper;
        }

        protected override bool TryResolveMcidNetworkModel(ref DeviceInstanceIdentity deviceInstanceIdentity, DeviceAccess access, RequestOptions options)
        {
            return false;
        }

        #endregion
    }
}
