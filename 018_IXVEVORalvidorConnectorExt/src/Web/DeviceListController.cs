using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Base.Web;
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;
using IXVEVO.Ralvidor.Connector.Ext.Persist;
using Newtonsoft.Json.Linq;

namespace IXVEVO.Ralvidor.Connector.Ext.Web
{
    /// <summary>
    /// Flattened view of a DSDevice, as returned by GET api/devices.
    /// </summary>
    public class Device
    {
        public int LocalDeviceId { get; set; }
        /// <summary>
        /// True when at least one of the SnmpV1V2Read, SnmpV1V2ReadWrite, SnmpV3 or Admin
        /// credential sets is present.
        /// </summary>
        public bool LocalCredentials { get; set; }
        public string HostName { get; set; }
        public string IPAddress { get; set; }
        public string IPv6Address { get; set; }
        public string ModelName { get; set; }
        public string SerialNumber { get; set; }
        public string MacAddress { get; set; }
       public string OcvStatus { get; set; }
        /// <summary>
        /// False when the cached value is null.
        /// </summary>
        public bool IsMsku { get; set; }

        public string MskuLicenseResult { get; set; }

        public DateTime? MskuExpiration { get; set; }

        public DateTime? MskuLicenseTimestamp { get; set; }

        public string EliteLicenseResult { get; set; }

        public DateTime? EliteLicenseExpiration { get; set; }

        public DateTime? EliteLicenseTimestamp { get; set; }

        public string EnhancedTelemetryDataLicenseResult { get; set; }

        public DateTime? EnhancedTelemetryDataLicenseExpiration { get; set; }

        public DateTime? EnhancedTelemetryDataLicenseTimestamp { get; set; }

        public string EnhancedServiceMessagingLicenseResult { get; set; }

        public DateTime? EnhancedServiceMessagingLicenseExpiration { get; set; }

        public DateTime? EnhancedServiceMessagingLicenseTimestamp { get; set; }

        public string DataCollectionResult { get; set; }

        public DateTime? DataCollectionTimestamp { get; set; }

        public DateTime? DataCollectionLastSuccess { get; set; }

        /// <summary>
        /// Device last successful communication timestamp via http protocol.
        /// </summary>
        public DateTime? LastCommTime { get; set; }

        /// <summary>
        /// Flag to determine whether the device is an AMV device.
        /// </summary>
        public bool IsAmvDevice { get; set; }

        /// <summary>
        /// The family name property which shows how the printer should be shown in the UI.
        /// </summary>
        public string FamilyName { get; set; }
    }

