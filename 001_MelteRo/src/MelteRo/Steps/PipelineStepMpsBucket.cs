/*
 * Collects usage counters for one bucket from a device through an MpsBilling usage collector.
 * Execute first checks that bucket is present and is an integer, and that deviceArchitecture is
 * present and names a RequestType. Each failed check marks the pipeline as failed with an
 * ItemDefinitionError and returns false. It then builds the device access details, using per-model
 * request delay and keep-alive settings taken from the device manager, and stores the collector's
 * result as stepResult. SNMP and device-query failures become DeviceError results, except an SNMP
 * no-such-name error, which is rethrown as EapItemNotSupportedException.
 */
using System;
using EapNetworkLib;
using MelteRo.Binding;

namespace MelteRo.Steps
{
    internal class PipelineStepMpsBucket : PipelineStep
    {
        private readonly MpsBilling.Core.IUsageCollector collector;
        private readonly IDeviceManager devManager;

        /// <summary>
        /// Delegates to the optional-argument constructor with the shared DeviceManager and a new
        /// UsageCollector; that constructor applies the same defaults to any null argument.
        /// </summary>
        public PipelineStepMpsBucket()
             : this(DeviceManager.Instance, new MpsBilling.Core.UsageCollector(new MpsBilling.Core.UsageProtocolCollectorCreator()))
        { }

        public PipelineStepMpsBucket(IDeviceManager deviceManager = null, MpsBilling.Core.IUsageCollector usageCollector = null)
        {
            devManager = deviceManager ?? DeviceManager.Instance;
            collector = usageCollector ?? new MpsBilling.Core.UsageCollector(new MpsBilling.Core.UsageProtocolCollectorCreator());
        }

        protected override bool Execute(out object stepResult)
        {
            // The deviceGuid and transactionId values are not validated and pass to the collector
            // as they are, null included.
            Pipeline.Parameters.TryGetValue("deviceGuid", out var objDeviceGuid);
            var deviceGuid = (string)objDeviceGuid;

            Pipeline.Parameters.TryGetValue("transactionId", out var objTransactionId);
            var transactionId = (string)objTransactionId;

            Pipeline.Parameters.TryGetValue("bucket", out var objBucketId);
            var bucket = (string)objBucketId;
            if (string.IsNullOrEmpty(bucket))
            {
                Pipeline.ConditionCode = false;
                stepResult = string.Empty;
                Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.Unknown;
                Pipeline.ConfigItemResponse.ResultDetails.Add("ItemDefinitionError", "Missing required parameter 'bucket'.");
                return false;
            }

            // Accepts signed integers with surrounding whitespace. For example, "3" gives 3, while
            // "3a", or a value beyond the int range, fails here.
            if (!int.TryParse(bucket, out var bucketid))
            {
                Pipeline.ConditionCode = false;
                stepResult = string.Empty;
                Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.Unknown;
                Pipeline.ConfigItemResponse.ResultDetails.Add("ItemDefinitionError", "Invalid value '" + bucket + "' for required parameter 'bucket'");
                return false;
            }

            Pipeline.Parameters.TryGetValue("deviceArchitecture", out var objRequestType);
            var requestTypeAsString = (string)objRequestType;
            if (string.IsNullOrEmpty(requestTypeAsString))
            {
                Pipeline.ConditionCode = false;
                stepResult = string.Empty;
                Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.Unknown;
                Pipeline.ConfigItemResponse.ResultDetails.Add("ItemDefinitionError", "Missing required parameter 'deviceArchitecture'.");
                return false;
            }

            // Matches the enum name without regard to case, so "snmp" and "SNMP" are equivalent.
            // Enum.TryParse also accepts numeric strings.
            if (!Enum.TryParse(requestTypeAsString, true, out MpsBilling.Printers.Common.RequestType deviceArchitecture))
            {
                Pipeline.ConditionCode = false;
                stepResult = string.Empty;
                Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.Unknown;
                Pipeline.ConfigItemResponse.ResultDetails.Add("ItemDefinitionError", "Invalid value '" + requestTypeAsString + "' for required parameter 'deviceArchitecture'");
                return false;
            }

            // The model ID and bound identity are the keys the device manager uses to look up the
            // per-model delay and keep-alive settings.
            var modelInfo = Pipeline.ConfigItemResponse.DeviceResponse.ModelId;
            var boundIdentity = Pipeline.ConfigItemResponse.Binding.BoundIdentity;

            try
            {
                // Only the host address is filled in on DeviceAddress, and the SNMP timeout comes
                // from the pipeline options in milliseconds.
                var configurationUsage = collector.Usage(
                    new MpsBilling.Core.UsageDeviceAccess
                    {
                        Credentials = Pipeline.Access.Credentials.NetworkLibraryCredentials,
                        Address = new DeviceAddress {HostAddress = Pipeline.Access.Address},
                        DeviceGuid = deviceGuid,
                        BucketId = bucketid,
                        GetDelay = devManager.GetRequestDelay(boundIdentity, modelInfo),
                        UseHttpKeepAlives = devManager.GetUseHttpKeepAlives(boundIdentity, modelInfo),
                        SnmpTimeout = Pipeline.Options.SnmpTimeout.TimeoutMillis
                    },
                    transactionId,
                    deviceArchitecture,
                    Identity.Create(modelInfo.DeviceModelRaw, modelInfo.SerialNumber));

                stepResult = configurationUsage;
                // The bucket number and architecture are logged only after collection succeeds.
                Log.Debug($"  PipelineStep #{Pipeline.ExecuteNextOrderNumber}  MpsBucket#: {bucketid} ({deviceArchitecture})");
                return true;
            }
            catch (SnmpSettingException e)
            {
                // The condition code is cleared before anything else is decided, so it stays false
                // both on the rethrow and on the return below.
                Pipeline.ConditionCode = false;

                // A device that reports no such name for the requested object is treated as not
                // supporting the item, which ends the step with an exception rather than a result.
                if (e.NoSuchNameToItemNotSupported())
                {
                    stepResult = string.Empty;
                    throw new EapItemNotSupportedException();
                }

                // For SNMP requests, we have special instructions on how the pipelines should handle failures. We log the error here and return false,
                // so the base class can perform the miscellaneous operations.
                var errorDescription = "  src=PipelineStepMpsBucket, method=Execute, address=" + Pipeline.Access.Address + ", message=SNMP GetSettingValue failed"
                                       + (string.IsNullOrEmpty(e.Message)
                                           ? string.Empty
                                           : " with exception message=" + e.Message + (e.InnerException != null
                                                                                           ? " with inner exception message=" + e.InnerException.Message
                                                                                           : string.Empty));
                stepResult = string.Empty;
                Log.Error(errorDescription);
                Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.DeviceError;
                Pipeline.ConfigItemResponse.ResultDetails.Add("SnmpCommunicationError", errorDescription??"");
                return false;
            }
            catch (MpsBilling.Core.EapMpsBillingDeviceQueryGeneralException e)
            {
                // The inner exception's message is preferred, since it usually describes the
                // device's value more closely than the wrapper does. The outer message is used
                // when there is no inner exception.
                var errorDescription = $"  PipelineStep #{Pipeline.ExecuteNextOrderNumber} Device returned an unexpected value - {e.InnerException?.Message ?? e.Message}";
                stepResult = string.Empty;
                Log.Error(errorDescription);
                Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.DeviceError;
                Pipeline.ConfigItemResponse.ResultDetails.Add("UsageCollectionError", errorDescription??"");
                return false;
            }
        }
    }
}
