namespace MelteRo.Binding.Resolution.SnmpDevice
{
    /// <summary>
    /// IMPORTANT: This class is executed by the <type cref="DeviceResolverSelector" /> OR by the
    /// <type cref="SoDeviceInstanceResolver" /> The combination of both of these classes duplicates the work of
    /// determining the best resolver, and therefore care needs to be exercised when enhancing the
    /// best resolver selection rules to maintain parity between these classes.
    /// </summary>
    internal class SnmpDeviceResolver : DeviceResolver
    {
        internal SnmpDeviceResolver()
            : base()
        {
            // Pipeline names used by the base resolver for each lookup step over SNMP.
            ResolutionPipelineNames = new DiscoveryPipelineNames()
            {
                PrinterModel = "DiscoveryGetPrinterModelSnmp",
                PrinterModelRaw = "GetPrinterModelRawSnmp",
                DeviceFirmwareVersion = "DiscoveryGetDeviceFirmwareVersionSnmp",
                NetworkModelNumber = "DiscoveryGetNetworkModelNumberSnmp",
                NetworkModelNumberRaw = "GetNetworkModelNumberSnmp",
                NetworkFirmwareVersion = "GetNetworkFirmwareVersionSnmp",
                DeviceMcid = "GetDeviceMCIDSnmp",
                ColorSupport = "GetColorSupportSnmp"
            };
        }

        protected override bool TryResolveDiscreteEmbeddedNetworkModel(ref DeviceInstanceIdentity networkInstanceIdentity, DeviceAccess access, RequestOptions options)
        {
            bool isNetworkEmbedded;
            // The embedded check must parse as a boolean and be true before the model is
            // queried.
            if (bool.TryParse((string)PipelineBuilder.BuildInternalPipeline("GetIsNetworkEmbedded", access, options, null, null).Execute(), out isNetworkEmbedded) && isNetworkEmbedded)
            {
                var modelName = (string)PipelineBuilder.BuildInternalPipeline("GetEmbeddedNetworkModel", access, options, null, null).Execute();
                if (!string.IsNullOrWhiteSpace(modelName))
                {
                    networkInstanceIdentity.Model = modelName;
                    networkInstanceIdentity.SupportStatus = DeviceSupportStatus.DeviceSupported;
                    var OzDevice = new OzDevice(DeviceType.Network, modelName, modelName);
					OzDevice.DeviceClassSpec.AddDeviceAttribute("Locksmith");
                    OzDevice.DeviceClassSpec.AddDeviceAttribute("Embedded");
                    networkInstanceIdentity.DeviceReference = OzDevice;
                }
            }
            // Also true when the identity was already supported before this call.
            return networkInstanceIdentity.SupportStatus == DeviceSupportStatus.DeviceSupported;
        }

        protected override bool TryResolveMcidNetworkModel(ref DeviceInstanceIdentity networkInstanceIdentity, DeviceAccess access, RequestOptions options)
        {
            var modelName = (string)PipelineBuilder.BuildInternalPipeline("GetNetworkModelNumberSnmp", access, options, null, null).Execute();
            // Only model numbers starting with "J", in any case, are accepted as network models
            // here.
            if (!string.IsNullOrEmpty(modelName) && modelName.StartsWith("J", System.StringComparison.OrdinalIgnoreCase))
            {
                networkInstanceIdentity.Model = modelName;
                networkInstanceIdentity.SupportStatus = DeviceSupportStatus.DeviceSupported;
                OzDevice OzDevice = new OzDevice(DeviceType.Network, modelName, modelName);
				OzDevice.DeviceClassSpec.AddDeviceAttribute("Locksmith");
                // We have to pick a granularity level. Embedded will be selected when the Security Disclose
                // is received down SNMP and we enable embedded and then reselect our granularity
                if (modelName.EndsWith("E", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    OzDevice.DeviceClassSpec.AddDeviceAttribute("Embedded");
                }
                else
                {
                    OzDevice.DeviceClassSpec.AddDeviceAttribute("External");
                }
                networkInstanceIdentity.DeviceReference = OzDevice;
            }
            return networkInstanceIdentity.SupportStatus == DeviceSupportStatus.DeviceSupported;
        }
    }
}
