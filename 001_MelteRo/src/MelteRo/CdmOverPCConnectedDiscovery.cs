/*
 * Discovers a device's identity over a PC-connected link by running the internal GetCdmIdentity
 * pipeline and deserializing its JSON into CdmIdentity. Model, firmware and serial fields are then
 * copied onto the caller's DeviceInstanceIdentity. Two further status pipelines pick a
 * management-contract type, which is combined with the firmware release into an MCID string. If
 * support is still unknown, a color probe and an MCID lookup try to resolve the device. The
 * identity is added to the DeviceInstance under either its device type or its instance type.
 * Network failures become exceptions, and other failures are only logged and recorded in the
 * details.
 */
using System;
using System.Linq;
using EapNetworkLib;
using McoTranslation;
using McoTranslation.Message;
using MelteRo.Binding;
using MelteRo.Pipes;
using Newtonsoft.Json;


namespace MelteRo
{
    /// <summary>
    /// This class includes methods to be used for Common Device Management (CDM) over PC-Connected discovery.
    /// </summary>
    internal class CdmOverPCConnectedDiscovery
    {
        private readonly IEapLogger _logger;
        private readonly DeviceAccess _access;
        private readonly RequestOptions _options;
        private readonly IPipelineFactory _pipelineFactory;
        private readonly IPipelineExceptionHandler _pipelineExceptionHandler;

        /// <summary>
        /// Only stores its collaborators; every pipeline is built fresh on each Discover call.
        /// </summary>
        public CdmOverPCConnectedDiscovery(IEapLogger logger, DeviceAccess access, RequestOptions options, IPipelineFactory pipelineFactory, IPipelineExceptionHandler exceptionHandler)
        {
            _logger = logger;
            _access = access;
            _options = options;
            _pipelineFactory = pipelineFactory;
            _pipelineExceptionHandler = exceptionHandler;
        }

        /// <summary>
        /// Perform a CDM based Device Discovery over PC-Connected Device Connection
        /// </summary>
        /// <param name="info">Device Instance</param>
        /// <param name="devIdentity">Device Identity</param>
        public void Discover(DeviceInstance info, DeviceInstanceIdentity devIdentity)
        {
            // Execute's result is cast to string, so a non-string result throws
            // InvalidCastException before any check runs.
            IPipeline cdmPipeline = _pipelineFactory.BuildInternalPipeline("GetCdmIdentity", _access, _options, null,_pipelineExceptionHandler);
            var cdmResultValue = (string)cdmPipeline.Execute();

            // Timeout is tested before IsNetworkError, so a timeout always raises
            // EapNetworkTimeoutException whatever IsNetworkError would say about it.
            if (DiscoveryPipelineResultChecker.HasNonEmptySuccessfulResult(cdmPipeline, cdmResultValue))
            {
                CdmIdentity cdmIdentity;
                
                // The pipeline response is unwrapped before parsing; on a JSON failure the method
                // returns without touching info (the error is already logged).
                if (!TryConvertJsonToCdmIdentity(cdmPipeline.ParsePCConnectedDeviceResponse(cdmResultValue), out cdmIdentity))
                {
                    return;
                }

                devIdentity.ModelRaw = cdmIdentity.MakeAndModel.Name;
                // Normalization uppercases the name and strips spaces and apostrophes, e.g. "Model
                // 4 Pro's" becomes "MODEL4PROS"; the unaltered name stays in ModelRaw for details
                // and logging.
                devIdentity.Model = cdmIdentity.MakeAndModel.Name.ToUpperInvariant().Replace(" ", "").Replace("'", "");
                devIdentity.FwVersion = cdmIdentity.FirmwareVersion;
                devIdentity.SerialNumber = cdmIdentity.SerialNumber;

                // With GetMCType returning "MF" and FirmwareRelease "X", this gives
                // "MCType:MF|MCLevel:CDM|MCVersion:X".
                var mc = "MCType:" + GetMCType() + "|MCLevel:CDM|MCVersion:" +
                         cdmIdentity.FirmwareRelease;
                var mcIdentity = DeviceClassManagementContract.Create(mc);
                // If Create yields null, the null-conditional leaves Mcid null, and that null is
                // also written to the access below.
                devIdentity.Mcid = mcIdentity?.McidRaw;
                cdmPipeline.Access.PcConnectedAccess.MCID = devIdentity.Mcid;


                // SupportStatus is read again after the lookup, so whatever GetDeviceByMcid sets
                // on devIdentity decides the branch below; the out device is not used here.
                if (devIdentity.SupportStatus == DeviceSupportStatus.DeviceUnknown)
                {
                    OzDevice device;
                    // The color probe runs an extra pipeline, so it happens only on this
                    // unknown-status path.
                    var colorSupport = GetColorSupport();
                    //Determining the SupportStatus of device ,when only Serial number and Mcid are available from respective CDM responses.
                    DiscoveryFactory.GetDeviceByMcid(devIdentity, mcIdentity, colorSupport,out device);

                }
                if (devIdentity.SupportStatus != DeviceSupportStatus.DeviceUnknown)
                {
                    info.AddInstanceIdentity(devIdentity.DeviceReference.DeviceType, devIdentity);
                    _logger.Debug(string.Format("Added new device instance with class {0}", devIdentity.DeviceReference.DeviceClassSpec.DeviceType) + " and attributes " + string.Join(", ", devIdentity.DeviceReference.DeviceClassSpec.SupportedAttributes.ToArray()));
                }
                else
                {
                    // An unresolved identity is still added, but keyed by InstanceType, with a
                    // detail entry under the raw model name.
                    info.AddInstanceIdentity(devIdentity.InstanceType, devIdentity);
                    info.Details.Add(devIdentity.ModelRaw, "Supported device model not found");
                    _logger.Info("src=DiscoveryFactory, method=GetDiscoveryInfo, message=No supported device model found for raw model=" + devIdentity.ModelRaw);
                }
            }
            else if (cdmPipeline.ResultReason == McoResultReason.NetworkTimeout)
            {
                throw new EapNetworkTimeoutException(DiscoveryPipelineResultChecker.GetMessageForNetworkError(cdmPipeline));
            }
            else if (DiscoveryPipelineResultChecker.IsNetworkError(cdmPipeline.ResultReason))
            {
                throw new EapConnectionException(DiscoveryPipelineResultChecker.GetMessageForNetworkError(cdmPipeline));
            }
            else
            {
                // Non-network failures do not throw; the pipeline's ResultDetails are appended and
                // a warning is logged.
                info.Details.Add(cdmPipeline.ConfigItemResponse.ResultDetails);
                _logger.WarnFormat("src=" + "CdmOverPCConnectedDiscovery" + ", method=" + "Discover" + ", address=" + _access.Address + ", transform=" + "GetCdmIdentity" + ", " +
                                     string.Format("result={0}, ", cdmPipeline.Result) +
                                     string.Format("reason={0}, ", cdmPipeline.ResultReason) +
                                     "message=" + "Failed to resolve a device model using CDM discovery over PC Connected.");
            }
        }

