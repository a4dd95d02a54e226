namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using System.Threading.Tasks;
    using IXVEVO.Ralvidor.Common.Api.Proxy;
    using IXVEVO.Ralvidor.Common.Code.EventRouter;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Plugins;
    using DeviceCredentials = IXVEVO.Ralvidor.Common.Api.Proxy.DeviceCredentials;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Connector.Base;
    using IXVEVO.Ralvidor.Connector.Ext.Persist;

    public class DeviceCache : IDeviceCache
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(DeviceCache));

        private readonly IDeviceManager deviceManager;
        private readonly IDomainNameResolution domainNameResolution;
        private readonly IWorkResultResponder responder;
        private readonly ICloudProxyData cloudProxyData;
        private readonly IRalvidorJsonClient client;
        private readonly IEapBindingManager eapBindingManager;
        private readonly IDeviceDS deviceDS;
        private const string ImplicitDiscoveryDescriptor = "wr.connector.op.discovery.implicit";
        private const string DeviceFound = "Device found in cache.";
        private const string DeviceNotFound = "Device not found in cache.";

        private readonly ConcurrentDictionary<CacheDeviceKey, CacheDevice> cachedDevices = new ConcurrentDictionary<CacheDeviceKey, CacheDevice>();

        public DeviceCache(IDeviceManager deviceManager, IDomainNameResolution domainNameResolution, IWorkResultResponder responder, IRalvidorJsonClient client, IEapBindingManager eapBindingManager, IDeviceDS deviceDS, ICloudProxyData cloudProxyData)
        {
            Guard.ArgumentNotNull(deviceManager, "deviceManager");
            Guard.ArgumentNotNull(domainNameResolution, "domainNameResolution");
            Guard.ArgumentNotNull(responder, "responder");
            Guard.ArgumentNotNull(client, "client");
            Guard.ArgumentNotNull(eapBindingManager, "eapBindingManager");
            Guard.ArgumentNotNull(deviceDS, "deviceDS");
            Guard.ArgumentNotNull(cloudProxyData, "cloudProxyData");

            this.deviceManager = deviceManager;
            this.domainNameResolution = domainNameResolution;
            this.responder = responder;
            this.cloudProxyData = cloudProxyData;
            this.client = client;
            this.eapBindingManager = eapBindingManager;
            this.deviceDS = deviceDS;

            this.PopulateCacheFromDatabase();
        }

        public async Task<DSDeviceResponseResult> ResolveDeviceAsync(DeviceIdentifier identifier, CancellationToken cancelToken)
        {
            return await this.ResolveDeviceAsync(identifier, false, cancelToken);
        }

        public async Task<DSDeviceResponseResult> ResolveDeviceAsync(DeviceIdentifier identifier, bool entitle, CancellationToken cancelToken)
        {
            var addressing = identifier?.Addressing;
            var hostName = addressing?.HostName;
            var ipAddress = addressing?.IPAddress;
            var ipv6Address = addressing?.IPv6Address;

            Tracer.DebugMsg("Entering ResolveDeviceAsync " + TracingHelper.CreateTraceData(identifier));

            // The cache is used only when the identifier carries no address at all. The device id
            // then finds the cached entry, whose stored addressing is used to query the device.
            // Whenever any address is supplied, that address is used directly.
            if (identifier != null && string.IsNullOrWhiteSpace(hostName) && string.IsNullOrWhiteSpace(ipAddress) && string.IsNullOrEmpty(ipv6Address))
            {
                var deviceIdentity = identifier.DeviceIdentity;
                var deviceId = deviceIdentity?.DeviceId;
                if (deviceId.HasValue)
                {
                    var cachedDevice = this.GetDevice(deviceId.Value);
                    if (cachedDevice != null)
                    {
                        Tracer.DebugMsg("Leaving ResolveDeviceAsync, cached device found " + TracingHelper.CreateTraceData(cachedDevice));
                        // The device is still queried live; the cache only supplies the address
                        // and credentials.
                        return await this.UpdateDeviceAsync(cachedDevice.ToDeviceIdentifier(), entitle, cancelToken);
                    }
                }
            }

            Tracer.DebugMsg("Leaving ResolveDeviceAsync, cached device not found " + TracingHelper.CreateTraceData(identifier));
            return await this.UpdateDeviceAsync(identifier, entitle, cancelToken);
        }

        public async Task<DSDeviceResponseResult> ResolveDeviceAsync(long deviceId, CancellationToken cancelToken)
        {
            Tracer.DebugMsg("Entering ResolveDeviceAsync device={0}", null, deviceId);

            var cachedDevice = this.GetDevice(deviceId);
            if (cachedDevice != null)
            {
                // A cached entry is required here, because an id alone gives no address to query.
                // With no entry the method returns a failed client-side response instead of
                // querying.
                return await this.UpdateDeviceAsync(cachedDevice.ToDeviceIdentifier(), false, cancelToken);
            }

            var response = new DSDeviceResponseResult();
            var internalDeviceResponse = new InternalDeviceResponse();
            response.InternalDeviceResponse = internalDeviceResponse;

            response.InternalDeviceResponse.Response = new DeviceResponse()
            {
                State = new State()
                {
                    Result = DeviceResultStatus.Failed.ToString(),
                    Reason = DeviceResultReason.ClientSideFailure.ToString(),
                }
            };

            // This marks which value was unexpectedly missing, so the failure can be told apart
            // from other client-side failures.
            response.InternalDeviceResponse.Response.State.ResultDetails.Add("unexpectedNull", "cachedDevice");

            return response;
        }

        private async Task<DSDeviceResponseResult> UpdateDeviceAsync(DeviceIdentifier identifier, bool entitle, CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(identifier, "identifier");

            var result = new DSDeviceResponseResult();

            var updateDeviceAsyncStopwatch = new Stopwatch();
            updateDeviceAsyncStopwatch.Start();

            try
            {
                DSDevice currentDsDevice = null;

                // The stored row is looked up first, so the device manager can use its
                // credentials. If the caller gave no identity, the lookup is retried below using
                // the model and serial the device reported.
                if (identifier.DeviceIdentity != null)
                {
                    currentDsDevice = this.deviceDS.GetDevice(identifier.DeviceIdentity.ModelName, identifier.DeviceIdentity.SerialNumber);
                }

                Trace("Retrieving device data.", identifier);
                var discoveredDeviceResult = await this.GetDeviceDataAsync(identifier, currentDsDevice, cancelToken);
                var discoveredDevice = discoveredDeviceResult.DiscoveredDevice;

                result.InternalDeviceResponse = discoveredDeviceResult.InternalDeviceResponse;

                if (discoveredDevice != null)
                {
                    if (currentDsDevice == null)
                    {
                        currentDsDevice = this.deviceDS.GetDevice(discoveredDevice.ModelName, discoveredDevice.SerialNumber);
                    }

                    var cachedDevice = new CacheDevice(identifier, discoveredDevice);
                    var key = this.CreateKey(cachedDevice);

                    Trace("Retrieved device data.", cachedDevice);
                    // A null key means the device cannot be cached, for example because its serial
                    // is invalid. It is still posted to the cloud, but only when it has no key.
                    // Devices with a key are posted only when a cache field changed.
                    if (key != null)
                    {
                        if (this.UpdateDevice(key, cachedDevice, ref currentDsDevice))
                        {
                            TraceInfo("Posting device data to cloud.", cachedDevice);
                            this.PostDevice(discoveredDevice, entitle);
                        }
                        else
                        {
                            Trace("Data matches cached data.", cachedDevice);
                        }

                        // currentDsDevice is never null here, because UpdateDevice fills a null
                        // reference with a newly built row.
                        currentDsDevice.ResolutionAddressMethod = discoveredDeviceResult.AddressingMethod;
                        result.DSDevice = currentDsDevice;

                        return result;
                    }
                    else
                    {
                        TraceInfo("Posting invalid serial number device data to cloud.", cachedDevice);
                        this.PostDevice(discoveredDevice, entitle);
                        result.DSDevice = new DSDevice(identifier, discoveredDevice);
                        // When a stored row exists, its credential history is carried onto the
                        // uncached result so later requests do not lose it.
                        CheckPreserveCachedCredentials(identifier, currentDsDevice, result);

                        return result;
                    }
                }

                Trace("Failed to retrieve device data.", identifier);
            }
            catch (Exception ex)
            {
                Trace("Failed to retrieve device data.", identifier, ex);
            }
            finally
            {
                updateDeviceAsyncStopwatch.Stop();
                Trace($"Completed device data update, elapsed={updateDeviceAsyncStopwatch.Elapsed}", identifier);
            }

            // This is not a cache device failure because we did not attempt to cache the device.

            result.DSDevice = new DSDevice()
            {
                Addressing = identifier.Addressing,
                DeviceCredentials = DSDevice.CopyCredentials(identifier.DeviceCredentials),
                DeviceIdentity = identifier.DeviceIdentity,
            };

            if (result.InternalDeviceResponse == null)
            {
                result.InternalDeviceResponse = ChangeDeviceResponseState(identifier, result.InternalDeviceResponse, DeviceResultReason.ClientSideFailure, new KeyValuePair<string, string>("unexpectedNull", "deviceResponse"));
            }

            return result;
        }

        public void UpdateDevice(CacheDevice device)
        {
            Guard.ArgumentNotNull(device, "device");

            var key = this.CreateKey(device);
            if (key == null)
            {
                Tracer.WarningMsg(
                    string.Format(CultureInfo.InvariantCulture, "Could not create cache key for device. Model Name: {0}, SN: {1}, MAC: {2}, MCID: {3} ", device.DeviceIdentity?.ModelName, device.DeviceIdentity?.SerialNumber, device.MacAddress, device.Mcid));

                return;
            }
            // A cloud entry marked inactive is removed from both the cache and the data store
            // instead of being updated.
            if (!device.IsActiveDevice)
            {
                this.cachedDevices.TryRemove(key, out CacheDevice ignored);
                this.deviceDS.RemoveDevice(this.CreateDSDevice(device));
                return;
            }

            DSDevice dsDevice = null;
            this.UpdateDevice(key, device, device.DeviceCredentials, ref dsDevice, fromJam: true);
        }

        public bool UpdateDevice(DeviceCredentialsRequest updateRequest, DSDevice dsDevice)
        {
            if (updateRequest == null || dsDevice == null)
            {
                return false;
            }

            // Credentials supplied from the cloud replace the cloud set and reset the last-good
            // credentials. Cloud sync is disabled for every action except Verify, so a manual set
            // is not overwritten by the next sync.
            dsDevice.ResetLastGood();
            dsDevice.CloudCredentials = updateRequest.Credentials;
            dsDevice.DisableCloudCredentialSync = updateRequest.Action != DeviceCredentialsAction.Verify;

            //always save the device - i.e., the credentials can change when update device is called
            // we want to save the new credentials, even if nothing else changed

            // The stored record takes the new cloud credentials and sync flag (stored ones are not
            // kept) and loses its last-good credentials, as the device object above did.
            return this.deviceDS.UpsertDevice(dsDevice, useExistingCredentials: false, isDeleteCredentialsRequest: false, resetLastGood: true);
        }

        public async Task UpdateDevicesAsync()
        {
            try
            {
                Tracer.DebugMsg("Updating device cache from cloud.");

                // Only RalvidorJsonClientException is caught. Any other failure propagates to the
                // caller with the cache possibly half pruned.
                var devicesFromJam = (await this.client.GetAsync<IEnumerable<CacheDevice>>("/ProxyAPI/DeviceCache")).ToList();
                Tracer.DebugMsg("Updating {0} devices.", null, devicesFromJam.Count);

                // Inactive devices are filtered out before pruning, so the cloud marking a device
                // inactive removes it from the cache the same way as omitting it.
                var activeDevicesFromJam = devicesFromJam.Where(d => d.IsActiveDevice).ToList();
                this.RemoveDevicesFromCache(activeDevicesFromJam);

                foreach (var deviceFromJam in activeDevicesFromJam)
                {
                    var key = this.CreateKey(deviceFromJam);
                    if (key != null && deviceFromJam != null)
                    {
                        this.UpdateDeviceFromJam(key, deviceFromJam, deviceFromJam.DeviceCredentials);
                    }
                }
            }
            catch (RalvidorJsonClientException ex)
            {
                Tracer.WarningMsg("Unable to update device cache from cloud.", ex);
            }
        }

        public void PopulateCacheFromDatabase()
        {
            var listOfDevice = this.deviceDS.RetrieveDevices();

            if (listOfDevice == null)
            {
                Tracer.InfoMsg("No devices in data store to add to device cache.");
                return;
            }

            Tracer.InfoMsg("Adding or updating {0} devices from data store to device cache.", null, listOfDevice.Count);

            foreach (var device in listOfDevice)
            {
                var key = this.CreateKey(device);
                if (key != null)
                {
                    // Loading from the data store overwrites any entry already cached under the
                    // same key. Devices without a key are skipped silently.
                    this.cachedDevices.AddOrUpdate(key, device, (currentKey, currentDevice) => device);
                }
            }
        }

        public IEnumerable<CacheDevice> GetDevices()
        {
            return this.cachedDevices.Values;
        }

        public void PublishUpdateDeviceCacheEvent()
        {
            ConnectorContext.EventRouter.PublishEvent(new UpdateDeviceCacheEvent());
        }

        public CacheDevice GetDevice(long deviceId)
        {
            // This is a linear scan over every cached value, because the cache is keyed by model
            // and intrinsic id, not by device id. If several entries share an id, the first one
            // found wins.
            var cachedDevice = this.cachedDevices.Values.FirstOrDefault(currentKvp => currentKvp.DeviceIdentity?.DeviceId == deviceId);
            if (cachedDevice != null)
            {
                Trace(DeviceFound, cachedDevice);
            }
            else
            {
                Trace(DeviceNotFound, deviceId);
            }
            return cachedDevice;
        }

        public CacheDevice GetAddressingVerifiedDevice(long deviceId)
        {
            var device = this.GetDevice(deviceId);
            // Null is returned unless the cached addressing was marked verified by a successful
            // identify.
            if (device?.Addressing?.AddressingVerified != true)
            {
                return null;
            }

            return device;
        }

        private static void CheckPreserveCachedCredentials(DeviceIdentifier identifier, DSDevice currentDsDevice, DSDeviceResponseResult dsDeviceResponseResult)
        {
            if (currentDsDevice == null)
            {
                Trace("Unable to cache device.", identifier);
                return;
            }
            Trace("Unable to update cached device because a cache key could not be generated", identifier);
            dsDeviceResponseResult.DSDevice.LastGoodCredentials = currentDsDevice.LastGoodCredentials;
            dsDeviceResponseResult.DSDevice.LastGoodCrossPoolCredentials = currentDsDevice.LastGoodCrossPoolCredentials;
            dsDeviceResponseResult.DSDevice.LocalCredentials = currentDsDevice.LocalCredentials;
        }

        /// <summary>
        /// Shared by the key and the stored-row builders so both derive the same identity. The
        /// model name and manufacturer are trimmed of blank values and upper-cased, then either the
        /// serial number or the MAC address is chosen as the intrinsic id. The result is null when
        /// the identity, manufacturer or model is blank, or when the chosen id is blank.
        /// </summary>
        private T Create<T>(CacheDevice device, Func<string, string, bool, T> createFunc) where T : class
        {
            if (device?.DeviceIdentity == null)
            {
                return null;
            }

            var deviceIdentity = device.DeviceIdentity;
            var modelName = string.IsNullOrWhiteSpace(deviceIdentity.ModelName) ? null : deviceIdentity.ModelName.ToUpperInvariant();
            var manufacturer = string.IsNullOrWhiteSpace(device.Manufacturer) ? null : device.Manufacturer.ToUpperInvariant();
            if (manufacturer == null || modelName == null)
            {
                return null;
            }

            // For devices that qualify, the serial number is the only allowed id; a missing serial
            // gives null rather than falling back to the MAC. For example, a IXVEVO device with a
            // blank serial gets no key even if it reports a MAC.
            if (UseSerialNumber(manufacturer, modelName, device.Mcid))
            {
                var serialNumber = string.IsNullOrWhiteSpace(deviceIdentity.SerialNumber) ? null : deviceIdentity.SerialNumber.ToUpperInvariant();
                if (serialNumber != null)
                {
                    return createFunc(modelName, serialNumber, true);
                }
                return null;
            }

            var macAddress = string.IsNullOrWhiteSpace(device.MacAddress) ? null : device.MacAddress.ToUpperInvariant();
            if (macAddress != null)
            {
                return createFunc(modelName, macAddress, false);
            }

            return null;
        }

        private DSDevice CreateDSDevice(CacheDevice device, DeviceCredentials cloudCreds = null)
        {
            return this.Create(device, (modelName, intrinsicId, useSerialNumber) => new DSDevice(device)
            {
                IntrinsicAttribute = new DeviceIntrinsicAttribute(modelName, intrinsicId),
                CloudCredentials = DSDevice.CopyCredentials(cloudCreds),
            });
        }

        private CacheDeviceKey CreateKey(CacheDevice device)
        {
            return this.Create(device, (modelName, intrinsicId, useSerialNumber) =>
            {
                // A serial number that is present but rejected by SerialNumber.IsInvalid still
                // yields no key. UpdateDeviceAsync then takes the no-key branch, which posts the
                // device but never caches it.
                if (useSerialNumber && SerialNumber.IsInvalid(intrinsicId))
                {
                    return null;
                }

                return new CacheDeviceKey(modelName, intrinsicId, useSerialNumber);
            });
        }

        private void RemoveDevicesFromCache(IEnumerable<CacheDevice> activeDevicesFromJam)
        {
            Guard.ArgumentNotNull(activeDevicesFromJam, "managedDevicesFromJam");

            // Keys are rebuilt from the cloud list. Devices with no key produce null entries,
            // which match no cached key. Any cached entry whose key is not in the cloud's active
            // list is dropped from both the cache and the data store.
            var activeDeviceKeys = activeDevicesFromJam.Select(this.CreateKey).ToList();
            // This is enumerated lazily while entries are removed; ConcurrentDictionary
            // enumeration tolerates concurrent removal.
            var removedDevices = this.cachedDevices.Where(kvp => !activeDeviceKeys.Contains(kvp.Key));

            foreach (var removedDevice in removedDevices)
            {
                this.cachedDevices.TryRemove(removedDevice.Key, out CacheDevice ignored);
                this.deviceDS.RemoveDevice(this.CreateDSDevice(removedDevice.Value));
            }
        }

        private bool UseSerialNumber(string manufacturer, string modelName, string mcid)
        {
            // && binds tighter than ||, so the supported-model check applies to CANON only. A
            // parseable MCID or either of the other two manufacturers always selects the serial
            // number.
            return HasMcid(mcid) || HasManufacturer("IXVEVO", manufacturer) || HasManufacturer("VELVITO-CALMELIX", manufacturer) || HasManufacturer("CANON", manufacturer) && this.IsDatSupported(modelName);
        }

        private static bool HasMcid(string mcid)
        {
            return Mcid.TryParse(mcid, out _);
        }

        private static bool HasManufacturer(string testManufactuer, string retrievedManufacturer)
        {
            return string.Equals(testManufactuer, retrievedManufacturer, StringComparison.OrdinalIgnoreCase);
        }

        private bool IsDatSupported(string modelName)
        {
            return this.eapBindingManager.SupportedModels.Any(m => string.Equals(m, modelName, StringComparison.OrdinalIgnoreCase));
        }

        private bool UpdateDevice(CacheDeviceKey key, CacheDevice cachedDevice, ref DSDevice dsDevice)
        {
            return this.UpdateDevice(key, cachedDevice, null, ref dsDevice, false);
        }

        private void UpdateDeviceFromJam(CacheDeviceKey key, CacheDevice cachedDevice, DeviceCredentials cloudCredentials)
        {
            DSDevice dsDevice = null;
            this.UpdateDevice(key, cachedDevice, cloudCredentials, ref dsDevice, fromJam: true);
        }

        private bool UpdateDevice(CacheDeviceKey key, CacheDevice cachedDevice, DeviceCredentials cloudCredentials, ref DSDevice dsDevice, bool fromJam)
        {
            Trace("Updating cachedDevice", cachedDevice);

            // changed starts true only when the key is absent; AddOrUpdate may still run the
            // update delegate if another thread adds the key first, and then the field comparison
            // below overwrites it. A brand-new key therefore always counts as changed and makes
            // the caller post the device to the cloud.
            var changed = !this.cachedDevices.ContainsKey(key);
            this.cachedDevices.AddOrUpdate(key, cachedDevice,
                (currentKey, currentDevice) =>
                {
                    // Local discoveries carry no cloud device id, so the id already cached for
                    // this key is copied onto the new entry before it replaces the old one. Cloud
                    // updates (fromJam) keep the id the cloud sent.
                    if (!fromJam && cachedDevice.DeviceIdentity != null)
                    {
                        cachedDevice.DeviceIdentity.DeviceId = currentDevice.DeviceIdentity.DeviceId;
                    }

                    // Any field listed here that differs makes the update count as a change and
                    // triggers a post to the cloud. A field missing from this list can change
                    // without being reported. A device that supports the link platform but has no
                    // enabled value yet always counts as changed.
                    changed = currentDevice.Addressing.HostName != cachedDevice.Addressing.HostName ||
                                currentDevice.Addressing.VerifiedHostName != cachedDevice.Addressing.VerifiedHostName ||
                                currentDevice.Addressing.IPAddress != cachedDevice.Addressing.IPAddress ||
                                currentDevice.Addressing.VerifiedIPAddress != cachedDevice.Addressing.VerifiedIPAddress ||
                                currentDevice.Addressing.IPv6Address != cachedDevice.Addressing.IPv6Address ||
                                currentDevice.Addressing.VerifiedIPv6Address != cachedDevice.Addressing.VerifiedIPv6Address ||
                                currentDevice.IsMsku != cachedDevice.IsMsku ||
                                currentDevice.FirmwareVersion != cachedDevice.FirmwareVersion ||
                                currentDevice.FirmwareDateCode != cachedDevice.FirmwareDateCode ||
                                currentDevice.NicModel != cachedDevice.NicModel ||
                                currentDevice.NicVersion != cachedDevice.NicVersion ||
                                currentDevice.MacAddress != cachedDevice.MacAddress ||
                                currentDevice.Mcid != cachedDevice.Mcid ||
                                currentDevice.ModelNumber != cachedDevice.ModelNumber ||
                                currentDevice.IsLinkForDeviceEnabled != cachedDevice.IsLinkForDeviceEnabled ||
                                currentDevice.IsLinkForWebEnabled != cachedDevice.IsLinkForWebEnabled ||
                                currentDevice.DeviceIntrinsicUuid != cachedDevice.DeviceIntrinsicUuid ||
                                currentDevice.CurrentLinkPlatformVersion != cachedDevice.CurrentLinkPlatformVersion ||
                                currentDevice.SnmpVersionSupport != cachedDevice.SnmpVersionSupport ||
                                (cachedDevice.IsLinkForDeviceSupported && !cachedDevice.IsLinkForDeviceEnabled.HasValue) ||
                                currentDevice.MakeAndModelName != cachedDevice.MakeAndModelName;

                    // The incoming device always replaces the cached one, changed or not. The
                    // delegate only decides the return value and copies over the device id.
                    return cachedDevice;
                });

            // A null dsDevice means no stored row was found or passed in, so a fresh one is built
            // from the cache entry and the cloud credentials. Otherwise only addressing and
            // capability fields are copied onto the stored row. Its stored credential history
            // stays as it was, and FamilyName is filled only if empty.
            if (dsDevice == null)
            {
                dsDevice = this.CreateDSDevice(cachedDevice, cloudCredentials);
            }
            else
            {
                dsDevice.DeviceCredentials = cachedDevice.DeviceCredentials;
                dsDevice.Addressing.HostName = cachedDevice.Addressing.HostName;
                dsDevice.Addressing.VerifiedHostName = cachedDevice.Addressing.VerifiedHostName;
                dsDevice.Addressing.IPAddress = cachedDevice.Addressing.IPAddress;
                dsDevice.Addressing.VerifiedIPAddress = cachedDevice.Addressing.VerifiedIPAddress;
                dsDevice.Addressing.IPv6Address = cachedDevice.Addressing.IPv6Address;
                dsDevice.Addressing.VerifiedIPv6Address = cachedDevice.Addressing.VerifiedIPv6Address;
                dsDevice.Addressing.AddressingVerified = cachedDevice.Addressing.AddressingVerified;
                dsDevice.IsLinkForDeviceEnabled = cachedDevice.IsLinkForDeviceEnabled;
                dsDevice.IsLinkForDeviceSupported = cachedDevice.IsLinkForDeviceSupported;
                dsDevice.DeviceIntrinsicUuid = cachedDevice.DeviceIntrinsicUuid;
                dsDevice.CurrentLinkPlatformVersion = cachedDevice.CurrentLinkPlatformVersion;
                dsDevice.SnmpVersionSupport = cachedDevice.SnmpVersionSupport;
                dsDevice.MakeAndModelName = cachedDevice.MakeAndModelName;
                dsDevice.FamilyName = dsDevice.FamilyName ?? cachedDevice.FamilyName;
                dsDevice.IsLpdwwSupported = cachedDevice.IsLpdwwSupported;
            }

            // After a local discovery the device id is cleared on the stored row. The persisted id
            // then comes only from cloud sync, while the cache entry keeps the id copied above.
            if (!fromJam && cachedDevice.DeviceIdentity != null)
            {
                dsDevice.DeviceIdentity.DeviceId = null;
            }

            Trace("Updating dsDevice", dsDevice);
            this.deviceDS.UpsertDevice(dsDevice);

            return changed;
        }

        private async Task<DiscoveredDeviceResponseResult> GetDeviceDataAsync(DeviceIdentifier identifier, DSDevice dsDevice, CancellationToken cancelToken)
        {
            var traceId = Guid.NewGuid();
            var result = new DiscoveredDeviceResponseResult();
            InternalDeviceResponse bestResponse = null;
            InternalDeviceResponse internalDeviceResponse = null;

            if (identifier == null)
            {
                return result;
            }

            if (identifier.Addressing == null)
            {
                Tracer.ErrorMsg($"traceid={traceId} method=GetDeviceDataAsync message=Invalid DeviceIdentifier, missing Addressing");
                result.InternalDeviceResponse = ChangeDeviceResponseState(identifier, result.InternalDeviceResponse, DeviceResultReason.ClientSideFailure, new KeyValuePair<string, string>("unexpectedNull", "identifierAddressing"));
                return result;
            }

            // Dictionary enumeration order follows insertion here because nothing is removed. The
            // tries therefore go host name first, then IPv6, then IPv4. The IP entries are
            // included only for network-connected devices.
            var addressingByMethod = new Dictionary<AddressingMethod, Addressing>();
            if (!(string.IsNullOrWhiteSpace(identifier.Addressing.HostName)))
            {
                addressingByMethod.Add(AddressingMethod.HostName, new Addressing() { HostName = identifier.Addressing.HostName });
            }

            if (!string.IsNullOrWhiteSpace(identifier.Addressing.IPv6Address) && identifier.Addressing.IsNetworkConnectedDevice())
            {
                addressingByMethod.Add(AddressingMethod.IPv6Address, new Addressing() { IPv6Address = identifier.Addressing.IPv6Address });
            }

            if (!string.IsNullOrWhiteSpace(identifier.Addressing.IPAddress) && identifier.Addressing.IsNetworkConnectedDevice())
            {
                addressingByMethod.Add(AddressingMethod.IPAddress, new Addressing() { IPAddress = identifier.Addressing.IPAddress });
            }

            // Verification is cleared before any attempt, so a failed or canceled query always
            // leaves the caller's addressing unverified.
            identifier.Addressing.AddressingVerified = false;

            DeviceResponse deviceResponse = null;
            var success = false;
            var continueRetrying = true;

            foreach (var addressing in addressingByMethod)
            {
                var addressingMethod = addressing.Key;
                var ad = addressing.Value;
                internalDeviceResponse = await this.GetDeviceDataAsync(identifier.DeviceIdentity, ad, identifier.DeviceCredentials, dsDevice, cancelToken);
                deviceResponse = internalDeviceResponse?.Response;
                result.InternalDeviceResponse = internalDeviceResponse;
                success = deviceResponse != null && this.IsSuccessful(identifier, traceId, result.DeviceResponse, internalDeviceResponse);
                // The next address is tried only after a failure that may depend on the address:
                // no response, unknown reason, or a reason outside the addressing-independent
                // list. For example, a host-name timeout moves on to IPv6, while a reason in that
                // list stops the loop.
                continueRetrying = !success && (deviceResponse == null || IsFailureAddressingRelated(identifier, traceId, result.DeviceResponse));

                if (success)
                {
                    Tracer.InfoMsg($"traceid={traceId} method=GetDeviceDataAsync message=Retrieved device data using {addressingMethod}={ad.Address}");
                    result.AddressingMethod = addressingMethod;
                }
                else
                {
                    Tracer.InfoMsg($"traceid={traceId} method=GetDeviceDataAsync message=Failed to retrieve device data using {addressingMethod}={ad.Address}");
                    internalDeviceResponse?.Response?.State?.ResultDetails?.Add($@"{addressingMethod}Failed", ad.Address);
                }

                // A cancellation returns at once with a canceled response, skipping both the
                // picking and any further addresses.
                if (deviceResponse != null && deviceResponse.IsCanceled())
                {
                    Tracer.InfoMsg($"traceid={traceId}, method=GetDeviceDataAsync, message=Device request was canceled.");
                    result.InternalDeviceResponse.Response = DeviceResponse.CreateCanceledResponse(identifier);
                    return result;
                }
                // bestResponse keeps the most useful of all attempts, so a failure report still
                // carries detail from earlier addresses.
                bestResponse = InternalDeviceResponsePicker.Pick(bestResponse, internalDeviceResponse);

                if (success || !continueRetrying)
                {
                    break;
                }
            }

            result.InternalDeviceResponse = bestResponse;

            if (success)
            {
                result.DiscoveredDevice = CreateDiscoveredDevice(identifier, bestResponse.Response);
            }

            // Addressing is verified only when an attempt succeeded and the picked response has a
            // completed, successful or partly successful state.
            if (result.AddressingMethod != AddressingMethod.None && (bestResponse?.Response?.State?.ResultAsEnum() == DeviceResultStatus.Completed || bestResponse?.Response?.State?.ResultAsEnum() == DeviceResultStatus.Success || bestResponse?.Response?.State?.ResultAsEnum() == DeviceResultStatus.PartialSuccess))
            {
                if (bestResponse.DeviceIdentifier?.Addressing == null)
                {
                    return result;
                }

                // Only the method that worked is verified directly. For the host name, the IPs are
                // verified only if DNS for that name returns them.
                var verifiedAddresses = await this.GetVerifiedAddressing(identifier.Addressing, result.AddressingMethod);
                identifier.Addressing.VerifiedHostName = verifiedAddresses.Item1;
                identifier.Addressing.VerifiedIPv6Address = verifiedAddresses.Item2;
                identifier.Addressing.VerifiedIPAddress = verifiedAddresses.Item3;
                result.DiscoveredDevice.VerifiedHostName = verifiedAddresses.Item1;
                result.DiscoveredDevice.VerifiedIPv6Address = verifiedAddresses.Item2;
                result.DiscoveredDevice.VerifiedIPAddress = verifiedAddresses.Item3;

                // Only set verified if we successfully completed
                identifier.Addressing.AddressingVerified = true;

                Tracer.InfoMsg(
                    "et=dcva1 deviceId={0} AddressType={1} HostName={2} VerifiedHostName={3} IPv6Address={4} VerifiedIPv6Address={5} IPAddress={6} VerifiedIPAddress={7}",
                    null,
                    identifier?.DeviceIdentity?.DeviceId,
                    identifier?.Addressing?.AddressType.ToString(),
                    identifier?.Addressing?.HostName,
                    identifier?.Addressing.VerifiedHostName,
                    identifier?.Addressing.IPv6Address,
                    identifier?.Addressing.VerifiedIPv6Address,
                    identifier?.Addressing.IPAddress,
                    identifier?.Addressing.VerifiedIPAddress
                    );
            }

            return result;
        }

        private async Task<Tuple<string, string, string>> GetVerifiedAddressing(Addressing addressing, AddressingMethod addressingMethod)
        {
            string verifiedIpv4 = null;
            string verifiedIpv6 = null;
            string verifiedHostName = null;

            if (addressingMethod == AddressingMethod.HostName)
            {
                verifiedHostName = addressing.HostName;
                // DNS runs only when the identifier also has an IP to check. Mismatches are just
                // logged, and the IP stays unverified.
                if (!string.IsNullOrEmpty(addressing.IPAddress) || !string.IsNullOrEmpty(addressing.IPv6Address))
                {
                    var ipsFromHost = await this.domainNameResolution.RetrieveIPAddressesAsync(addressing.HostName);
                    if (!string.IsNullOrEmpty(addressing.IPAddress) && ipsFromHost.Any(ip => ip.ToString().Equals(addressing.IPAddress, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        verifiedIpv4 = addressing.IPAddress;
                    }
                    else
                    {
                        var ipv4ByHost = ipsFromHost.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork);
                        Tracer.InfoMsg("et=dcgva1 AddressType={0} IPAddress={1} IPByHost={2}", null, addressing.AddressType.ToString(), addressing.IPAddress, ipv4ByHost);
                    }
                    if (!string.IsNullOrEmpty(addressing.IPv6Address) && ipsFromHost.Any(ip => ip.ToString().Equals(addressing.IPv6Address, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        verifiedIpv6 = addressing.IPv6Address;
                    }
                    else
                    {
                        var ipv6ByHost = ipsFromHost.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetworkV6);
                        Tracer.InfoMsg("et=dcgva2 AddressType={0} IPv6Address={1} IPByHost={2}", null, addressing.AddressType.ToString(), addressing.IPv6Address, ipv6ByHost);
                    }
                }
            }
            else if (addressingMethod == AddressingMethod.IPv6Address)
            {
                verifiedIpv6 = addressing.IPv6Address;
            }
            else if (addressingMethod == AddressingMethod.IPAddress)
            {
                verifiedIpv4 = addressing.IPAddress;
            }

            // Tuple order is host name, IPv6, IPv4. The callers read Item1 to Item3 in that order.
            return new Tuple<string, string, string>(verifiedHostName, verifiedIpv6, verifiedIpv4);
        }

        private static DiscoveredDevice CreateDiscoveredDevice(DeviceIdentifier identifier, DeviceResponse response)
        {
            // The model name source depends on IsLPDWWSupported; see GetModelName. It is
            // upper-cased here to match the cache key case.
            var modelName = GetModelName(response);
            var serialNumber = GetValue(response, ConfigItemName.SerialNumber);
            Guid? deviceIntrinsicUuid = null;
            if (Guid.TryParse(GetValue(response, ConfigItemName.DeviceUuid), out var guid))
            {
                deviceIntrinsicUuid = guid;
            }

            var device = new DiscoveredDevice()
            {
                ModelName = modelName?.ToUpperInvariant(),
                SerialNumber = serialNumber?.ToUpperInvariant(),
                MacAddress = GetValue(response, ConfigItemName.MacAddress),
                BitronicsId = GetValue(response, ConfigItemName.DeviceBitronics),
                ModelNumber = GetValue(response, ConfigItemName.DeviceModelNumber),
                Manufacturer = GetValue(response, ConfigItemName.Manufacturer),
                IsMsku = GetNullableBoolValue(response, ConfigItemName.DeviceModelDerivative, "msku") ?? default,
                Mcid = GetValue(response, ConfigItemName.MCID),
                IsColor = GetNullableBoolValue(response, ConfigItemName.ColourSupport, bool.TrueString) ?? default,
                FirmwareVersion = GetValue(response, ConfigItemName.DeviceFirmwareVersion),
                FirmwareDateCode = DeviceFirmwareDateCodeParser.Parse(GetValue(response, ConfigItemName.DeviceFirmwareDateCode)),
                NicModel = GetValue(response, ConfigItemName.NetworkModelNumber),
                NicVersion = GetValue(response, ConfigItemName.NetworkFirmwareVersion),
                HostName = identifier.Addressing.HostName,
                VerifiedHostName = identifier.Addressing.VerifiedHostName,
                IPv6Address = identifier.Addressing.IPv6Address,
                VerifiedIPv6Address = identifier.Addressing.VerifiedIPv6Address,
                IPAddress = identifier.Addressing.IPAddress,
                VerifiedIPAddress = identifier.Addressing.VerifiedIPAddress,
                IsLinkForDeviceEnabled = GetNullableBoolValue(response, ConfigItemName.CurrentLinkPlatformStatus, bool.TrueString),
                IsLinkForDeviceSupported = GetNullableBoolValue(response, ConfigItemName.CurrentLinkPlatformStatus, bool.TrueString) != null,
                IsLinkForWebEnabled = GetNullableBoolValue(response, ConfigItemName.LinkForWebSupport, "Supported"),
                DeviceIntrinsicUuid = deviceIntrinsicUuid,
                CurrentLinkPlatformVersion = GetValue(response, ConfigItemName.CurrentLinkPlatformVersion),
                SnmpVersionSupport = GetValue(response, ConfigItemName.SnmpVersionSupport),
                FailedImplicitDiscoveryConfigItemNames = response?.ConfigItems?.Where(x => x.State?.Result == ConfigItemResultStatus.Failed.ToString()).Select(x => x.Name).ToList(),
                IsLpdwwSupported = GetNullableBoolValue(response, ConfigItemName.IsLPDWWSupported, bool.TrueString) ?? default,
                MakeAndModelName = GetValue(response, ConfigItemName.DeviceModel),
                FamilyName = GetValue(response, ConfigItemName.DeviceModelBitronics),
            };

            return device;
        }

        private Task<InternalDeviceResponse> GetDeviceDataAsync(DeviceIdentity identity, Addressing addressing, DeviceCredentials credentials, DSDevice dsDevice, CancellationToken cancelToken)
        {
            Tracer.DebugMsg(
                            $"GetDeviceDataAsync() to SubmitAsync(): Entered, addressing.HostName={ToLogString(addressing?.HostName)}, addressing.IPv6Address={ToLogString(addressing?.IPv6Address)}, addressing.IPAddress={ToLogString(addressing?.IPAddress)}, addressing.VerifiedHostName={ToLogString(addressing?.VerifiedHostName)}, addressing.VerifiedIPv6Address={ToLogString(addressing?.VerifiedIPv6Address)}, addressing.VerifiedIPAddress={ToLogString(addressing?.VerifiedIPAddress)}, dsDevice.Addressing.HostName={ToLogString(dsDevice?.Addressing?.HostName)}, dsDevice.Addressing.IPv6Address={ToLogString(dsDevice?.Addressing?.IPv6Address)}, dsDevice.Addressing.IPAddress={ToLogString(dsDevice?.Addressing?.IPAddress)}, dsDevice.Addressing.VerifiedHostName={ToLogString(dsDevice?.Addressing?.VerifiedHostName)}, dsDevice.Addressing.VerifiedIPv6Address={ToLogString(dsDevice?.Addressing?.VerifiedIPv6Address)}, dsDevice.Addressing.VerifiedIPAddress={ToLogString(dsDevice?.Addressing?.VerifiedIPAddress)}, dsDevice.DeviceIntrinsicUuid={ToLogString((dsDevice != null ? dsDevice.DeviceIntrinsicUuid.GetValueOrDefault().ToString() : null))}");

            var identifier = new DeviceIdentifier()
            {
                DeviceIdentity = identity,
                Addressing = addressing,
                DeviceCredentials = credentials
            };

            // Every value of ConfigItemName is requested, so adding an enum member adds a query
            // item. The names must match the item names the device returns.
            var configItems = Enum.GetNames(typeof(ConfigItemName)).Select(name => new ConfigItem()
            {
                Name = name,
            });
            return this.deviceManager.SubmitAsync(GetDeviceRequest(identifier, configItems), OcvStatus.Undefined, dsDevice, false, cancelToken);
        }

        private bool IsSuccessful(DeviceIdentifier identifier, Guid traceId, DeviceResponse deviceResponse, InternalDeviceResponse internalDeviceResponse)
        {
            var identity = identifier.DeviceIdentity;
            var identityString = string.Format(CultureInfo.InvariantCulture, "device identity passed by caller model={0}, serial={1}, deviceid={2}", identity?.ModelName, identity?.SerialNumber, identity?.DeviceId);
            if (deviceResponse == null)
            {
                Tracer.InfoMsg($"traceid={traceId}, method=IsSuccessful, message=DeviceResponse is null, {identifier}");
                return false;
            }

            if (deviceResponse.ConfigItems == null)
            {
                Tracer.InfoMsg($"traceid=={traceId}, method=IsSuccessful, message=DeviceResponse is not successful because configitems are null, {identityString}");
                ChangeDeviceResponseState(identifier, internalDeviceResponse, DeviceResultReason.ClientSideFailure, new KeyValuePair<string, string>("unexpectedNull", "configItems"));
                return false;
            }

            if (!RequiredItemsSucceeded(traceId, deviceResponse))
            {
                AddFailedConfigItemNameAndReason(deviceResponse);
                Tracer.InfoMsg($"traceid={traceId}, method=IsSuccessful, message=The required items were not successful" + $", {identityString}" + $", device response result={deviceResponse.State?.Result}" + $", device response reason={deviceResponse.State?.Reason}" +
                               $", successful configitems=[{string.Join(",", deviceResponse.ConfigItems?.Where(c => c.State?.ResultAsEnum() == DeviceResultStatus.Success).Select(c => c.Name))}]" +
                               $", failed configitems=[{string.Join(",", deviceResponse.ConfigItems?.Where(c => c.State?.ResultAsEnum() == DeviceResultStatus.Failed).Select(c => "[" + c.Name + ", " + c.State.Reason + "]"))}]");
                return false;
            }

            // Required items alone are not enough; a model or serial that differs from the
            // caller's expected identity also fails the attempt.
            return !IsIdentityMismatch(traceId, identifier, deviceResponse, internalDeviceResponse);
        }

        private static bool IsFailureAddressingRelated(DeviceIdentifier identifier, Guid traceId, DeviceResponse deviceResponse)
        {
            var identity = identifier.DeviceIdentity;
            var identityString = string.Format(CultureInfo.InvariantCulture, "device identity passed by caller model={0}, serial={1}, deviceid={2}", identity?.ModelName, identity?.SerialNumber, identity?.DeviceId);
            if (deviceResponse == null)
            {
                Tracer.InfoMsg($"traceid={traceId}, method=IsFailureAddressingRelated, message=DeviceResponse is null, {identifier}");
                return true;
            }

            if (deviceResponse.State == null)
            {
                Tracer.InfoMsg($"traceid=={traceId}, method=IsFailureAddressingRelated, message=Failure reason is unknown because state is null, {identityString}");
                return true;
            }

            if (string.IsNullOrEmpty(deviceResponse.State.Reason))
            {
                Tracer.InfoMsg($"traceid=={traceId}, method=IsFailureAddressingRelated, message=Failure reason is unknown because State.Reason is null, {identityString}");
                return true;
            }

            var responseReasonAsEnum = deviceResponse.State.ReasonAsEnum();
            if (CommunicationStrategyConstants.AddressingIndependentFailuresList.Contains(responseReasonAsEnum))
            {
                Tracer.InfoMsg(
                    $"traceid={traceId}, method=IsFailureAddressingRelated, message=Error suggests trying another address will not resolve the communication error" + $", {identityString}" + $", device response result={deviceResponse.State?.Result}" + $", device response reason={deviceResponse.State?.Reason}");
                return false;
            }

            return true;
        }

        private static void AddFailedConfigItemNameAndReason(DeviceResponse response)
        {
            foreach (var configItemResult in response.ConfigItems.ToList())
            {
                if (configItemResult.State?.ResultAsEnum() == DeviceResultStatus.Failed)
                {
                    response.State.ResultDetails.Add(configItemResult.Name, configItemResult.State.Reason);
                }
            }
        }

        /// <summary>
        /// Sets a failed state with the given reason and one detail entry, creating the response
        /// containers when they are missing. An existing state is replaced, so its earlier details
        /// are lost.
        /// </summary>
        private static InternalDeviceResponse ChangeDeviceResponseState(DeviceIdentifier identifier, InternalDeviceResponse internalDeviceResponse, DeviceResultReason reason, KeyValuePair<string, string> details)
        {
            if (internalDeviceResponse == null)
            {
                internalDeviceResponse = new InternalDeviceResponse();
                internalDeviceResponse.Response = new DeviceResponse()
                {
                    DeviceIdentifier = identifier,
                    ConfigItems = new List<ConfigItemResponse>(),
                    PerformanceMetrics = new List<string>(),
                    State = new State()
                    {
                        Result = DeviceResultStatus.Failed.ToString(),
                        Reason = reason.ToString(),
                    },
                };

                internalDeviceResponse.Response.State.ResultDetails.Add(details.Key, details.Value);
            }
            else if (internalDeviceResponse.Response == null)
            {
                internalDeviceResponse.Response = new DeviceResponse()
                {
                    DeviceIdentifier = identifier,
                    ConfigItems = new List<ConfigItemResponse>(),
                    PerformanceMetrics = new List<string>(),
                    State = new State()
                    {
                        Result = DeviceResultStatus.Failed.ToString(),
                        Reason = reason.ToString(),
                    },
                };

                internalDeviceResponse.Response.State.ResultDetails.Add(details.Key, details.Value);
            }
            else
            {
                internalDeviceResponse.Response.State = new State()
                {
                    Result = DeviceResultStatus.Failed.ToString(),
                    Reason = reason.ToString(),
                };

                internalDeviceResponse.Response.State.ResultDetails.Add(details.Key, details.Value);
            }

            return internalDeviceResponse;
        }

        private bool RequiredItemsSucceeded(Guid traceId, DeviceResponse response)
        {
            if (response?.ConfigItems == null)
            {
                return false;
            }

            if (!HasModel(traceId, response.ConfigItems))
            {
                return false;
            }

            // Success needs the same id item that the cache key will use: the serial number for
            // devices that qualify, otherwise the MAC address. The model must succeed in both
            // cases.
            if (!this.UseSerialNumber(GetValue(response, ConfigItemName.Manufacturer), GetModelName(response)?.ToUpperInvariant(), GetValue(response, ConfigItemName.MCID)))
            {
                return HasMacAddress(traceId, response.ConfigItems);
            }

            return HasSerialNumber(traceId, response.ConfigItems);
        }

        private static bool HasModel(Guid traceId, IEnumerable<ConfigItemResponse> items)
        {
            return HasItem(traceId, items, "DeviceModel");
        }

        private static bool HasMacAddress(Guid traceId, IEnumerable<ConfigItemResponse> items)
        {
            return HasItem(traceId, items, "MacAddress");
        }

        private static bool HasSerialNumber(Guid traceId, IEnumerable<ConfigItemResponse> items)
        {
            return HasItem(traceId, items, "SerialNumber");
        }

        private static bool HasItem(Guid traceId, IEnumerable<ConfigItemResponse> items, string itemName)
        {
            var success = items.FirstOrDefault(c => c.Name == itemName)?.State?.ResultAsEnum() == DeviceResultStatus.Success;
            if (!success)
            {
                Tracer.InfoMsg($"traceid={traceId} method=IsSuccessful message=Device response does not include required item={itemName}");
            }

            return success;
        }

        private static bool IsIdentityMismatch(Guid traceId, DeviceIdentifier identifier, DeviceResponse deviceResponse, InternalDeviceResponse internalDeviceResponse)
        {
            var identity = identifier.DeviceIdentity;
            var modelName = GetModelName(deviceResponse);
            var serialNumber = GetValue(deviceResponse, ConfigItemName.SerialNumber);
            var modelNameMismatch = false;
            var serialNmberMismatch = false;

            if (!string.IsNullOrWhiteSpace(identity?.ModelName))
            {
                // The trimmed request value is compared without regard to case against the trimmed
                // value the device returned. A blank expected value is not checked.
                modelNameMismatch = !string.Equals(identity.ModelName.Trim(), modelName, StringComparison.OrdinalIgnoreCase);
                if (modelNameMismatch)
                {
                    Tracer.InfoMsg("traceId={0} method=IsIdentityMismatch message=Model name {1} returned by the device does not match the model name in request {2}", null, traceId, modelName, identity.ModelName);
                    ChangeResponseAndConfigItemState(internalDeviceResponse.Response, ConfigItemName.DeviceModel.ToString());
                }
            }

            if (!string.IsNullOrWhiteSpace(identity?.SerialNumber))
            {
                serialNmberMismatch = !string.Equals(identity.SerialNumber.Trim(), serialNumber, StringComparison.OrdinalIgnoreCase);
                if (serialNmberMismatch)
                {
                    Tracer.InfoMsg("traceId={0} method=IsIdentityMismatch message=Serial number {1} returned by the device does not match the serial number in request {2}", null, traceId, serialNumber, identity.SerialNumber);
                    ChangeResponseAndConfigItemState(internalDeviceResponse.Response, ConfigItemName.SerialNumber.ToString());
                }
            }

            if (modelNameMismatch || serialNmberMismatch)
            {
                // A mismatch with an invalid reported serial is reported as SerialNumberMismatch.
                // Otherwise it keeps the generic network failure set by
                // ChangeResponseAndConfigItemState.
                if (serialNmberMismatch && IsInvalidSerialNumber(deviceResponse))
                {
                    deviceResponse.State.Result = DeviceResultStatus.Failed.ToString();
                    deviceResponse.State.Reason = DeviceResultReason.SerialNumberMismatch.ToString();
                    deviceResponse.DeviceIdentifier = identifier;
                }

                // Dictionary Add throws if these keys already exist in ResultDetails, so this must
                // run only once per response.
                internalDeviceResponse.Response.State.ResultDetails.Add("ExpectedModelName", ToSafeDetailValue(identity.ModelName));
                internalDeviceResponse.Response.State.ResultDetails.Add("RetrievedModelName", ToUpperCase(ToSafeDetailValue(modelName)));
                internalDeviceResponse.Response.State.ResultDetails.Add("ExpectedSerialNumber", ToSafeDetailValue(identity.SerialNumber));
                internalDeviceResponse.Response.State.ResultDetails.Add("RetrievedSerialNumber", ToSafeDetailValue(serialNumber));
            }

            return modelNameMismatch || serialNmberMismatch;
        }

        internal static void ChangeResponseAndConfigItemState(DeviceResponse response, string configItemName)
        {
            response.State.Reason = DeviceResultReason.GenericNetworkCommFailure.ToString();
            response.State.Result = DeviceResultStatus.Failed.ToString();

            foreach (var configItemResult in response.ConfigItems)
            {
                if (configItemName == configItemResult.Name)
                {
                    configItemResult.State = new State()
                    {
                        Reason = ConfigItemResultReason.DevicePlatformError.ToString(),
                        Result = ConfigItemResultStatus.Failed.ToString()
                    };
                }
            }
        }

        internal static DeviceRequest GetDeviceRequest(DeviceIdentifier deviceIdentifier, IEnumerable<ConfigItem> configItems)
        {
            return new DeviceRequest
            {
                DeviceIdentifier = deviceIdentifier,
                ConfigItems = configItems,
                Operation = WorkType.Identify.ToString()
            };
        }

        private static string ToSafeDetailValue(string value)
        {
            var detailValue = value;
            if (string.IsNullOrEmpty(value))
            {
                detailValue = "NULL_OR_EMPTY";
            }

            return detailValue;
        }

        private static string ToUpperCase(string value)
        {
            return value.ToUpperInvariant();
        }

        private static bool IsInvalidSerialNumber(DeviceResponse deviceResponse)
        {
            var serialNumber = GetValue(deviceResponse, ConfigItemName.SerialNumber);
            return SerialNumber.IsInvalid(serialNumber);
        }

        private void PostDevice(DiscoveredDevice device, bool entitle)
        {
            var response = new DiscoveryResponse()
            {
                Devices = new[] { device },
                Entitle = entitle,
            };

            // The IP addresses are removed from the posted response when the proxy settings say
            // they are not exposed.
            var workResult = new WorkResult(ImplicitDiscoveryDescriptor)
            {
                Response = response.CreateIPAddressSuppressedResponse(this.cloudProxyData.IPAddressIsNotExposed)
            };

            this.responder.PostResult(workResult);
        }

        public void PostSdaDevice(DiscoveredDevice device, string sdaId)
        {
            if (device == null)
            {
                return;
            }

            var response = new DiscoveryResponse()
            {
                Devices = new[] { device },
                Entitle = true,
            };

            Tracer.InfoMsg("Posting SDA Device to cloud, hostName=" + device.HostName + ", serialNumber=" + device.SerialNumber + ", sdaId=" + sdaId);
            var workResult = new WorkResult(WorkType.Discovery)
            {
                Response = response.CreateIPAddressSuppressedResponse(this.cloudProxyData.IPAddressIsNotExposed)
            };

            this.responder.PostResult(workResult);
        }

        public void ClearDeviceCache()
        {
            this.cachedDevices.Clear();
        }

        /// <summary>
        /// This throws if ConfigItems is null. Callers reach it only after the config items are
        /// known to be present.
        /// </summary>
        private static string GetValue(DeviceResponse response, ConfigItemName name)
        {
            var itemName = name.ToString();
            var configItem = response.ConfigItems.FirstOrDefault(c => c.Name == itemName);
            return configItem?.Value?.ToString();
        }

        /// <summary>
        /// Null means the item is absent; otherwise the value is compared with truthyValue without
        /// regard to case.
        /// </summary>
        private static bool? GetNullableBoolValue(DeviceResponse response, ConfigItemName name, string truthyValue)
        {
            var value = GetValue(response, name);
            if (value == null)
            {
                return null;
            }

            return string.Equals(value, truthyValue, StringComparison.OrdinalIgnoreCase);
        }

        private static string GetModelName(DeviceResponse response)
        {
            // For LPDWW devices the model name comes from DeviceModelBitronics. HasModel still
            // requires DeviceModel to succeed.
            var isLpdwwSupported = GetNullableBoolValue(response, ConfigItemName.IsLPDWWSupported, bool.TrueString) ?? default;
            var modelName = isLpdwwSupported
                                ? GetValue(response, ConfigItemName.DeviceModelBitronics)
                                : GetValue(response, ConfigItemName.DeviceModel);

            return modelName?.Trim();
        }

        [Localizable(false)]
        private static void Trace(string message, DeviceIdentifier identifier, Exception ex = null)
        {
            Trace(message + TracingHelper.CreateTraceData(identifier), ex);
        }

        [Localizable(false)]
        private static void Trace(string message, CacheDevice cachedDevice, Exception ex = null)
        {
            Trace(message + TracingHelper.CreateTraceData(cachedDevice), ex);
        }

        private static void TraceInfo(string message, CacheDevice cachedDevice)
        {
            Tracer.InfoMsg(message + TracingHelper.CreateTraceData(cachedDevice));
        }

        [Localizable(false)]
        private static void Trace(string message, long deviceId)
        {
            Trace(message + TracingHelper.CreateTraceData(new CacheDevice { DeviceIdentity = new DeviceIdentity { DeviceId = deviceId } }));
        }

        private static void Trace(string message, Exception ex = null)
        {
            if (ex != null)
            {
                Tracer.InfoMsg(message, ex);
                return;
            }

            Tracer.DebugMsg(message);
        }

        public enum ConfigItemName
        {
            DeviceModel,
            SerialNumber,
            MacAddress,
            DeviceBitronics,
            DeviceModelNumber,
            DeviceModelDerivative,
            Manufacturer,
            MCID,
            ColourSupport,
            DeviceFirmwareVersion,
            DeviceFirmwareDateCode,
            NetworkModelNumber,
            NetworkFirmwareVersion,
            CurrentLinkPlatformStatus,
            LinkForWebSupport,
            DeviceUuid,
            CurrentLinkPlatformVersion,
            SnmpVersionSupport,
            DeviceModelBitronics,
            IsLPDWWSupported,
        }

        private static string ToLogString(string value)
        {
            if (value != null)
            {
                return value;
            }

            return "null";
        }
    }
}
