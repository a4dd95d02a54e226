/*
 * Identifies a device by querying CDM data through internal pipelines and records the result on a
 * device instance. Discover runs an identity pipeline and deserializes its JSON into a
 * CdmIdentity. It copies model, firmware and serial number into the identity, then builds a
 * management contract from a print/scan type probe and the firmware release. When support is still
 * unknown, it looks the device up by that contract with a color probe, then adds the identity to
 * the instance. DiscoveryPipelineResultChecker holds the shared success and network-error tests,
 * DiscoveryFactoryPipelineExceptionHandler turns two exception types into a not-supported result,
 * and DeviceId is a null-free holder of three strings.
 */
using MelteRo.Pipes;
using EapNetworkLib;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace MelteRo.Binding
{
    /// <summary>
    /// Every pipeline here is built per call from the same access, options and exception handler,
    /// and runs one after another, so a single Discover can run up to four device queries:
    /// identity, print status, scan status and, for unknown devices, colors.
    /// </summary>
    internal class CdmOverWppDiscovery
    {
        private readonly IEapLogger _logger;
        private readonly DeviceAccess _access;
        private readonly RequestOptions _options;
        private readonly IPipelineFactory _pipelineFactory;
        private readonly IPipelineExceptionHandler _pipelineExceptionHandler;

        public CdmOverWppDiscovery(IEapLogger logger, DeviceAccess access, RequestOptions options,
            IPipelineFactory pipelineFactory, IPipelineExceptionHandler exceptionHandler)
        {
            this._logger = logger;
            this._access = access;
            this._options = options;
            this._pipelineFactory = pipelineFactory;
            this._pipelineExceptionHandler = exceptionHandler;
        }

        /// <summary>
        /// Ends in one of five ways. On success the identity is filled and added to info. A timeout
        /// throws EapNetworkTimeoutException, and any other network error throws
        /// EapConnectionException. Any other failure adds details and logs a warning. Unparseable
        /// JSON returns with nothing added.
        /// </summary>
        public void Discover(string bitronics, DeviceInstance info, DeviceInstanceIdentity devIdentity)
        {
            IPipeline pipelineCDM = _pipelineFactory.BuildInternalPipeline("GetCdmIdentity", _access, _options, null,
                _pipelineExceptionHandler);
            string pipelineResult = (string) pipelineCDM.Execute();
            // Success needs a Success code, a non-empty string, and a string that is not one of
            // the no-such or not-supported markers.
            if (DiscoveryPipelineResultChecker.HasNonEmptySuccessfulResult(pipelineCDM, pipelineResult))
            {
                CdmIdentity cdmIdentity;
                if (!this.TryConvertJsonToCdmIdentity(pipelineResult, out cdmIdentity))
                {
                    // The error is already logged by the converter, so devIdentity and info are
                    // left untouched here.
                    return;
                }

                devIdentity.ModelRaw = cdmIdentity.MakeAndModel.Name;
                // Normalizes the raw name by uppercasing invariantly, then removing spaces and
                // apostrophes; for example "Abc De's 12" becomes "ABCDES12".
                devIdentity.Model = cdmIdentity.MakeAndModel.Name.ToUpperInvariant().Replace(" ", "").Replace("'", "");

                devIdentity.FwVersion = cdmIdentity.FirmwareVersion;
                devIdentity.SerialNumber = cdmIdentity.SerialNumber;

                // Create MCID for accurate device identification.
                DeviceClassManagementContract mc = DeviceClassManagementContract.Create(
                    "MCType:" + this.GetMCType() + "|MCLevel:CDM|" +
                    "MCVersion:" + cdmIdentity.FirmwareRelease);
                // GetMCType has already run two pipelines to build a string such as
                // "MCType:MF|MCLevel:CDM|MCVersion:" plus the release. If Create yields null, the
                // null-conditional stores a null Mcid instead of throwing.
                devIdentity.Mcid = (mc?.McidRaw);

                // If not found, get device category
                if (devIdentity.SupportStatus == DeviceSupportStatus.DeviceUnknown)
                {
                    OzDevice device;
                    // GetColorSupport runs its pipeline only on this path. The returned device is
                    // not used afterwards; the check below re-reads SupportStatus, so what this
                    // lookup leaves on devIdentity decides the branch taken.
                    DiscoveryFactory.GetDeviceByMcid(devIdentity, mc, this.GetColorSupport(), out device);
                }

                // A known device is keyed by its reference's device type. An unknown one is keyed
                // by its instance type and also gets a detail entry keyed by the raw model.
                if (devIdentity.SupportStatus != DeviceSupportStatus.DeviceUnknown)
                {
                    info.AddInstanceIdentity(devIdentity.DeviceReference.DeviceType, devIdentity);
                    this._logger.Debug(
                        $"Added new device instance with class {devIdentity.DeviceReference.DeviceClassSpec.DeviceType}" +
                        $" and attributes {string.Join(", ", devIdentity.DeviceReference.DeviceClassSpec.SupportedAttributes.ToArray())}");
                }
                else
                {
                    info.AddInstanceIdentity(devIdentity.InstanceType, devIdentity);
                    info.Details.Add(devIdentity.ModelRaw, "Supported device model not found");
                    this._logger.Info("src=DiscoveryFactory, method=GetDiscoveryInfo, " +
                                      "message=No supported device model found for raw model=" +
                                      devIdentity.ModelRaw);
                }
            }
            else if (pipelineCDM.ResultReason == McoTranslation.Message.McoResultReason.NetworkTimeout)
            {
                throw new EapNetworkTimeoutException(
                    DiscoveryPipelineResultChecker.GetMessageForNetworkError(pipelineCDM));
            }
            else if (DiscoveryPipelineResultChecker.IsNetworkError(pipelineCDM.ResultReason))
            {
                throw new EapConnectionException(
                    DiscoveryPipelineResultChecker.GetMessageForNetworkError(pipelineCDM));
            }
            else
            {
                // Not-supported results, including those set by the exception handler below, land
                // here, so they are recorded rather than thrown.
                info.Details.Add(pipelineCDM.ConfigItemResponse.ResultDetails);
                this._logger.WarnFormat("src=CdmOverWppDiscovery, method=Discover, address=" + this._access.Address +
                                        $", transform={"GetCdmIdentity"}, " +
                                        $"result={pipelineCDM.Result}, " +
                                        $"reason={pipelineCDM.ResultReason}, " +
                                        "message=Failed to resolve a device model using CDM discovery over WPP.");
            }
        }

        /// <summary>
        /// True only for a successful, non-empty result that contains an uppercase C, Y or M
        /// anywhere, since Contains compares ordinally. For example, ["C","K"] gives true and ["K"]
        /// gives false.
        /// </summary>
        private bool GetColorSupport()
        {
            IPipeline colorPipeline = _pipelineFactory.BuildInternalPipeline("GetCdmSupplySuppliesPublicColors",
                this._access, this._options, null, _pipelineExceptionHandler);
            string colorPipelineResult = (string) colorPipeline.Execute();
            return DiscoveryPipelineResultChecker.HasNonEmptySuccessfulResult(colorPipeline, colorPipelineResult) &&
                   (colorPipelineResult.Contains("C") || colorPipelineResult.Contains("Y") ||
                    colorPipelineResult.Contains("M"));
        }

        /// <summary>
        /// Any exception from Newtonsoft.Json is caught and logged with the full JSON, so malformed
        /// input yields false and a null identity instead of propagating.
        /// </summary>
        private bool TryConvertJsonToCdmIdentity(string json, out CdmIdentity cdmIdentity)
        {
            try
            {
                cdmIdentity = JsonConvert.DeserializeObject<CdmIdentity>(json);
                return true;
            }
            catch (Exception)
            {
                this._logger.Error("msg=Failed to convert JSON to CDM identity, json=" + json);
                cdmIdentity = null;
                return false;
            }
        }

        /// <summary>
        /// Always runs both status pipelines. Both present gives "MF", scan only gives "SC", and
        /// print only or neither gives "PR".
        /// </summary>
        private string GetMCType()
        {
            IPipeline mfPipeline = _pipelineFactory.BuildInternalPipeline("GetCdmPrintStatusState", this._access,
                this._options, null, _pipelineExceptionHandler);
            string mfPipelineResult = (string) mfPipeline.Execute();
            bool hasPrintStatusJSON = DiscoveryPipelineResultChecker.HasNonEmptySuccessfulResult(mfPipeline,
                mfPipelineResult);

            IPipeline scanPipeline = _pipelineFactory.BuildInternalPipeline("GetCdmScanStatusState", this._access,
                this._options, null, _pipelineExceptionHandler);
            mfPipelineResult = (string) scanPipeline.Execute();
            bool hasScanStatusJSON =
                DiscoveryPipelineResultChecker.HasNonEmptySuccessfulResult(scanPipeline, mfPipelineResult);

            if (hasPrintStatusJSON && hasScanStatusJSON)
            {
                return "MF";
            }

            if (hasScanStatusJSON)
            {
                return "SC";
            }

            return "PR";
        }
    }

    /// <summary>
    /// Stateless checks shared by the discovery code, each reading only the pipeline and result
    /// passed in.
    /// </summary>
    internal static class DiscoveryPipelineResultChecker
    {
        /// <summary>
        /// Prefers the response's result details, formatted by GetDetailsFromResponse. When there
        /// are none, it falls back to "&lt;reason&gt; attempting to communication with
        /// &lt;address&gt;".
        /// </summary>
        public static string GetMessageForNetworkError(IPipeline pipeline)
        {
            if (pipeline.ConfigItemResponse.ResultDetails != null &&
                pipeline.ConfigItemResponse.ResultDetails.Count > 0)
            {
                return GetDetailsFromResponse(
                    pipeline.ConfigItemResponse.ResultDetails);
            }

            return $"{pipeline.ResultReason} attempting to communication with {pipeline.Access.Address}";
        }

        /// <summary>
        /// The &amp;&amp; chain short-circuits, so PipelineResultIsNoSuch never sees a null or
        /// empty string.
        /// </summary>
        public static bool HasNonEmptySuccessfulResult(IPipeline pipeline, string pipelineResult)
        {
            return ((pipeline.Result == McoTranslation.Message.McoResultCode.Success) &&
                     !string.IsNullOrEmpty(pipelineResult)) &&
                    (!PipelineResultIsNoSuch(pipelineResult));
        }

        /// <summary>
        /// Exactly three reasons count as network errors; every other value, including None,
        /// returns false.
        /// </summary>
        public static bool IsNetworkError(McoTranslation.Message.McoResultReason reason)
        {
            switch (reason)
            {
                case McoTranslation.Message.McoResultReason.NetworkConnectionRefused:
                case McoTranslation.Message.McoResultReason.NetworkError:
                case McoTranslation.Message.McoResultReason.NetworkTimeout:
                    return true;
            }

            return false;
        }

        private static string GetDetailsFromResponse(System.Collections.Specialized.NameValueCollection resultDetails)
        {
            if (resultDetails == null)
            {
                return "";
            }

            System.Collections.Generic.List<String> details = new System.Collections.Generic.List<String>();

            // The NameValueCollection indexer joins multiple values for one key with commas. For
            // keys a=1 and b=2 the result is "a: [1],b: [2]", with no space after the separator.
            foreach (var i in resultDetails.AllKeys)
            {
                details.Add(i + ": [" + resultDetails[i] + "]");
            }

            return string.Join(@",", details);
        }

        /// <summary>
        /// Matches whole strings only, ignoring case, so "nosuchobjectexception" matches but
        /// "NoSuchObjectException: x" does not.
        /// </summary>
        private static bool PipelineResultIsNoSuch(string pipelineResult)
        {
            return (pipelineResult.Equals("NoSuchObjectException", StringComparison.InvariantCultureIgnoreCase) ||
                    pipelineResult.Equals("NoSuchInstanceException", StringComparison.InvariantCultureIgnoreCase) ||
                    pipelineResult.Equals("NotSupported", StringComparison.InvariantCultureIgnoreCase));
        }
    }

    /// <summary>
    /// Maps the two exception types to McoNotSupported with reason None. That fails
    /// HasNonEmptySuccessfulResult, and because None is not a network reason, Discover records
    /// details instead of throwing. Every other exception propagates.
    /// </summary>
    internal class DiscoveryFactoryPipelineExceptionHandler : IPipelineExceptionHandler
    {
        public void Handle(Exception e, IPipeline pipeline)
        {
            if (e is EapResourceNotFoundException)
            {
                pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.McoNotSupported;
                pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.None;
                EapLog.PipelineLog.Warn("Pipeline.Execute() returned Resource Not Found for address " +
                                        pipeline.Access.Address + ", CI=" + pipeline.ConfigItemRequest.ConfigItemId +
                                        ".");
            }
            else if (e is EapItemNotSupportedException)
            {
                pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.McoNotSupported;
                pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.None;
                EapLog.PipelineLog.Warn("Pipeline.Execute() returned Item Not Supported for address " +
                                        pipeline.Access.Address + ", CI=" + pipeline.ConfigItemRequest.ConfigItemId +
                                        ".");
            }
            else
            {
                throw e;
            }
        }
    }

    /// <summary>
    /// Each getter returns string.Empty in place of null, so callers never see null even after a
    /// null is passed to a setter or the constructor.
    /// </summary>
    public class DeviceId
    {
        private string macAddr = string.Empty;
        private string serialNumber = string.Empty;
        private string mcid = string.Empty;

        public DeviceId()
        {
        }

        public DeviceId(string macAddr, string serialNumber, string mcId)
        {
            this.MacAddress = macAddr;
            this.SerialNumber = serialNumber;
            this.MCID = mcId ;
        }

        public string MacAddress
        {
            get
            {
                if (this.macAddr == null)
                {
                    return string.Empty;
                }

                return this.macAddr;
            }
            set { this.macAddr = value; }
        }

        public string SerialNumber
        {
            get
            {
                if (this.serialNumber == null)
                {
                    return string.Empty;
                }

                return this.serialNumber;
            }
            set
            {
                this.serialNumber = value;
            }
        }

        public string MCID
        {
            get
            {
                if (this.mcid == null)
                {
                    return string.Empty;
                }

                return this.mcid;
            }
            set { this.mcid = value; }
        }
    }
}
