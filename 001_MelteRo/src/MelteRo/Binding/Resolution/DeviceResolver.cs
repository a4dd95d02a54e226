using System;
using System.Linq;
using MelteRo.Pipes;

namespace MelteRo.Binding.Resolution
{
    /// <summary>
    /// Abstract base for common device resolution implementations.
    /// Implementations are only required to implement the 
    /// TryResolveDiscreteEmbeddedNetworkModel abstract method.
    /// </summary>
    abstract class DeviceResolver : IDeviceResolver
    {
        // Internal supplied to support test injection
        IPipelineFactory pipelineBuilder;
        internal IPipelineFactory PipelineBuilder
        {
            get
            {
                // Lazily falls back to the shared factory, so a test that injects a factory must
                // set it before the first resolve call.
                return pipelineBuilder ?? (pipelineBuilder = PipelineFactory.Instance);
            }

            set
            {
                pipelineBuilder = value;
            }
        }

        /// <summary>
        /// Each name selects a pipeline in the factory, so renaming an entry here without changing
        /// the pipeline definitions breaks resolution.
        /// </summary>
        protected DiscoveryPipelineNames ResolutionPipelineNames = new DiscoveryPipelineNames
        {
            PrinterModel = "DiscoveryGetPrinterModelSnmp",
            PrinterModelRaw = "GetPrinterModelRawSnmp",
            DeviceFirmwareVersion = "DiscoveryGetDeviceFirmwareVersionSnmp",
            NetworkModelNumber = "DiscoveryGetNetworkModelNumberSnmp",
            NetworkModelNumberRaw = "GetNetworkModelNumberSnmp",
            NetworkFirmwareVersion = "GetNetworkFirmwareVersionSnmp",
            DeviceMcid = "GetDeviceMCIDSnmp",
            ColorSupport = "GetColorSupportSnmp",
            DeviceSerialNumber = "DiscoveryGetPrinterSerialNumber"
        };

        /// <summary>
        /// Resolves a device, using the supplied device access and request options
        /// </summary>
        /// <param name="access">The access that was used to connect to the device</param>
        /// <param name="options">The options that specified by the user regarding testing behavior</param>
        /// <returns>A DeviceInstance object that represents the resolved device</returns>
        public DeviceInstance ResolveDevice(DeviceAccess access, RequestOptions options)
        {
            DeviceInstance device = new DeviceInstance();
            //
            // First try to discover management information assuming we have a device that does discrete management.
            //
            DeviceInstanceIdentity deviceInstanceIdentity = new DeviceInstanceIdentity();

            //if device supports the legacy mib, or it supports the common management modules MIB
            if (TryResolveDiscreteDeviceModel(ref deviceInstanceIdentity, access, options) ||
                TryResolveMcidDeviceModel(ref deviceInstanceIdentity, access, options))
            {
                //handle any optional discrete device model information (serial number, fw version...)
                ResolveOptionalDeviceModelInformation(ref deviceInstanceIdentity, access, options);

                device.AddInstanceIdentity(deviceInstanceIdentity.InstanceType, deviceInstanceIdentity);
            }

            // If both model lookups fail, the network module is never queried, so the result has
            // no identities.
            if (deviceInstanceIdentity.SupportStatus != DeviceSupportStatus.DeviceUnknown)
            {
                DeviceInstanceIdentity networkInstanceIdentity = new DeviceInstanceIdentity();

                if (TryResolveDiscreteNetworkModel(ref networkInstanceIdentity, access, options) ||
                    TryResolveMcidNetworkModel(ref networkInstanceIdentity, access, options))
                {
                    device.AddInstanceIdentity(DeviceType.Network, networkInstanceIdentity);
                }
            }

            if (device.DeviceIdentities.Count == 0)
            {
                // Reached when neither a device nor a network identity was found.
                device.SupportStatus = DeviceResultCode.UnrecognizableDevice;
                device.SupportReason = DeviceResultReason.None;
            }

            return device;
        }

        protected virtual bool GetColorSupport(DeviceAccess access, RequestOptions options)
        {
            return Convert.ToBoolean(PipelineBuilder.BuildInternalPipeline(ResolutionPipelineNames.ColorSupport, access, options).Execute());
        }
        protected virtual void ResolveOptionalDeviceModelInformation(ref DeviceInstanceIdentity deviceInstanceIdentity, DeviceAccess access, RequestOptions options)
        {
            ResolveDeviceFirwareVersion(deviceInstanceIdentity, access, options);
            ResolveDeviceSerialNumber(deviceInstanceIdentity, access, options);
        }

