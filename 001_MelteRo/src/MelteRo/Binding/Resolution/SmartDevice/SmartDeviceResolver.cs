using System;
using MelteRo.Pipes;
using EapNetworkLib;
using McoTranslation.Message;

namespace MelteRo.Binding.Resolution.SmartDevice
{
    /// <summary>
	/// IMPORTANT: Any updates made in the <see cref="SmartDeviceResolverFactory.CanResolve(DeviceAccess)"/> and/or <see cref="SmartDeviceResolver.TryResolveManagementContract(DeviceAccess, RequestOptions)"/>
	/// also have to be reflected in <see cref="SmartDevice.SoDeviceInstanceResolver.Exec"/>.
    /// </summary>
    internal class SmartDeviceResolver : DeviceResolver
    {
        /// <summary>
        /// Filled lazily by whichever override runs first and then reused, so the device is queried
        /// once per resolver instance.
        /// </summary>
        private ResolutionInformation resolutionInformation;

        private SmartDeviceResolver()
            : base()
        {
        }

        public static SmartDeviceResolver Create()
        {
            return new SmartDeviceResolver();
        }

        // languages applicable to USB smart devices are: DJP, DJS, DP, DPP, MDL2CL, DLL, and DNP

        // colors returned for those languages: DJP(ink, color), DJS(ink, color), DP(mono, color), 
        // DPP(ink, color), MDL2CL(mono, color), DLL(mono, color), DNP(mono,color)

        // The only languages that supports both color and mono are DP, DPP, MDL2CL and DLL 

        // the only information I can use for to determine level of color for other languages is
        // by using model name

        // the only language for Ink devices is DJP, DJS, DPP or DNP

        // So using only mcid we can determine: color support for all languages but DP, DPP, MDL2CL, and DLL. We can also determine
        // ink support for DJP, DJS, DPP and DNP
        protected override bool GetColorSupport(DeviceAccess access, RequestOptions options)
        {
            // Ink devices count as color here, so a mono ink model still reports color support.
            return IsInkDevice() || ModelNameContainsColor();
        }

        protected override DeviceClassManagementContract TryResolveManagementContract(DeviceAccess access, RequestOptions options)
        {

            if (resolutionInformation == null)
            {
                resolutionInformation = GetResolutionInformation(access, options);
            }

            // When the lookup failed or was discarded, the null contract id is passed through to
            // Create.
            return DeviceClassManagementContract.Create(resolutionInformation?.ManagementContractId);
           
        }

        protected override bool TryResolveDiscreteDeviceModel(ref DeviceInstanceIdentity deviceInstanceIdentity, DeviceAccess access, RequestOptions options)
        {
            if (resolutionInformation == null)
            {
                resolutionInformation = GetResolutionInformation(access, options);
            }

            // Normalised for matching, for example "Color LaserJet Pro" becomes
            // "COLORLASERJETPRO"; the raw name is kept separately below.
            var deviceModel = resolutionInformation?.Model?.ToUpperInvariant().Replace(" ", "");

            if (!string.IsNullOrEmpty(deviceModel))
            {
                deviceInstanceIdentity.ModelRaw = resolutionInformation.Model;

                deviceInstanceIdentity.Model = deviceModel;
                var mcidWrapper = DeviceClassManagementContract.Create(resolutionInformation?.ManagementContractId);
                deviceInstanceIdentity.Mcid = mcidWrapper?.McidNormalized;

                // An identity already marked unknown stays unknown; any other status is upgraded
                // to supported.
                if (deviceInstanceIdentity.SupportStatus != DeviceSupportStatus.DeviceUnknown)
                {
                    deviceInstanceIdentity.SupportStatus = DeviceSupportStatus.DeviceSupported;
                }
            }
            else
            {
                // No usable model came back from the device, so fall back to the shared lookup.
                return base.TryResolveDiscreteDeviceModel(ref deviceInstanceIdentity, access, options);
            }

            return deviceInstanceIdentity.SupportStatus != DeviceSupportStatus.DeviceUnknown;
        }

