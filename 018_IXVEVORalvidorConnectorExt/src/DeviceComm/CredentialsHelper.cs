/*
 * Gathers, orders and records the credentials used to talk to a device. SetupCredentialsPrecedence
 * gives the order of sources to try. GetCredentials and GetCredentialsForRequest resolve those
 * sources to credential sets drawn from the request, the DSDevice record, the credential store and
 * the ISV callback manager. The Store methods write back what worked, both onto the DSDevice and
 * into the store. Static helpers build verify-only requests, tag successful verify items with the
 * source used, and append attempted-credential and strategy codes to a response's performance
 * metrics for logging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Plugins;
using DeviceCredentials = IXVEVO.Ralvidor.Common.Api.Proxy.DeviceCredentials;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Ext.Credentials;
using IXVEVO.Ralvidor.Connector.Ext.Persist;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    public class CredentialsHelper : ICredentialsHelper
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("CredentialsHelper", typeof(CredentialsHelper));

        /// <summary>
        /// Holds persisted per-device and shared credentials; it is read for the Global and
        /// GlobalCloud sources and written by both Store methods.
        /// </summary>
        private readonly ICredentialStore credentialsStore;

        private readonly IIsvCredManager isvCredManager;

        public CredentialsHelper(ICredentialStore credentialsStore, IIsvCredManager isvCredManager)
        {
            this.credentialsStore = credentialsStore;
            this.isvCredManager = isvCredManager;
        }

        /// <summary>
        /// Logs the outcome of a device submit. When the inner response carries a state, the
        /// attempted-credential and strategy codes are first appended to its PerformanceMetrics as
        /// a side effect. Credential-related reasons are then logged as warnings that include the
        /// metric text, and every other reason is logged as info with the device id but without the
        /// metric. A missing response or state only logs a warning.
        /// </summary>
        public static void PostFailedResponseLogging(InternalDeviceResponse internalDeviceResponse, string deviceHostOrIp, string deviceId, IReadOnlyCollection<string> attemptedCredentialsCode, string commStrategyName)
        {
            var innerResponse = internalDeviceResponse?.Response;
            if (innerResponse?.State != null)
            {
                var mockResultInfo = innerResponse.State.Result ?? "Empty result";
                var attemptedCredentialsMetric = AddCredentialAndStrategyCodesToMetrics(internalDeviceResponse, attemptedCredentialsCode, commStrategyName);
                var enumReason = innerResponse.State.ReasonAsEnum();
                if (enumReason == DeviceResultReason.CredentialsDataNotAvailable ||
                    enumReason == DeviceResultReason.SnmpCredentialsDataNotAvailable ||
                    enumReason == DeviceResultReason.AdminCredentialsDataNotAvailable ||
                    enumReason == DeviceResultReason.SnmpCredentialsFailure ||
                    enumReason == DeviceResultReason.SnmpCredentialsMissing ||
                    enumReason == DeviceResultReason.SnmpUnauthorized ||
                    enumReason == DeviceResultReason.AdminCredentialsFailure)
                {
                    // do not log credentials issue even if response is not success
                    Tracer.WarningMsg("EapSubmitAsync() exit, credentials error detected for device={0}, response state={1}, result={2}{3}", null, deviceHostOrIp, innerResponse.State.Reason, mockResultInfo, WriteMetric(attemptedCredentialsMetric));
                }
                else
                {
                    Tracer.InfoMsg("EapSubmitAsync() exit, device={0}, deviceId={1}, response state={2}, result={3}", null, deviceHostOrIp, deviceId, innerResponse.State.Reason, mockResultInfo);
                }
            }
            else
            {
                Tracer.WarningMsg("EapSubmitAsync, response is null or response.state is null");
            }
        }

        /// <summary>
        /// Formats the metric as a log suffix, e.g. "ACC, L5" becomes ", metric=ACC, L5"; null or
        /// empty input gives an empty string, so the message ends cleanly.
        /// </summary>
        public static string WriteMetric(string attemptedCredentialsMetric)
        {
            if (!string.IsNullOrEmpty(attemptedCredentialsMetric))
            {
                return ", metric=" + attemptedCredentialsMetric;
            }

            return string.Empty;
        }

        /// <summary>
        /// Records the credentials that just worked. The DSDevice copy is always updated, but it is
        /// persisted as LastGood only when the credentials came from Local, Cloud, Global or
        /// GlobalCloud. Credentials from the request, LastGood, cross-pool or the ISV callback stay
        /// in memory only. A null dsDevice makes this a no-op.
        /// </summary>
        public void StoreLastGoodCredentials(DSDevice dsDevice, string deviceHostOrIp, DSCredentialsType key, DeviceCredentials credentials)
        {
            if (dsDevice == null)
            {
                return;
            }

            dsDevice.LastGoodCredentials = credentials;
            if (key == DSCredentialsType.Local ||
                key == DSCredentialsType.Cloud ||
                key == DSCredentialsType.Global ||
                key == DSCredentialsType.GlobalCloud)
            {
                Tracer.DebugMsg("EapSubmitAsync() Storing LastGood Creds for device={0}, CredentialsType={1}", null, deviceHostOrIp, key.ToString());
                this.credentialsStore.StoreCredentials(dsDevice.Id, dsDevice.LastGoodCredentials, DSCredentialsType.LastGood);
            }
        }

        /// <summary>
        /// Updates one slot of the device's cross-pool cache, remembers which store filled it, then
        /// persists the whole DSDevice through StoreCrossPoolCredentials. The admin source is
        /// tracked in LastGoodAdminCredStore and the source of every SNMP variant in
        /// LastGoodSnmpCredStore.
        /// </summary>
        public void StoreLastGoodCrossPoolCredentials(DSDevice dsDevice, DSCredentialsType credentialStoreType, DeviceCredentials credentials, CredentialType credentialType, string traceData)
        {
            if(dsDevice == null)
            {
                return;
            }

            if (dsDevice.LastGoodCrossPoolCredentials == null)
            {
                dsDevice.LastGoodCrossPoolCredentials = new DeviceCredentials();
            }

            // A null input is replaced by an empty set, so the chosen slot is cleared to null
            // rather than skipped.
            if (credentials == null)
            {
                credentials = new DeviceCredentials();
            }

            switch (credentialType)
            {
                // Replaces only the admin slot; the SNMP entries are left as they are.
                case CredentialType.Admin:
                    dsDevice.LastGoodCrossPoolCredentials.Admin = credentials.Admin;
                    dsDevice.LastGoodAdminCredStore = credentialStoreType;
                    break;
                // Only one SNMP variant is kept: storing one clears the other two, e.g. saving
                // SnmpV3 after SnmpV1V2Read leaves only SnmpV3 set.
                case CredentialType.SnmpV1V2Read:
                    dsDevice.LastGoodCrossPoolCredentials.SnmpV1V2Read = credentials.SnmpV1V2Read;
                    dsDevice.LastGoodCrossPoolCredentials.SnmpV1V2ReadWrite = null;
                    dsDevice.LastGoodCrossPoolCredentials.SnmpV3 = null;
                    dsDevice.LastGoodSnmpCredStore = credentialStoreType;
                    break;
                case CredentialType.SnmpV1V2ReadWrite:
                    dsDevice.LastGoodCrossPoolCredentials.SnmpV1V2Read = null;
                    dsDevice.LastGoodCrossPoolCredentials.SnmpV1V2ReadWrite = credentials.SnmpV1V2ReadWrite;
                    dsDevice.LastGoodCrossPoolCredentials.SnmpV3 = null;
                    dsDevice.LastGoodSnmpCredStore = credentialStoreType;
                    break;
                case CredentialType.SnmpV3:
                    dsDevice.LastGoodCrossPoolCredentials.SnmpV1V2Read = null;
                    dsDevice.LastGoodCrossPoolCredentials.SnmpV1V2ReadWrite = null;
                    dsDevice.LastGoodCrossPoolCredentials.SnmpV3 = credentials.SnmpV3;
                    dsDevice.LastGoodSnmpCredStore = credentialStoreType;
                    break;
                // Any other type changes no slot, but the device is still traced and persisted
                // below.
                default:
                    break;
            }
            Tracer.DebugMsg("Updating LastGoodCrossPool, Store={0}, CredType={1}, {2}", null, credentialStoreType.ToString(), credentialType, traceData);
            this.credentialsStore.StoreCrossPoolCredentials(dsDevice.Id, dsDevice);
        }

        /// <summary>
        /// Resolves one credential source to a credential set. Device reads the request; LastGood,
        /// Local and Cloud read the DSDevice; LastGoodCrossPool and IsvCallback may call the ISV
        /// manager; Global and GlobalCloud read the store's shared entries. Any other type, or a
        /// missing device or identifier, gives null.
        /// </summary>
        public async Task<DeviceCredentials> GetCredentialsForRequest(DeviceIdentifier deviceIdentifier, DSDevice dsDevice, DSCredentialsType type)
        {
            DeviceCredentials credentials = null;

            switch (type)
            {
                case DSCredentialsType.Device:
                    credentials = deviceIdentifier?.DeviceCredentials;
                    break;
                case DSCredentialsType.LastGood:
                    credentials = dsDevice?.LastGoodCredentials;
                    break;
                case DSCredentialsType.LastGoodCrossPool:
                    credentials = await this.GetCrossPoolCredentials(deviceIdentifier, dsDevice);
                    break;
                case DSCredentialsType.IsvCallback:
                    credentials = await isvCredManager.GetDeviceCredentialsAsync(deviceIdentifier);
                    break;
                case DSCredentialsType.Local:
                    credentials = dsDevice?.LocalCredentials;
                    break;
                case DSCredentialsType.Global:
                    // The shared local entry is read under id -1 with type Local, and the shared
                    // cloud entry under id -2 with type Cloud, the same keys GetCredentials uses.
                    credentials = this.credentialsStore.GetCredentials(-1, DSCredentialsType.Local);
                    break;
                case DSCredentialsType.Cloud:
                    credentials = dsDevice?.CloudCredentials;
                    break;
                case DSCredentialsType.GlobalCloud:
                    credentials = this.credentialsStore.GetCredentials(-2, DSCredentialsType.Cloud);
                    break;
            }

            return credentials;
        }

        /// <summary>
        /// Returns the cached cross-pool set and refills it from the ISV callback when a slot was
        /// last filled by that source but is now empty. Because &amp;&amp; binds tighter than ||,
        /// the refresh runs when admin came from IsvCallback and Admin is null, or when SNMP came
        /// from IsvCallback and all three SNMP slots are null. Refreshed values go into the cached
        /// object if one exists. Otherwise they go into a new object that is returned but not
        /// attached to dsDevice. Nothing is persisted here.
        /// </summary>
        private async Task<DeviceCredentials> GetCrossPoolCredentials(DeviceIdentifier deviceIdentifier, DSDevice dsDevice)
        {
            if (dsDevice == null)
            {
                return null;
            }

            DeviceCredentials crossPoolCredentials = dsDevice.LastGoodCrossPoolCredentials;

            // if ISV credentials are configured for the device but there are no credentials in cross-pool cache
            if (dsDevice.LastGoodAdminCredStore == DSCredentialsType.IsvCallback
                && crossPoolCredentials?.Admin == null ||
                dsDevice.LastGoodSnmpCredStore == DSCredentialsType.IsvCallback
                && crossPoolCredentials?.SnmpV3 == null
                && crossPoolCredentials?.SnmpV1V2ReadWrite == null
                && crossPoolCredentials?.SnmpV1V2Read == null)
            {
                if (crossPoolCredentials == null)
                {
                    crossPoolCredentials = new DeviceCredentials();
                }

                // One callback serves both slots, and each slot whose store is IsvCallback is
                // overwritten even if it was not empty. For example, with both stores set to
                // IsvCallback and only SNMP missing, Admin is replaced too.
                DeviceCredentials isvCredentials = await isvCredManager.GetDeviceCredentialsAsync(deviceIdentifier);
                if (dsDevice.LastGoodAdminCredStore == DSCredentialsType.IsvCallback)
                {
                    crossPoolCredentials.Admin = isvCredentials?.Admin;
                }

                if (dsDevice.LastGoodSnmpCredStore == DSCredentialsType.IsvCallback)
                {
                    crossPoolCredentials.SnmpV3 = isvCredentials?.SnmpV3;
                    crossPoolCredentials.SnmpV1V2ReadWrite = isvCredentials?.SnmpV1V2ReadWrite;
                    crossPoolCredentials.SnmpV1V2Read = isvCredentials?.SnmpV1V2Read;
                }
            }

            return crossPoolCredentials;
        }

        /// <summary>
        /// Shortens a source name to its first character followed by its length for metrics, e.g.
        /// "Local" becomes "L5"; a null key gives an empty string.
        /// </summary>
        public static string EncodeAttemptedCredential(string key)
        {
            return $"{key?[0]}{key?.Length}";
        }

        /// <summary>
        /// Adds "COM=" plus the strategy name and an "ACC, " line listing the attempted codes to
        /// the response's PerformanceMetrics, and returns that ACC line. For example, codes "D6"
        /// and "L5" with strategy "Snmp" add "COM=Snmp" and "ACC, D6, L5". With no attempted codes
        /// the metrics stay untouched and null is returned, which WriteMetric turns into no suffix.
        /// </summary>
        public static string AddCredentialAndStrategyCodesToMetrics(InternalDeviceResponse internalDeviceResponse, IReadOnlyCollection<string> attemptedCredentials, string commStrategyName)
        {
            Guard.ArgumentNotNull(internalDeviceResponse, "internalDeviceResponse");

            if (attemptedCredentials == null || !attemptedCredentials.Any())
            {
                return null;
            }

            if (internalDeviceResponse.Response.PerformanceMetrics == null)
            {
                internalDeviceResponse.Response.PerformanceMetrics = new List<string>();
            }

            string comStrategyMetric = "COM=" + commStrategyName;
            string attemptedCredentialsMetric = "ACC, " + string.Join(", ", attemptedCredentials);

            // The metrics are copied into a new list that then replaces the old sequence, so the
            // existing sequence is not added to in place.
            var performanceMetrics = internalDeviceResponse.Response.PerformanceMetrics.ToList();
            performanceMetrics.Add(comStrategyMetric);
            performanceMetrics.Add(attemptedCredentialsMetric);
            internalDeviceResponse.Response.PerformanceMetrics = performanceMetrics;
            return attemptedCredentialsMetric;
        }

        /// <summary>
        /// Tags each successful verify item with the credential that was used, in its ResultDetails
        /// under "CredentialUsed". The label is "DeviceDefault" when the source is Default, no
        /// credentials were given, or ConfigItemDeviceDefaultCheck finds the item's secret empty.
        /// Otherwise it is the CredentialTypeMap label, e.g. Global gives "LocalCommon". Items not
        /// in VerifyList, or whose Result is not exactly "Success", are left alone.
        /// </summary>
        public void ProcessVerifyItems(InternalDeviceResponse internalDeviceResponse, DeviceCredentials deviceCredentials, DSCredentialsType credentialType)
        {
            Guard.ArgumentNotNull(internalDeviceResponse, "internalDeviceResponse");

            if (internalDeviceResponse.ConfigItems == null)
            {
                return;
            }

            internalDeviceResponse.ConfigItems.ToList().ForEach(configItemResponse =>
            {
                var configItemName = configItemResponse?.Name;
                if (CommunicationStrategyConstants.VerifyList.Contains(configItemName))
                {
                    if (configItemResponse?.State?.Result == "Success")
                    {
                        if (credentialType == DSCredentialsType.Default || deviceCredentials == null ||
                            ConfigItemDeviceDefaultCheck(configItemName, deviceCredentials))
                        {
                            configItemResponse.State?.ResultDetails?.Add("CredentialUsed", "DeviceDefault");
                        }
                        else
                        {
                            configItemResponse.State?.ResultDetails?.Add("CredentialUsed", CredentialTypeMap(credentialType));
                        }
                    }
                }
             });
        }
        
        /// <summary>
        /// Builds a request for the same device holding one verify config item for the given
        /// credential type, using the names ConfigItemDeviceDefaultCheck recognizes. Any other type
        /// yields an empty ConfigItems list, and a null request leaves DeviceIdentifier null.
        /// </summary>
        public static DeviceRequest CreateVerifyDeviceRequest(DeviceRequest request, CredentialType credType)
        {
            DeviceRequest dr = new DeviceRequest()
            {
                DeviceIdentifier = request?.DeviceIdentifier
            };

            List<ConfigItem> cil = new List<ConfigItem>();
            if (credType == CredentialType.SnmpV3)
            {
                cil.Add(new ConfigItem()
                {
                    Name = "VerifySnmpV3UsingRequestCredential"
                });
            }
            else if (credType == CredentialType.SnmpV1V2ReadWrite)
            {
                cil.Add(new ConfigItem()
                {
                    Name = "VerifySnmpV1V2ReadWriteUsingRequestCredential"
                });
            }
            else if (credType == CredentialType.SnmpV1V2Read)
            {
                cil.Add(new ConfigItem()
                {
                    Name = "VerifySnmpV1V2ReadUsingRequestCredential"
                });
            }
            else if (credType == CredentialType.Admin)
            {
                cil.Add(new ConfigItem()
                {
                    Name = "VerifyAdminUsingRequestCredential"
                });
            }
            dr.ConfigItems = cil;
            return dr;
        }

        /// <summary>
        /// Gives the label written to verify results: Device becomes "Request", Global
        /// "LocalCommon" and GlobalCloud "CloudCommon". Unlisted types such as Default give null.
        /// </summary>
        internal static string CredentialTypeMap(DSCredentialsType type)
        {
            string resultType = null;

            switch (type)
            {
                case DSCredentialsType.Device:
                    resultType = "Request";
                    break;
                case DSCredentialsType.LastGood:
                    resultType = "LastGood";
                    break;
                case DSCredentialsType.LastGoodCrossPool:
                    resultType = "LastGoodCrossPool";
                    break;
                case DSCredentialsType.IsvCallback:
                    resultType = "IsvCallback";
                    break;
                case DSCredentialsType.Local:
                    resultType = "LocalDevice";
                    break;
                case DSCredentialsType.Global:
                    resultType = "LocalCommon";
                    break;
                case DSCredentialsType.Cloud:
                    resultType = "CloudDevice";
                    break;
                case DSCredentialsType.GlobalCloud:
                    resultType = "CloudCommon";
                    break;
                default:
                    break;
            }

            return resultType;
        }

        /// <summary>
        /// Collects the candidate credential sets keyed by source; null values are allowed.
        /// deviceIdentifier must not be null, since it is read directly. Verify requests leave out
        /// LastGood and the ISV callback, so the callback is awaited only when hasVerifyRequests is
        /// false. The device-specific Local and Cloud entries need a dsDevice. LastGoodCrossPool is
        /// never added here, though SetupCredentialsPrecedence lists it.
        /// </summary>
        public async Task<Dictionary<DSCredentialsType, DeviceCredentials>> GetCredentials(DSDevice dsDevice, bool hasVerifyRequests, DeviceIdentifier deviceIdentifier)
        {
            Dictionary<DSCredentialsType, DeviceCredentials> credsDictionary = new Dictionary<DSCredentialsType, DeviceCredentials>();
            credsDictionary.Add(DSCredentialsType.Device, deviceIdentifier.DeviceCredentials); //Null allowed
            if (dsDevice != null && !hasVerifyRequests)
            {
                credsDictionary.Add(DSCredentialsType.LastGood, dsDevice.LastGoodCredentials); //Null allowed
            }

            if (!hasVerifyRequests)
            {
                DeviceCredentials isvCredentials = await isvCredManager.GetDeviceCredentialsAsync(deviceIdentifier);
                credsDictionary.Add(DSCredentialsType.IsvCallback, isvCredentials); //Null allowed
            }

            if (dsDevice != null)
            {
                credsDictionary.Add(DSCredentialsType.Local, dsDevice.LocalCredentials); //Null allowed
            }
            credsDictionary.Add(DSCredentialsType.Global, this.credentialsStore.GetCredentials(-1, DSCredentialsType.Local)); //Null allowed
            if (dsDevice != null)
            {
                credsDictionary.Add(DSCredentialsType.Cloud, dsDevice.CloudCredentials); //Null allowed
            }
            credsDictionary.Add(DSCredentialsType.GlobalCloud, this.credentialsStore.GetCredentials(-2, DSCredentialsType.Cloud)); //Null allowed
            return credsDictionary;
        }

        /// <summary>
        /// Tells whether a verify item would run on default credentials, meaning the secret it
        /// checks is null or empty. That secret is the SnmpV1V2Read or SnmpV1V2ReadWrite Password,
        /// the SnmpV3 AuthenticationPassword, or the Admin Password. Names match
        /// case-insensitively, and an unknown name gives false.
        /// </summary>
        public static bool ConfigItemDeviceDefaultCheck(string configItemName, DeviceCredentials credentials)
        {
            bool defaultPass = false;
            if(String.Equals("VerifySnmpV1V2ReadUsingRequestCredential", configItemName, StringComparison.OrdinalIgnoreCase))
            {
                if(String.IsNullOrEmpty(credentials?.SnmpV1V2Read?.Password))
                {
                    defaultPass = true;
                }
            }

            if (String.Equals("VerifySnmpV3UsingRequestCredential", configItemName, StringComparison.OrdinalIgnoreCase))
            {
                if (String.IsNullOrEmpty(credentials?.SnmpV3?.AuthenticationPassword))
                {
                    defaultPass = true;
                }
            }

            if (String.Equals("VerifyAdminUsingRequestCredential", configItemName, StringComparison.OrdinalIgnoreCase))
            {
                if (String.IsNullOrEmpty(credentials?.Admin?.Password))
                {
                    defaultPass = true;
                }
            }
            if (String.Equals("VerifySnmpV1V2ReadWriteUsingRequestCredential", configItemName, StringComparison.OrdinalIgnoreCase))
            {
                if (String.IsNullOrEmpty(credentials?.SnmpV1V2ReadWrite?.Password))
                {
                    defaultPass = true;
                }
            }
            return defaultPass;
        }

        /// <summary>
        /// Returns the order in which sources are tried: Device, LastGood, LastGoodCrossPool,
        /// IsvCallback, Local, Global, Cloud, GlobalCloud. Verify requests drop the last-good and
        /// ISV entries, and a null dsDevice drops the device-specific ones. For example, a null
        /// dsDevice with verify requests gives Device, Global, GlobalCloud.
        /// </summary>
        public IList<DSCredentialsType> SetupCredentialsPrecedence(DSDevice dsDevice, bool hasVerifyRequests, DeviceIdentifier deviceIdentifier)
        {
            List<DSCredentialsType> credsPrecedence = new List<DSCredentialsType>();
            credsPrecedence.Add(DSCredentialsType.Device);

            if (dsDevice != null && !hasVerifyRequests)
            {
                credsPrecedence.Add(DSCredentialsType.LastGood);
                credsPrecedence.Add(DSCredentialsType.LastGoodCrossPool);
            }

            if (!hasVerifyRequests)
            {
                credsPrecedence.Add(DSCredentialsType.IsvCallback);
            }

            if (dsDevice != null)
            {
                credsPrecedence.Add(DSCredentialsType.Local);
            }

            credsPrecedence.Add(DSCredentialsType.Global);

            if (dsDevice != null)
            {
                credsPrecedence.Add(DSCredentialsType.Cloud);
            }

            credsPrecedence.Add(DSCredentialsType.GlobalCloud);
            return credsPrecedence;
        }
    }
}