        private void ResolveDeviceSerialNumber(DeviceInstanceIdentity deviceIdentity, DeviceAccess access, RequestOptions options)
        {
            var serialNumberPipe = PipelineBuilder.BuildInternalPipeline(ResolutionPipelineNames.DeviceSerialNumber, access, options);
            deviceIdentity.SerialNumber = (string)serialNumberPipe.Execute();
        }

        private void ResolveDeviceFirwareVersion(DeviceInstanceIdentity deviceInstanceIdentity, DeviceAccess access, RequestOptions options)
        {
            var fwPipe = PipelineBuilder.BuildInternalPipeline(ResolutionPipelineNames.DeviceFirmwareVersion, access, options);
            deviceInstanceIdentity.FwVersion = (string)fwPipe.Execute();
        }

        protected virtual bool TryResolveDiscreteDeviceModel(ref DeviceInstanceIdentity deviceInstanceIdentity, DeviceAccess access, RequestOptions options)
        {
            //
            // Try to get a model name
            //
            var printerModelPipe = PipelineBuilder.BuildInternalPipeline(ResolutionPipelineNames.PrinterModelRaw, access, options,null);
            string response = (string)printerModelPipe.Execute();

            if (!string.IsNullOrEmpty(response))
            {
                deviceInstanceIdentity.ModelRaw = response;
                // The raw response only gates the second query; Model comes from a separate
                // pipeline, and SupportStatus is assumed to be updated by that assignment.
                printerModelPipe = PipelineBuilder.BuildInternalPipeline(ResolutionPipelineNames.PrinterModel, access, options);
                deviceInstanceIdentity.Model = (string)printerModelPipe.Execute();

                if (deviceInstanceIdentity.SupportStatus == DeviceSupportStatus.InProcess)
                {
                    // Needs DeviceReference and its DeviceClassSpec to be present while the status
                    // is InProcess, and the contract may be null.
                    deviceInstanceIdentity.DeviceReference.DeviceClassSpec.ManagementContract = TryResolveManagementContract(access, options);
                }
            }

            //
            // If there has been a problem determining a device, return unknown and move on to trying Mcid...
            //
            return deviceInstanceIdentity.SupportStatus == DeviceSupportStatus.InProcess;
        }

        protected virtual bool TryResolveDiscreteNetworkModel(ref DeviceInstanceIdentity networkInstanceIdentity, DeviceAccess access, RequestOptions options)
        {
            //
            // Try to get a module name/number from the network component...
            //
            var networkModelPipe = PipelineBuilder.BuildInternalPipeline(ResolutionPipelineNames.NetworkModelNumber, access, options,null);
            string response = (string)networkModelPipe.Execute();

            // An empty response passes this check, unlike the null-or-empty check in the device
            // path.
            if (response != null)
            {
                networkInstanceIdentity.Model = response;

                if (networkInstanceIdentity.SupportStatus == DeviceSupportStatus.DeviceUnknown)
                {
                    //
                    // If this is a known Embedded network component, switch to embedded device discovery mode...
                    //
                    if (TryResolveDiscreteEmbeddedNetworkModel(ref networkInstanceIdentity, access, options))
                    {
                        var networkFwRevPipe = PipelineBuilder.BuildInternalPipeline(ResolutionPipelineNames.NetworkFirmwareVersion, access, options);
                        networkInstanceIdentity.FwVersion = (string)networkFwRevPipe.Execute();
                    }
                    //
                    // It is a Network module that we don't specifically recognize...
                    //
                    else
                    {
                        //
                        // For graded display purposes, treat this as a valid device...
                        //
                        networkInstanceIdentity.DeviceReference = new OzDevice(DeviceType.Network, networkInstanceIdentity.Model, networkInstanceIdentity.ModelRaw);
                    }
                }
            }

            //
            // If there has been a problem determining a device, return unknown and move on to trying Mcid...
            //
            return networkInstanceIdentity.SupportStatus != DeviceSupportStatus.DeviceUnknown;
        }

