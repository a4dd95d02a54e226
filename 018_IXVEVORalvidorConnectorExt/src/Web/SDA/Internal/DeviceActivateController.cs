using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Connector.Base.Web;
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;
using IXVEVO.Ralvidor.Connector.Ext.Persist;
using IXVEVO.Ralvidor.Connector.Ext.Web.SDA.Models;

namespace IXVEVO.Ralvidor.Connector.Ext.Web.SDA.Internal
{
    public class DeviceActivateController : BaseInternalController
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(DeviceActivateController));
        private readonly IDeviceCache deviceCache;
        private readonly IDeviceDS deviceStore;
        private readonly IEapDeviceManager eapDeviceManager;
        private readonly ISdaHolderDs sdaHolderDataStore;
        private readonly IWebAppConfig webAppConfig;

        private string internalPort = string.Empty;

        public DeviceActivateController(IDeviceCache deviceCache, IDeviceDS deviceStore, IEapDeviceManager eapDeviceManager,
            ISdaHolderDs sdaHolderDataStore, IWebAppConfig webAppConfig)
        {
            this.deviceCache = deviceCache;
            this.deviceStore = deviceStore;
            this.eapDeviceManager = eapDeviceManager;
            this.sdaHolderDataStore = sdaHolderDataStore;
            this.webAppConfig = webAppConfig;
        }

        #region Internal Verbs

        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpPost]
        [Route("usb/deviceActivate/{sdaDeviceId}")]
        [AllowAnonymousAccess]
        public async Task<HttpResponseMessage> PostAsync(string sdaDeviceId)
        {
            // A blank id is rejected before any store lookup.
            if (string.IsNullOrWhiteSpace(sdaDeviceId))
            {
                Tracer.InfoMsg("et=SDA, src=DeviceActivate, msg=InvalidSdaId, sdaId=" + sdaDeviceId);
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            var device = sdaHolderDataStore.RetrieveSdaDevice(sdaDeviceId);
            // A missing holder entry or announcement returns 204, the same status as an already
            // known device, so callers cannot tell the two apart.
            if (device?.AnnouncementData == null)
            {
                Tracer.DebugMsg("et=SDA, src=DeviceActivate, msg=AnnouncementDataNull, sdaId=" + sdaDeviceId);
                return new HttpResponseMessage(HttpStatusCode.NoContent);
            }

            var announcement = device.AnnouncementData;
            // The host name embeds the SDA id, e.g. host "pc1", port "8080", id "abc" gives
            // "usb.pc1.8080.abc". The duplicate checks below rely on finding that id inside the
            // stored host name.
            var sdaHostName = "usb." + announcement.HostName + "." + GetInternalPort() + "." + sdaDeviceId;

            var deviceModelName = await GetCorrectedModel(sdaHostName, announcement);

            var storeList = deviceStore.GetCachedDevices(true);
            try
            {
                foreach (var storeDevice in storeList)
                {
                    // A device counts as already present only if both its model name matches and
                    // its host name contains this SDA id.
                    if (storeDevice.DeviceIdentity != null && CommunicationHelper.CompareModelNames(storeDevice.DeviceIdentity.ModelName, storeDevice.MakeAndModelName, deviceModelName))
                    {
                        if (storeDevice.Addressing?.HostName != null && storeDevice.Addressing.HostName.Contains(sdaDeviceId))
                        {
                            Tracer.InfoMsg("et=SDA, src=DeviceActivate, msg=ExistingDevice, sdaId=" + sdaDeviceId + ", hostName=" + storeDevice.Addressing.HostName);
                            return new HttpResponseMessage(HttpStatusCode.NoContent);
                        }
                    }
                }
            }
            catch
            {
                Tracer.InfoMsg("et=SDA, src=DeviceActivate, msg=InvalidDeviceStoreList");
            }

            var cacheList = deviceCache.GetDevices();
            try
            {
                foreach (var cacheDevice in cacheList)
                {
                    if (cacheDevice.DeviceIdentity != null && CommunicationHelper.CompareModelNames(cacheDevice.DeviceIdentity.ModelName, cacheDevice.MakeAndModelName, deviceModelName))
                    {
                        if (cacheDevice.Addressing?.HostName != null && cacheDevice.Addressing.HostName.Contains(sdaDeviceId))
                        {
                            Tracer.InfoMsg("et=SDA, src=DeviceActivate, msg=ExistingDevice, sdaId=" + sdaDeviceId + ", hostName=" + cacheDevice.Addressing.HostName);
                            return new HttpResponseMessage(HttpStatusCode.NoContent);
                        }
                    }
                }
            }
            catch
            {
                Tracer.InfoMsg("et=SDA, src=DeviceActivate, msg=InvalidDeviceCacheList");
            }

            var jamDevice = new DSDevice
            {
                Addressing = new Addressing
                {
                    HostName = sdaHostName,
                    VerifiedHostName = sdaHostName
                },
                DeviceIdentity = new DeviceIdentity
                {
                    ModelName = deviceModelName,
                    SerialNumber = announcement.SerialNumber
                },
                IntrinsicAttribute = new DeviceIntrinsicAttribute(deviceModelName, announcement.SerialNumber),
                BitronicsId = announcement.ManagementContractId,
                Manufacturer = announcement.Manufacturer,
                SdaDeviceId = sdaDeviceId,
                SdaModel = announcement.Model,
                SdaProtocols = string.Join(",", announcement.SupportedProtocols).ToUpperInvariant()
            };

            var cacheDev = new DiscoveredDevice
            {
                BitronicsId = jamDevice.BitronicsId,
                HostName = jamDevice.Addressing.HostName,
                Manufacturer = jamDevice.Manufacturer,
                ModelName = jamDevice.DeviceIdentity.ModelName,
                SerialNumber = jamDevice.DeviceIdentity.SerialNumber,
                VerifiedHostName = jamDevice.Addressing.HostName
            };

            // The pending announcement is removed only after the cache and store writes. If either
            // write throws, the announcement remains and activation can be retried.
            deviceCache.PostSdaDevice(cacheDev, sdaDeviceId);
            deviceStore.UpsertDevice(jamDevice);
            sdaHolderDataStore.RemoveSdaDevice(sdaDeviceId);

            Tracer.InfoMsg("et=SDA, src=DeviceActivate, msg=SdaDeviceJamActivated, sn=" + announcement.SerialNumber + ", sdaId=" + sdaDeviceId + ", jamModel=" + deviceModelName + ", sdaModel=" + announcement.Model + ", protocols=" + string.Join(",", announcement.SupportedProtocols).ToUpperInvariant());

            // 201 is returned only when a new device was recorded; every other path returns 204 or
            // an error.
            return new HttpResponseMessage(HttpStatusCode.Created);
        }

        #endregion

        /// <summary>
        /// Get device model name from the device, falling back to the announced model
        /// </summary>
        private async Task<string> GetCorrectedModel(string sdaHostName, DeviceAnnouncement announcement)
        {
            try
            {
                var configItems = new List<ConfigItem> { new ConfigItem { Name = "DeviceModel" } };
                var diIdentifier = new DeviceIdentifier
                {
                    Addressing = new Addressing { HostName = sdaHostName },
                    DeviceIdentity = new DeviceIdentity { SerialNumber = announcement.SerialNumber }
                };
                var jmsdReq = new InternalDeviceRequest { DeviceRequest = new DeviceRequest { ConfigItems = configItems, DeviceIdentifier = diIdentifier } };

                var jmdRsp = await eapDeviceManager.SubmitAsync(jmsdReq, false, System.Threading.CancellationToken.None);
                var result = jmdRsp?.Response?.ConfigItems.FirstOrDefault();
                if (result != null)
                {
                    // The device's reported value is used only when its state is exactly
                    // "Success". Any other state falls back to the announced model.
                    return result.State.Result == "Success" ? result.Value.ToString() : announcement.Model;
                }
                return announcement.Model;
            }
            catch
            {
                return announcement.Model;
            }
        }

        /// <summary>
        /// Get internal port
        /// </summary>
        private string GetInternalPort()
        {
            // The port is cached per controller instance, so only the first lookup on an instance
            // reads the configured base URLs.
            if (!string.IsNullOrWhiteSpace(internalPort))
            {
                return internalPort;
            }

            var regex = new Regex(@".*:");
            // Only the first base URL containing a colon is used. If none has one, the port stays
            // empty and the lookup is redone on the next call.
            foreach (var baseUrl in webAppConfig.BaseUrls)
            {
                if (regex.IsMatch(baseUrl))
                {
                    var newPort = baseUrl.Substring(regex.Match(baseUrl).Length);
                    internalPort = newPort;
                    return newPort;
                }
            }
            return internalPort;
        }
    }
}
