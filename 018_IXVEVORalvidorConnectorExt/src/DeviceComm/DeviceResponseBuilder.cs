/*
 * Turns the raw result of a device operation into the API response objects returned to callers.
 * The response is first resolved into an overall device state plus per-item results, then mapped
 * into a DeviceResponse whose state, details, resolved MAC, serial and model, and config items are
 * filled in. Config item values are adjusted on the way: restricted count subitems are dropped
 * while OCV is enabled, and a certificate list is reduced to the first certificate's raw data
 * string. The InternalDeviceRequest overload also attaches authentication outcomes and device
 * information. Failures on WPP-connected devices are logged per detail key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using MelteRo;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Plugins;
using McoTranslation.Message;
using Newtonsoft.Json;
using DeviceResponse = IXVEVO.Ralvidor.Common.Api.Proxy.DeviceResponse;
using ConfigItemResponse = IXVEVO.Ralvidor.Common.Api.Proxy.ConfigItemResponse;
using DeviceResultReason = IXVEVO.Ralvidor.Common.Plugins.DeviceResultReason;
using DeviceItemOperation = IXVEVO.Ralvidor.Common.Api.Proxy.DeviceItemOperation;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    internal static class DeviceResponseBuilder
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(nameof(DeviceResponseBuilder), typeof(DeviceResponseBuilder));

        /// <summary>
        /// Upper-case names compared against each subitem name after ToUpperInvariant, so matching
        /// ignores case; these subitems are removed from CountTotals and CountDetails while OCV is
        /// enabled.
        /// </summary>
        private static readonly List<string> RestrictedOcvSubitems = new List<string>
        {
            "TOTALMCMIMPRESSIONSCOUNTS",
            "TOTALSCANNERSUBUNITCOUNTS",
            "TOTALANALOGFAXSUBUNITCOUNTS",
            "TOTALEMAILSUBUNITCOUNTS",
            "TOTALEXTERNALFOLDERSUBUNITCOUNTS",
            "TOTALPRINTMODEIMPRESSIONSCOUNTS",
            "TOTALAUTOSENSEPRINTMODEIMPRESSIONSCOUNTS",
            "TOTALSMALLMCMIMPRESSIONSCOUNTS",
            "TOTALLARGEMCMIMPRESSIONSCOUNTS",
            "MCMIMPRESSIONSCOUNTSBYMEDIASIZE",
            "SHEETCOUNTSBYMEDIASIZE",
            "SCANNERSUBUNITCOUNTSBYMEDIASIZE",
            "SHEETCOUNTSBYMEDIATYPE",
            "SHEETCOUNTSBYMEDIAINPUT",
            "SHEETCOUNTSBYMEDIAOUTPUT",
            "IMPRESSIONSCOUNTSBYPRINTMODE",
            "IMPRESSIONSCOUNTSBYAUTOSENSEPRINTMODE"
        };

        /// <summary>
        /// Wraps the concrete response in the EapMcoDeviceResponse adapter so that all building
        /// goes through the interface overload below.
        /// </summary>
        internal static DeviceResponse BuildDeviceResponse(
            McoDeviceResponse mcoDeviceResponse,
            DeviceIdentifier identifier,
            OcvStatus ocvStatus,
            RequestOperationType operation = RequestOperationType.ToBeDetermined)
        {
            var eapMcoResponse = new EapMcoDeviceResponse(mcoDeviceResponse);
            
            return BuildDeviceResponse(
                eapMcoResponse, 
                identifier, 
                ocvStatus, 
                operation);
        }
        
        /// <summary>
        /// Checks run in order: a null response gives a failed response, a canceled result code
        /// gives a canceled one, and a null or empty McoResponses list gives a failed one; only
        /// after all three pass is the response resolved.
        /// </summary>
        internal static DeviceResponse BuildDeviceResponse(
            IMcoDeviceResponse mcoDeviceResponse,
            DeviceIdentifier deviceIdentifier,
            OcvStatus ocvStatus,
            RequestOperationType operation = RequestOperationType.ToBeDetermined)
        {
            if (mcoDeviceResponse == null)
            {
                Tracer.DebugMsg("The mcoDeviceResponse is null. Creating Failed response InternalError");
                return DeviceResponse.CreateFailedResponse(deviceIdentifier);
            }

            if (mcoDeviceResponse.DeviceResultCode == DeviceResultCode.Canceled)
            {
                Tracer.DebugMsg("The mcoDeviceResponse is cancelled. Creating Cancelled response Cancel.");
                return DeviceResponse.CreateCanceledResponse(deviceIdentifier);
            }

            if (mcoDeviceResponse.McoResponses == null || mcoDeviceResponse.McoResponses.Count == 0)
            {
                Tracer.DebugMsg("The mcoDeviceResponse.McoResponse is null or empty. Creating Failed response InternalError");
                return DeviceResponse.CreateFailedResponse(deviceIdentifier);
            }

            // The resolved result supplies both the overall Status and Reason used for State and
            // the per-item responses consumed by BuildConfigItemResponses.
            ResolvedDeviceResponse resolvedDeviceState = ConvertDeviceResponse.CreateResolvedDeviceResult(mcoDeviceResponse);

            var deviceContext = new DeviceResponse
            {
                State = new State
                {
                    Reason = resolvedDeviceState.DeviceResultState.Reason.ToString(),
                    Result = resolvedDeviceState.DeviceResultState.Status.ToString()
                },
                DeviceIdentifier = deviceIdentifier,
                OcvStatus = ocvStatus.ToString()
            };

            // The raw details collection is appended as one entry of ResultDetails, not merged key
            // by key.
            deviceContext.State.ResultDetails.Add(mcoDeviceResponse.Details);
           
            // A null Addressing makes the comparison false, so such devices are not logged. Result
            // is a string, hence the comparison with the Success name; each detail value is
            // serialized to JSON for the log line.
            if (deviceIdentifier.Addressing?.IsWppConnectedDevice() == true)
            {
                // Log details of unsuccessful device responses only for WPP-connected devices to save logging costs.
                if (deviceContext.State.Result != DeviceResultStatus.Success.ToString())
                {
                    foreach (var item in mcoDeviceResponse.Details)
                    {
                        Tracer.InfoMsg(
                            "et=drb1, dev_id={0}, device_host_name={1}, key={2}, value={3}",
                            null,
                            deviceIdentifier.DeviceIdentity?.DeviceId,
                            deviceIdentifier.Addressing?.HostName,
                            item.Key,
                            JsonConvert.SerializeObject(item.Value));
                    }
                }
            }

            // nameof only supplies the key text, so these lines still run when
            // ResolvedDeviceInformation is null; the null-conditional then stores a one-element
            // list holding null.
            deviceContext.State.InternalResultDetails.Add(nameof(mcoDeviceResponse.ResolvedDeviceInformation.MacAddress),
                new List<string>{mcoDeviceResponse.ResolvedDeviceInformation?.MacAddress});
            deviceContext.State.InternalResultDetails.Add(nameof(mcoDeviceResponse.ResolvedDeviceInformation.SerialNumber),
                new List<string>{mcoDeviceResponse.ResolvedDeviceInformation?.SerialNumber});
            deviceContext.State.InternalResultDetails.Add(nameof(mcoDeviceResponse.ResolvedDeviceInformation.ModelName),
                new List<string>{mcoDeviceResponse.ResolvedDeviceInformation?.ModelName});

            var configItems = BuildConfigItemResponses(deviceIdentifier, ocvStatus, operation, resolvedDeviceState);
            

            deviceContext.ConfigItems = configItems;
            return deviceContext;
        }

        /// <summary>
        /// Builds one ConfigItemResponse per resolved item, in the resolver's order, applying the
        /// OCV filter and certificate conversion before copying name, value, type, state and
        /// details.
        /// </summary>
        private static IEnumerable<ConfigItemResponse> BuildConfigItemResponses(DeviceIdentifier deviceIdentifier, OcvStatus ocvStatus,
            RequestOperationType operation, ResolvedDeviceResponse resolvedDeviceState)
        {
            var configItemResponses = new List<ConfigItemResponse>();

            // Any of the three enabled OCV states turns filtering on; other states such as
            // Untouched leave count values unchanged.
            bool filterOcvSubitemResults = ocvStatus == OcvStatus.Enabled ||
                                           ocvStatus == OcvStatus.EnabledWithModifications ||
                                           ocvStatus == OcvStatus.EnabledUntilPowerBounce;

            foreach (var deviceItem in resolvedDeviceState.DeviceItemResponses)
            {
                // Log details of unsuccessful config items only for WPP-connected devices to save logging costs.
                if (deviceIdentifier.Addressing?.IsWppConnectedDevice() == true && deviceItem.Status != ConfigItemResultStatus.Success)
                {
                    foreach (var item in deviceItem.Details)
                    {
                        Tracer.InfoMsg(
                            "et=drb2, dev_id={0}, device_host_name={1}, config_item={2}, key={3}, value={4}",
                            null,
                            deviceIdentifier.DeviceIdentity?.DeviceId,
                            deviceIdentifier.Addressing?.HostName,
                            deviceItem.Name,
                            item.Key,
                            JsonConvert.SerializeObject(item.Value));
                    }
                }

                // Only CountTotals and CountDetails with a non-null value are filtered, and only
                // when that value is a sequence of ConfigItemResponse; any other value type passes
                // through unchanged.
                if (filterOcvSubitemResults &&
                    ((deviceItem.Name == "CountTotals" || deviceItem.Name == "CountDetails") && deviceItem.Value != null))
                {
                    var value = deviceItem.Value as IEnumerable<ConfigItemResponse>;
                    if (value != null)
                    {
                        // Example: a subitem named SheetCountsByMediaSize upper-cases to
                        // SHEETCOUNTSBYMEDIASIZE, which is in the list, so it is dropped, while a
                        // name not listed is kept.
                        value = value.Where(item => !RestrictedOcvSubitems.Contains(item.Name.ToUpperInvariant()));
                        // ToList runs the lazy filter once and stores a concrete list, so the
                        // filter is not evaluated again each time the value is enumerated.
                        deviceItem.Value = value.ToList();

                        var id = deviceIdentifier?.DeviceIdentity?.DeviceId;
                        Tracer.DebugMsg($"Filtered OCV subitems of {deviceItem.Name} due to OcvStatus: {ocvStatus} for deviceId {id?.ToString(CultureInfo.InvariantCulture) ?? "unknown"}");
                    }
                }

                // The value is expected as a list whose first element is a certificate; it is
                // replaced by that certificate's raw data as a hex string, and becomes null if the
                // list is empty, of another type, or starts with something other than an
                // X509Certificate2.
                if (deviceItem.Name == "CertAppendDeviceCAs")
                {
                    var certificates = deviceItem.Value as List<object>;
                    var cert = certificates?.FirstOrDefault() as X509Certificate2;
                    deviceItem.Value = cert?.GetRawCertDataString();
                }

                // Operation comes from parsing the request operation's enum name into
                // DeviceItemOperation ignoring case, so every RequestOperationType name passed in,
                // including the default ToBeDetermined, must also be a DeviceItemOperation name or
                // Enum.Parse throws.
                ConfigItemResponse configItemResponse = new ConfigItemResponse
                {
                    Name = deviceItem.Name, 
                    Value = deviceItem.Value,
                    ValueType = deviceItem.ValueType,
                    State = new State
                    {
                        Result = deviceItem.Status.ToString(),
                        Reason = deviceItem.Reason.ToString()
                    },
                    Operation = (DeviceItemOperation) Enum.Parse(typeof(DeviceItemOperation), operation.ToString(), true),
                    Diagnostic = deviceItem.Diagnostic
                };
                    
                // As with the device state, the item's details are added as a single entry.
                configItemResponse.State.ResultDetails.Add(deviceItem.Details);

                configItemResponses.Add(configItemResponse);
            }

            return configItemResponses;
        }

        /// <summary>
        /// Builds the full internal response: the public DeviceResponse from the request's
        /// identifier and OCV status, plus the credential authentication outcomes and the resolved
        /// device information taken from the same raw response.
        /// </summary>
        internal static InternalDeviceResponse BuildDeviceResponse(
            McoDeviceResponse mcoResponse,
            InternalDeviceRequest deviceRequest,
            RequestOperationType operationType)
        {
            var response = BuildDeviceResponse(
                mcoResponse,
                deviceRequest.DeviceRequest.DeviceIdentifier,
                deviceRequest.OcvStatus,
                operationType);

            var authenticationResponse = BuildDeviceAuthenticationResponse(mcoResponse);
            var deviceInformation = BuildDeviceInformation(mcoResponse.ResolvedDeviceInformation);

            var deviceResponse = new InternalDeviceResponse
            {
                Response = response,
                DeviceAuthenticationResponse = authenticationResponse,
                Information = deviceInformation
            };

            return deviceResponse;
        }

        /// <summary>
        /// Each credential outcome is converted separately through
        /// ToCredentialAuthenticationResponse, for the admin, SnmpV1Read, both SnmpV1ReadWrite
        /// halves and SnmpV3 entries.
        /// </summary>
        private static DeviceAuthenticationResponse BuildDeviceAuthenticationResponse(McoDeviceResponse mcoResponse)
        {
            return new DeviceAuthenticationResponse
            {
                AdminResponse = DeviceAuthenticationResponse.ToCredentialAuthenticationResponse(mcoResponse.DeviceAuthenticationResponse.AdminResponse),
                SnmpV1ReadResponse = DeviceAuthenticationResponse.ToCredentialAuthenticationResponse(mcoResponse.DeviceAuthenticationResponse.SnmpV1ReadResponse),
                SnmpV1ReadWriteReadResponse = DeviceAuthenticationResponse.ToCredentialAuthenticationResponse(mcoResponse.DeviceAuthenticationResponse.SnmpV1ReadWriteReadResponse),
                SnmpV1ReadWriteWriteResponse = DeviceAuthenticationResponse.ToCredentialAuthenticationResponse(mcoResponse.DeviceAuthenticationResponse.SnmpV1ReadWriteWriteResponse),
                SnmpV3Response = DeviceAuthenticationResponse.ToCredentialAuthenticationResponse(mcoResponse.DeviceAuthenticationResponse.SnmpV3Response)
            };
        }

        private static InternalDeviceInformation BuildDeviceInformation(ResolvedDeviceInformation resolvedDeviceInformation)
        {
            // Missing resolved information yields a null Information rather than an empty object.
            if (resolvedDeviceInformation == null)
            {
                return null;
            }

            return new InternalDeviceInformation
            {
                MacAddress = resolvedDeviceInformation.MacAddress,
                ModelName = resolvedDeviceInformation.ModelName,
                SerialNumber = resolvedDeviceInformation.SerialNumber
            };
        }
    }
}