        protected abstract bool TryResolveDiscreteEmbeddedNetworkModel(ref DeviceInstanceIdentity networkInstanceIdentity, DeviceAccess access, RequestOptions options);
        /// <summary>
        /// Attempts to retrieve the MCID string from the device.  If that fails, return null.
        /// </summary>
        /// <param name="access"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        protected virtual DeviceClassManagementContract TryResolveManagementContract(DeviceAccess access, RequestOptions options)
        {
            var mcidPipe = PipelineBuilder.BuildInternalPipeline(ResolutionPipelineNames.DeviceMcid, access, options);
            var mcid = (string)mcidPipe.Execute();

            if (string.IsNullOrEmpty(mcid))
            {
                return null;
            }

            return DeviceClassManagementContract.Create(mcid);
        }

        protected virtual bool TryResolveMcidDeviceModel(ref DeviceInstanceIdentity deviceInstanceIdentity, DeviceAccess access, RequestOptions options)
        {
            var managementContract = TryResolveManagementContract(access, options);

            if (managementContract != null)
            {
                var colorSupport = GetColorSupport(access, options);

                GetDeviceByMcid(ref deviceInstanceIdentity, managementContract, colorSupport);
            }

            return deviceInstanceIdentity.SupportStatus != DeviceSupportStatus.DeviceUnknown;
        }

        protected virtual bool TryResolveMcidNetworkModel(ref DeviceInstanceIdentity networkInstanceIdentity, DeviceAccess access, RequestOptions options)
        {
            //
            // Device's that implement MCID are required to have a Network Module, so we get its
            // module number...
            //
            var networkModelPipe = PipelineBuilder.BuildInternalPipeline("GetNetworkModelNumberSnmp", access, options);
            string response = (string)networkModelPipe.Execute();

            // Only responses starting with "J" are accepted as network module numbers; the check
            // ignores case.
            if (!string.IsNullOrEmpty(response) && response.StartsWith("J", StringComparison.OrdinalIgnoreCase))
            {
                networkInstanceIdentity.Model = response;
                networkInstanceIdentity.SupportStatus = DeviceSupportStatus.DeviceSupported;

                var devRef = new OzDevice(DeviceType.Network, response, response);

                devRef.DeviceClassSpec.AddDeviceAttribute("Locksmith");
                // A trailing "E" marks the module Embedded; any other ending marks it External.
                devRef.DeviceClassSpec.AddDeviceAttribute(response.EndsWith("E", StringComparison.InvariantCultureIgnoreCase) ? "Embedded" : "External");


                networkInstanceIdentity.DeviceReference = devRef;
            }

            return networkInstanceIdentity.SupportStatus != DeviceSupportStatus.DeviceUnknown;
        }

