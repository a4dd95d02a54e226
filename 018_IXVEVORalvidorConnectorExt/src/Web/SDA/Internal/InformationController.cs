using System;
using System.Linq;
using System.Net;
using System.Web.Http;
using System.Web.Http.Description;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Connector.Base.SDA;
using IXVEVO.Ralvidor.Connector.Base.SDA.Models;
using IXVEVO.Ralvidor.Connector.Base.Web;
using IXVEVO.Ralvidor.Connector.Ext.Persist;
using IXVEVO.Ralvidor.Connector.Ext.Web.SDA.Models;

namespace IXVEVO.Ralvidor.Connector.Ext.Web.SDA.Internal
{
    /// <summary>
    /// SDA information web api controller
    /// </summary>
    public class InformationController : BaseInternalController
    {
        /// <summary>
        /// The tracer
        /// </summary>
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(InformationController));

        /// <summary>
        /// The dynamic storage
        /// </summary>
        private readonly IDeviceDS dataStore;
        
        /// <summary>
        /// The queue manager
        /// </summary>
        private readonly IWorkStreamManager workStreamManager;

        /// <summary>
        /// The sda data store
        /// </summary>
        private readonly ISdaHolderDs sdaHolderDataStore;

        /// <summary>
        /// Initializes a new instance of the <see cref="InformationController" /> class.
        /// </summary>
        /// <param name="dataStore">The data store.</param>
        /// <param name="workStreamManager">The work stream manager.</param>
        /// <param name="sdaHolderDataStore">The sda data store.</param>
        public InformationController(IDeviceDS dataStore,
                                     IWorkStreamManager workStreamManager,
                                     ISdaHolderDs sdaHolderDataStore)
        {
            this.dataStore = dataStore;
            this.workStreamManager = workStreamManager;
            this.sdaHolderDataStore = sdaHolderDataStore;
        }

        /// <summary>
        /// Gets the application information.
        /// </summary>
        /// <param name="sdaDeviceId">The sda device identifier.</param>
        /// <returns>
        /// The resolution information
        /// </returns>
        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpGet]
        [Route("usb/{sdaDeviceId}/resolutionInformation")]
        [AllowAnonymousAccess]
        public ResolutionInformation Get(String sdaDeviceId)
        {
            // Same 16-character id rule as the HTTP relay; the id is logged even when invalid.
            if (String.IsNullOrWhiteSpace(sdaDeviceId) || sdaDeviceId.Length != 16)
            {
                Tracer.InfoMsg("et=SDA, src=ResolutionInformation, msg=Invalid Sda Id, sdaId=" + sdaDeviceId);
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            // A live work stream is required even though this answer comes only from stored data,
            // so an unconnected device fails before any lookup.
            WorkStream stream = this.GetStreamInfo(sdaDeviceId);
            if (stream == null)
            {
                Tracer.WarningMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", Result=InvalidStream");
                throw new WebException("Unable to connect", WebExceptionStatus.ConnectFailure);
            }

            DSDevice device = this.GetDevice(sdaDeviceId);

            // Falls back to the stored announcement when no cached device is given (GetDevice gives
            // none for one with no SdaModel) or it lacks an identity or a protocol list.
            if (device?.DeviceIdentity == null || device.SdaProtocols == null)
            {
                DSSdaHolder sdaHolder = this.sdaHolderDataStore.RetrieveSdaDevice(sdaDeviceId);
                if (sdaHolder?.AnnouncementData == null)
                {
                    Tracer.InfoMsg("et=SDA, src=ResolutionInformation, msg=Device Not Resolved, sdaId=" + sdaDeviceId);
                    throw new HttpResponseException(HttpStatusCode.NotFound);
                }

                Tracer.DebugMsg("et=SDA, src=ResolutionInformation, msg=Device Resolved via Stored Data, sdaId="
                                + sdaDeviceId);
                
                // The announcement path leaves Model unset, because an announcement carries no
                // model.
                return new ResolutionInformation
                       {
                           DeviceId = sdaDeviceId,
                           ManagementContractId = sdaHolder.AnnouncementData.ManagementContractId, 
                           Protocols = sdaHolder.AnnouncementData.SupportedProtocols
                       };
            }

            Tracer.DebugMsg("et=SDA, src=ResolutionInformation, msg=Device Resolved, sdaId=" + sdaDeviceId);

            ResolutionInformation resolutionInformation = new ResolutionInformation();
            resolutionInformation.DeviceId = sdaDeviceId;
            // The cached device's BitronicsId is reported as the management contract id.
            resolutionInformation.ManagementContractId = device.BitronicsId;
            resolutionInformation.Model = device.DeviceIdentity.ModelName;
            // The cached protocol list is a comma-separated string, e.g. "HTTP,LEDM" becomes two
            // entries.
            resolutionInformation.Protocols = device.SdaProtocols.Split(',');

            return resolutionInformation;
        }

        /// <summary>
        /// Gets the device.
        /// </summary>
        /// <param name="sdaDeviceId">The sda device identifier.</param>
        /// <returns>The device</returns>
        private DSDevice GetDevice(String sdaDeviceId)
        {
            DSDevice device = this.dataStore.GetCachedDevices(true).FirstOrDefault(dev => dev.SdaDeviceId == sdaDeviceId);

            // A cached device with no SdaModel is not given, so Get takes the stored-announcement
            // path instead of reporting a blank model; the cached object itself is left as it is.
            if (device != null && String.IsNullOrWhiteSpace(device.SdaModel))
            {
                return null;
            }

            return device;
        }

        /// <summary>
        /// Gets the stream information.
        /// </summary>
        /// <param name="sdaDeviceId">The sda device identifier.</param>
        /// <returns>The queue and connection information</returns>
        private WorkStream GetStreamInfo(String sdaDeviceId)
        {
            WorkStream workStream = this.workStreamManager.GetWorkStream(sdaDeviceId);

            if (workStream != null)
            {
                Tracer.DebugMsg("Retrieved workstream, sdaId=" + sdaDeviceId + ", connectionId="
                                + workStream.ClientId);

                return workStream;
            }

            return null;
        }
    }
}