        /// <summary>
        /// Determines whether the device supports color 
        /// </summary>
        /// <returns>True when color support is available in device</returns>
        private bool GetColorSupport()
        {
            bool colorSupport;
            IPipeline colorPipeline = _pipelineFactory.BuildInternalPipeline("GetCdmSupplySuppliesPublicColors", _access, _options, null,_pipelineExceptionHandler);
            var colorResultValue = (string)colorPipeline.Execute();
            // This is a substring test on the whole response, so any uppercase C, Y or M anywhere
            // counts: "K,C,M,Y" gives true and "K" gives false.
            colorSupport = DiscoveryPipelineResultChecker.HasNonEmptySuccessfulResult(colorPipeline, colorResultValue) && (colorResultValue.Contains("C") || colorResultValue.Contains("Y") || colorResultValue.Contains("M"));
            return colorSupport;
        }

        /// <summary>
        /// Converts the Json string into CdmIdentity
        /// </summary>
        /// <param name="json">Json string</param>
        /// <param name="cdmIdentity">CDM Identifier</param>
        /// <returns></returns>
        private bool TryConvertJsonToCdmIdentity(string json, out CdmIdentity cdmIdentity)
        {
	        try
	        {
                // Any exception from deserialization is caught below and turned into a false
                // return with a logged error.
                cdmIdentity = JsonConvert.DeserializeObject<CdmIdentity>(json);
                return true;
	        }
	        catch (Exception)
	        {
                _logger.Error("msg=Failed to convert JSON to CDM identity, json=" + json);
		        cdmIdentity = null;
		        return false;
	        }
        }

        /// <summary>
        /// Gets the managemnent contract type from the respective transforms
        /// </summary>
        /// <returns>MF: MFP , PR:Printer, SC:Scanner</returns>
        private string GetMCType()
        {
            bool hasFax;
            bool hasScan;
            // A non-empty successful result from this print-status pipeline is what sets hasFax.
            IPipeline fax = _pipelineFactory.BuildInternalPipeline("GetCdmPrintStatusState", _access, _options, null, _pipelineExceptionHandler);
            var resultValue = (string) fax.Execute();
            hasFax = false;
            if (DiscoveryPipelineResultChecker.HasNonEmptySuccessfulResult(fax, resultValue))
            {
                hasFax = true;
            }
            IPipeline scan = _pipelineFactory.BuildInternalPipeline("GetCdmScanStatusState", _access, _options, null, _pipelineExceptionHandler);
            resultValue = (string) scan.Execute();
            hasScan = false;
            if (DiscoveryPipelineResultChecker.HasNonEmptySuccessfulResult(scan, resultValue))
            {
                hasScan = true;
            }

            // Both flags are already computed, so the non-short-circuit & is harmless: both true
            // gives MF, scan only gives SC, and fax only or neither gives PR.
            if (hasFax & hasScan)
            {
                return "MF";
            }
            return hasScan ? "SC" : "PR";
        }
    }
}