        /// <summary>
        /// Retrieves the device behavior from the data that was retrived from the ManagementContract
        /// </summary>
        /// <param name="devIdentity">The device identity.</param>
        /// <param name="managementContract">The management contract.</param>
        /// <param name="colorSupport">Whether the device supports color.</param>
        protected static void GetDeviceByMcid(ref DeviceInstanceIdentity devIdentity, DeviceClassManagementContract managementContract, bool colorSupport)
        {
            // The null-conditional guards a null identity; without both model strings the status
            // is left unchanged.
            if (string.IsNullOrEmpty(devIdentity?.ModelRaw) || string.IsNullOrEmpty(devIdentity.Model)) return;

            OzDevice devRef;
            if (managementContract == null)
            {
                devRef = new OzDevice(DeviceType.Unknown, devIdentity.Model, devIdentity.ModelRaw);
            }
            else
            {
                switch (managementContract.ManagementContractType)
                {
                    case ManagementContractType.MF:
                        devRef = new OzDevice(DeviceType.Printer, devIdentity.Model, devIdentity.ModelRaw);
                        devRef.DeviceClassSpec.AddDeviceAttribute("MultiFunction");
                        break;
                    case ManagementContractType.SC:
                        devRef = new OzDevice(DeviceType.Scanner, devIdentity.Model, devIdentity.ModelRaw);
                        break;
                    default:
                        //
                        // default for Single Function is Printer
                        //
                        devRef = new OzDevice(DeviceType.Printer, devIdentity.Model, devIdentity.ModelRaw);
                        devRef.DeviceClassSpec.AddDeviceAttribute("SingleFunction");
                        break;
                }
                devRef.DeviceClassSpec.AddDeviceAttribute(managementContract.ManagementContractLevel.ToString());

                switch (managementContract.ManagementContractLevel)
                {
                    case ManagementContractLevel.DI: //Device Interactive
                        devRef.DeviceClassSpec.AddDeviceAttribute("Network");
                        devRef.DeviceClassSpec.AddDeviceAttribute("Embedded");
                        devRef.DeviceClassSpec.AddDeviceAttribute("OfficeJet");
                        devRef.DeviceClassSpec.AddDeviceAttribute("Ledm");
                        // DI devices always get Color here, so the colour probe below can add the
                        // attribute a second time.
                        devRef.DeviceClassSpec.AddDeviceAttribute("Color");

                        //
                        // Hack Alert!!
                        // MCID States that Pentane products are version 1.1, not 11.0.
                        // Enterprise PWs have version 11.0, too.
                        //
                        if (managementContract.Version == (decimal)(11.0) / 10)
                        {
                            devRef.DeviceClassSpec.AddDeviceAttribute("Pentane");
                        }
                        break;
                    case ManagementContractLevel.CDM: //Common Device Management
                        devRef.DeviceClassSpec.AddDeviceAttribute("Cdm");
                        break;
                    case ManagementContractLevel.CCD: //Ready for Cloud
                        devRef.DeviceClassSpec.AddDeviceAttribute("Cloud");
                        break;
                    case ManagementContractLevel.DL: //Device Light
                        devRef.DeviceClassSpec.AddDeviceAttribute("Network");
                        devRef.DeviceClassSpec.AddDeviceAttribute("Embedded");
                        devRef.DeviceClassSpec.AddDeviceAttribute("Tps");
                        devRef.DeviceClassSpec.AddDeviceAttribute("Ledm");
                        break;
                    case ManagementContractLevel.DJA: //DeskJet Atlas
                        devRef.DeviceClassSpec.AddDeviceAttribute("Network");
                        devRef.DeviceClassSpec.AddDeviceAttribute("Embedded");
                        devRef.DeviceClassSpec.AddDeviceAttribute("Atlas");
                        devRef.DeviceClassSpec.AddDeviceAttribute("Ledm");
                        break;
                    case ManagementContractLevel.DJS: //DeskJet Sirius
                        devRef.DeviceClassSpec.AddDeviceAttribute("Network");
                        devRef.DeviceClassSpec.AddDeviceAttribute("Embedded");
                        devRef.DeviceClassSpec.AddDeviceAttribute("Sirius");
                        devRef.DeviceClassSpec.AddDeviceAttribute("Ledm");
                        break;
                    case ManagementContractLevel.EN: // Jedi
                        devRef.DeviceClassSpec.AddDeviceAttribute("Jedi");
                        break;
                    default: // future management contract levels.
                             // Code that supports backwards compatability 
                             // In case we do not recognize this level in the  MCID.
                        devRef.DeviceClassSpec.AddDeviceAttribute("FL");
                        devRef.DeviceClassSpec.AddDeviceAttribute("Network");
                        break;
                }

                // Add color or wireless device type
                if (colorSupport)
                {
                    devRef.DeviceClassSpec.AddDeviceAttribute("Color");
                }
                // Black & White printers will contain a "DW" in their model name that indicates if the device is wireless
                else if (devIdentity.Model.ToUpperInvariant().Contains("DW"))
                {
                    devRef.DeviceClassSpec.AddDeviceAttribute("Wireless");
                }
                
                // network devices need a flag to turn on keepalives
                devRef.DeviceClassSpec.AddDeviceAttribute("Locksmith");
                // This test runs after every Network attribute has been added, so it must stay
                // below the switch.
                if (devRef.DeviceClassSpec.SupportedAttributes.Contains("Network"))
                {
                    devRef.UseHttpKeepAlives = true;
                }

                // A fresh contract object is stored, built from the same level, type, version and
                // raw MCID.
                devRef.DeviceClassSpec.ManagementContract = DeviceClassManagementContract.Create(managementContract.ManagementContractLevel, managementContract.ManagementContractType, managementContract.Version, managementContract.McidRaw);
            }

            //
            // If validation is made and the trust level of the data is good 
            // we return true that a device was resolved, otherwise we return
            // false.
            //
            devIdentity.SupportStatus = DeviceSupportStatus.DeviceSupported;
            devIdentity.DeviceReference = devRef;
        }
    }
}