    /// <summary>
    /// REST API controller for getting list of devices from the cache
    /// </summary>
    /// <example>
    /// URL:
    /// http://localhost:5225/api/devices
    /// </example>
    [RoutePrefix("api/devices")]
    public class DeviceListController : BaseInternalController
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(DeviceListController));

        readonly IDeviceDS deviceDS;
        readonly IDeviceCache deviceCache;
        readonly IRalvidorJsonClient client;

        // This constructor will be called via IoC because we do not use WebApiConfig to map our controllers
        // The IoC framework uses the default constructor to create the controller for any routes not statically mapped.
        public DeviceListController(IDeviceDS deviceDS, IDeviceCache deviceCache, IRalvidorJsonClient client)
        {
            Guard.ArgumentNotNull(deviceDS, "deviceDS");
            Guard.ArgumentNotNull(deviceCache, "deviceCache");
            Guard.ArgumentNotNull(client, "client");
            this.deviceDS = deviceDS;
            this.deviceCache = deviceCache;
            this.client = client;
        }

        /// <summary>
        /// Retrieve list of devices
        /// </summary>
        [AllowAnonymousAccess]
        [Route("")]
        public IEnumerable<Device> Get()
        {
            Tracer.DebugMsg("Retrieving list of devices");
            return GetDevices();
        }

        /// <summary>
        /// Refresh Devices Data
        /// </summary>
        /// <example>
        /// URL:
        /// http://localhost:5227/api/devices/refresh
        /// POST http://localhost:5227/api/devices/refresh
        /// </example>
        [AllowAnonymousAccess]
        [Route("refresh")]
        [HttpPost]
        [System.Web.Http.Description.ApiExplorerSettings(IgnoreApi = true)]
        public async Task RefreshData()
        {
            // Exceptions are logged and swallowed, so the POST completes normally even when the
            // update fails.
            Tracer.DebugMsg("Refreshing device data");
            try
            {
                await deviceCache.UpdateDevicesAsync();
            }
            catch (Exception ex)
            {
                Tracer.ErrorMsg("Unexpected exception. Could not refresh the device data", ex);
            }
        }

        private IEnumerable<Device> GetDevices()
        {
            // Reads from deviceDS, not from deviceCache.
            return MapCacheDeviceToDevice(deviceDS.RetrieveDevices());
        }

        private static IEnumerable<Device> MapCacheDeviceToDevice(IEnumerable<DSDevice> devices)
        {
            var result = new List<Device>();
            // A null source gives an empty list.
            if (devices != null)
            {
                foreach (var d in devices)
                {
                    // Stays true only if the device has a credentials object with at least one of
                    // the four credential sets.
                    bool hasLocalCredentials = true;

                    // check that there are some devices credentials
                    if (d.LocalCredentials == null)
                    {
                        hasLocalCredentials = false;
                    }
                    else if (d.LocalCredentials.SnmpV1V2Read == null &&
                        d.LocalCredentials.SnmpV1V2ReadWrite == null &&
                        d.LocalCredentials.SnmpV3 == null &&
                        d.LocalCredentials.Admin == null)
                    {
                        hasLocalCredentials = false;
                    }

                    // d.Addressing and d.DeviceIdentity must be non-null. ModelName falls back to
                    // DeviceIdentity.ModelName when MakeAndModelName is null, so that value must
                    // then be non-null. Both are upper-cased with the invariant culture, so "ab
                    // 12" becomes "AB 12" under any server locale.
                    result.Add(new Device
                    {
                        IPAddress = d.Addressing.IPAddress,
                        IPv6Address = d.Addressing.IPv6Address,
                        HostName = d.Addressing.HostName,
                        ModelName = d.MakeAndModelName?.ToUpper(CultureInfo.InvariantCulture) ?? d.DeviceIdentity.ModelName.ToUpper(CultureInfo.InvariantCulture),
                        SerialNumber = d.DeviceIdentity.SerialNumber,
                        MacAddress = d.MacAddress,
                        OcvStatus = d.OcvStatus,
                        LocalDeviceId = d.Id,
                        LocalCredentials = hasLocalCredentials,
                        IsMsku = d.IsMsku ?? false,
                        MskuExpiration = d.MskuExpiration,
                        MskuLicenseTimestamp = d.MskuLicenseTimestamp,
                        MskuLicenseResult = d.MskuLicenseResult,
                        EliteLicenseExpiration = d.EliteLicenseExpiration,
                        EliteLicenseResult = d.EliteLicenseResult,
                        EliteLicenseTimestamp = d.EliteLicenseTimestamp,
                        EnhancedTelemetryDataLicenseExpiration = d.EnhancedTelemetryDataLicenseExpiration,
                        EnhancedTelemetryDataLicenseResult = d.EnhancedTelemetryDataLicenseResult,
                        EnhancedTelemetryDataLicenseTimestamp = d.EnhancedTelemetryDataLicenseTimestamp,
                        EnhancedServiceMessagingLicenseExpiration = d.EnhancedServiceMessagingLicenseExpiration,
                        EnhancedServiceMessagingLicenseResult = d.EnhancedServiceMessagingLicenseResult,
                        EnhancedServiceMessagingLicenseTimestamp = d.EnhancedServiceMessagingLicenseTimestamp,
                        DataCollectionResult = d.DataCollectionResult,
                        DataCollectionTimestamp = d.DataCollectionTimestamp,
                        DataCollectionLastSuccess = d.DataCollectionLastSuccess,
                        LastCommTime = d.LastCommTime,
                        IsAmvDevice = d.IsAmvDevice,
                        FamilyName = d.FamilyName
                    });
                }
            }

            return result;
        }

        /// <summary>
        ///  Invalid devices are devices for which JAM could not find the serial number.
        ///  This method is called via an async method and the result is stored in the DB for createUpdateInventory
        /// </summary>
        /// <returns> List of invalid devices </returns>
        [AllowAnonymousAccess]
        [Route("invalidSerialNumbers")]
        public async Task<IEnumerable<ProxyInvalidDevice>> GetInvalidDevices()
        {
            Tracer.InfoMsg("Retrieving list of invalid devices");
            var stopWatch = System.Diagnostics.Stopwatch.StartNew();

            // Starts empty so that a client failure returns an empty list instead of an error.
            List<ProxyInvalidDevice> invalidDevices = new List<ProxyInvalidDevice>();

            try
            {
                invalidDevices = (await client.GetAsync<IEnumerable<ProxyInvalidDevice>>("/ProxyAPI/InvalidDevices")).ToList();
            }
            catch (RalvidorJsonClientException ex)
            {
                // Only RalvidorJsonClientException is caught. Any other exception propagates to
                // the caller.
                Tracer.ErrorMsg("Error attempting to retrieve invalid devices from JAM.", ex);
            }
            finally
            {
                // Logged in finally so elapsed time is recorded even when an exception propagates.
                // Elapsed is read before Stop, which does not change it.
                Tracer.InfoMsg("Finished retrieving invalid devices. elapsed={elapsed}", null, stopWatch.Elapsed.TotalSeconds);
                stopWatch.Stop();
            }

            return invalidDevices;
        }
    }
}