        protected override bool TryResolveDiscreteNetworkModel(ref DeviceInstanceIdentity networkInstanceIdentity, DeviceAccess access, RequestOptions options)
        {
            // USB smart devices have no network model to resolve, so the network steps always
            // report failure.
            return false;
        }

        protected override bool TryResolveDiscreteEmbeddedNetworkModel(ref DeviceInstanceIdentity networkInstanceIdentity, DeviceAccess access, RequestOptions options)
        {
            return false;
        }

        protected override bool TryResolveMcidDeviceModel(ref DeviceInstanceIdentity deviceInstanceIdentity, DeviceAccess access, RequestOptions options)
        {
            // A USB connection has no network path, so a Network attribute taken from the
            // contract-based model is removed.
            if (base.TryResolveMcidDeviceModel(ref deviceInstanceIdentity, access, options) &&
                deviceInstanceIdentity.DeviceReference.DeviceClassSpec.SupportsAttribute("Network"))
            {
                deviceInstanceIdentity.DeviceReference.DeviceClassSpec.RemoveAttribute("Network");
            }

            return deviceInstanceIdentity.SupportStatus != DeviceSupportStatus.DeviceUnknown;
        }

        protected override bool TryResolveMcidNetworkModel(ref DeviceInstanceIdentity deviceInstanceIdentity, DeviceAccess access, RequestOptions options)
        {
            return false;
        }

        /// <summary>
        /// Returns null when the pipeline fails for a non-communication reason or when the reported
        /// device id does not match the address.
        /// </summary>
        private ResolutionInformation GetResolutionInformation(DeviceAccess access, RequestOptions options)
        {
            ResolutionInformation resolutionInformation = null;

            // The options are copied before building the pipeline.
            var pipeline = PipelineBuilder.BuildInternalPipeline("GetSmartDeviceResolutionInformation", access, new RequestOptions(options), null, null);
            object obj = pipeline.Execute();

            if (pipeline.Result == McoResultCode.Success)
            {
                var jsonConverter = new JsonConvertWrapper();
                var resultJson = (string)obj;
                resolutionInformation = jsonConverter.DeserializeObject<ResolutionInformation>(resultJson);

                // If the device ID doesn't match device id from ip address then we definitely have an SPP connection
                // this device.
                if (resolutionInformation?.DeviceId != null && !access.Address.EndsWith(resolutionInformation.DeviceId))
                {
                    return null;
                }
            }
            else if (ResultIsCommunicationError(pipeline))
            {
                // One or more error occurred. This USB device is no longer connected.

                // Throw this exception to end resolving for this access -
                // This exception will then be handled by the the DeviceInstanceResolver.
                throw new EapConnectionException("USB device is not connected.");
            }

            return resolutionInformation;
        }

        private bool ResultIsCommunicationError(IPipeline pipeline)
        {
            return pipeline.ResultReason == McoResultReason.NetworkError ||
                   pipeline.ResultReason == McoResultReason.NetworkTimeout ||
                   pipeline.ResultReason == McoResultReason.NetworkConnectionRefused;
        }

        private bool IsInkDevice()
        {
            bool isInkDevice = false;

            // Case-insensitive substring test, so any contract id containing "DI" anywhere, not
            // only as a level, is treated as ink.
            if (resolutionInformation?.ManagementContractId != null && resolutionInformation.ManagementContractId.ToUpperInvariant().Contains("DI"))
            {
                isInkDevice = true;
            }
            else if (resolutionInformation?.Model != null && resolutionInformation.Model.ToUpperInvariant().Contains("OFFICEJET"))
            {
                isInkDevice = true;
            }

            return isInkDevice;
        }


        private bool ModelNameContainsColor()
        {
            return resolutionInformation?.Model != null && resolutionInformation.Model.ToUpperInvariant().Contains("COLOR");
        }
    }
}
