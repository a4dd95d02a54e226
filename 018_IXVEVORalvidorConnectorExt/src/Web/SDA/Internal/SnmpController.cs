/*
 * Takes raw SNMP v1/v2c request bytes posted over HTTP for one device and relays them as SNMP,
 * LEDM or PML work to the SignalR client that holds that device's work stream. Post checks the
 * input and reads the device's protocols from the cached device list, or from the holder store's
 * announcement if the device isn't cached. It then finds the work stream, parses the packet and
 * builds a WorkRequestEntity. It registers a task work under the work item id, calls the hub
 * client and waits up to 7.5 seconds for the reply, which it converts to an HTTP response. The
 * static InvalidSteams list is shared by all requests and only touched under a lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using IXVEVO.Ralvidor.Common.Diagnostic;
using Microsoft.AspNet.SignalR.Hubs;
using IXVEVO.Ralvidor.Connector.Base.Web;
using IXVEVO.Ralvidor.Connector.Ext.Persist;
using IXVEVO.Ralvidor.Connector.Ext.SDA.Converters;
using IXVEVO.Ralvidor.Connector.Base.SDA;
using IXVEVO.Ralvidor.Connector.Base.SDA.Models;
using IXVEVO.Ralvidor.CommunicationLibrary.Snmp;
using System.Web.Http.Description;

namespace IXVEVO.Ralvidor.Connector.Ext.Web.SDA.Internal
{
    public class SnmpController : BaseInternalController
    {
        private readonly IDeviceDS deviceStore;
        private readonly IMainHub mainHub;
        private readonly ISdaHolderDs sdaHolderDataStore;
        private readonly IWorkStreamManager workStreamManager;
        /// <summary>
        /// Assigned a new client on every Post call, so concurrent requests on the same controller
        /// instance would overwrite each other's value.
        /// </summary>
        private SnmpV1V2MessageClient messageClient;

        public SnmpController(IMainHub mainHub, IWorkStreamManager workStreamManager, IDeviceDS deviceStore, ISdaHolderDs sdaHolderDataStore)
        {
            this.mainHub = mainHub;
            this.workStreamManager = workStreamManager;
            this.deviceStore = deviceStore;
            this.sdaHolderDataStore = sdaHolderDataStore;
        }

        /// <summary>
        /// Static and shared by all requests and controller instances. It records device ids whose
        /// stream lookup failed, so the InvalidStream warning is logged once per outage rather than
        /// on every request. List&lt;string&gt; is not synchronized, so concurrent requests use it
        /// under a lock.
        /// </summary>
        private static readonly List<string> InvalidSteams = new List<string>();

        /// <summary>
        /// Every Post outcome is logged through this tracer as "et=SDA" key=value messages.
        /// </summary>
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof (SnmpController));

        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpPost, Route("usb/{sdaDeviceId}/snmp"), AllowAnonymousAccess]
        public async Task<HttpResponseMessage> Post(string sdaDeviceId, [FromBody] byte[] bodyContent)
        {
            try
            {
                // Empty or one-byte bodies get 400. This check runs before the id check, so a
                // request with both a bad body and a bad id logs InvalidContent.
                if ((bodyContent == null) || (bodyContent.Length <= 1))
                {
                    Tracer.WarningMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", Result=InvalidContent");
                    return new HttpResponseMessage(HttpStatusCode.BadRequest);
                }
                // The id must be exactly 16 characters, so a 15- or 17-character id is rejected
                // with 400.
                if (string.IsNullOrWhiteSpace(sdaDeviceId) || (sdaDeviceId.Length != 16))
                {
                    Tracer.WarningMsg("et=SDA, Result=InvalidSdaDeviceId");
                    return new HttpResponseMessage(HttpStatusCode.BadRequest);
                }

                // The match on SdaDeviceId is exact. A device missing from the cache falls back to
                // the holder store below.
                var deviceInfo = deviceStore.GetCachedDevices(false).FirstOrDefault(dev => dev.SdaDeviceId == sdaDeviceId);
                DSSdaHolder holder = null;

                // An uncached device must have an announcement in the holder store. Without one,
                // the WebException thrown here is rethrown by the outer catch instead of being
                // turned into 404.
                if (deviceInfo == null)
                {
                    holder = sdaHolderDataStore.RetrieveSdaDevice(sdaDeviceId);
                    if (holder?.AnnouncementData == null)
                    {
                        Tracer.WarningMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", Result=DeviceNotAnnounced");
                        throw new WebException("Unable to connect", WebExceptionStatus.ConnectFailure);
                    }
                }

                // Two cases reach 400. A cached device with a blank SdaProtocols string has no
                // holder, so it fails. An uncached device fails if its announcement lists zero
                // SupportedProtocols.
                if (string.IsNullOrWhiteSpace(deviceInfo?.SdaProtocols))
                {
                    if (holder == null || holder.AnnouncementData?.SupportedProtocols.Count == 0)
                    {
                        Tracer.WarningMsg($"et=SDA, SdaDeviceId={sdaDeviceId}, Result=InvalidSdaProtocols");
                        return new HttpResponseMessage(HttpStatusCode.BadRequest);
                    }
                }

                var streamInfo = GetStreamInfo(sdaDeviceId);

                if (streamInfo == null)
                {
                    // The device id is added and logged only if it isn't already listed, so
                    // repeated failures for one device produce a single InvalidStream warning.
                    lock (InvalidSteams)
                    {
                        if (!InvalidSteams.Contains(sdaDeviceId))
                        {
                            InvalidSteams.Add(sdaDeviceId);
                            Tracer.WarningMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", Result=InvalidStream");
                        }
                    }
                    throw new WebException("Unable to connect", WebExceptionStatus.ConnectFailure);
                }

                // A successful lookup clears the entry, so a later outage for the same device is
                // logged again.
                lock (InvalidSteams)
                {
                    if (InvalidSteams.Contains(sdaDeviceId))
                    {
                        InvalidSteams.Remove(sdaDeviceId);
                    }
                }
                messageClient = new SnmpV1V2MessageClient();

                V1V2CRequestMessage request;
                try
                {
                    // An ArgumentException from the factory is logged as SNMPv3Failure. The caller
                    // then gets 200 with an empty body rather than an error status.
                    request = messageClient.MessageFactory.CreateRequest(bodyContent);
                }
                catch (ArgumentException)
                {
                    Tracer.WarningMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", Result=SNMPv3Failure");
                    var resp = new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(new byte[0]) };
                    return resp;
                }

                // On the cached path these are substring checks on one string, so "SNMP,LEDM" sets
                // both flags. On the holder path they test membership in the announced collection.
                bool snmpSupported, ledmSupported, pmlSupported;

                if (deviceInfo != null)
                {
                    snmpSupported = deviceInfo.SdaProtocols.Contains("SNMP");
                    ledmSupported = deviceInfo.SdaProtocols.Contains("LEDM");
                    pmlSupported = deviceInfo.SdaProtocols.Contains("PML");
                }
                else
                {
                    snmpSupported = holder.AnnouncementData.SupportedProtocols.Contains("SNMP");
                    ledmSupported = holder.AnnouncementData.SupportedProtocols.Contains("LEDM");
                    pmlSupported = holder.AnnouncementData.SupportedProtocols.Contains("PML");
                }

                WorkRequestEntity workRequestEntity;

                // LEDM wins over SNMP, and SNMP over PML. A device announcing both SNMP and LEDM
                // is served over LEDM.
                if (ledmSupported)
                {
                    Tracer.DebugMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", WorkType=LEDM, Action=CreateRequest");
                    workRequestEntity = new WorkRequestEntity(request, WorkRequestType.Ledm);
                    // If none of the request's OIDs have an LEDM conversion, the reply is built
                    // locally from the request and the conversion table. It returns 200 without
                    // contacting the client.
                    if (!workRequestEntity.HasSupportedOids)
                    {
                        var unsupportedResponse = (V1V2CMessage)V1V2CResponseMessageConverter.CreateUnsupportedOidResponse(request, workRequestEntity.SnmpLedmConversions);
                        return new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(unsupportedResponse.ToBytes()) };
                    }
                }
                else if (snmpSupported)
                {
                    Tracer.DebugMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", WorkType=SNMP, Action=CreateRequest");
                    // The SNMP path wraps the original packet bytes rather than the parsed
                    // request.
                    workRequestEntity = new WorkRequestEntity(bodyContent);
                }
                else if (pmlSupported)
                {
                    Tracer.DebugMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", WorkType=PML, Action=CreateRequest");
                    workRequestEntity = new WorkRequestEntity(request, WorkRequestType.Pml);
                }
                else
                {
                    Tracer.WarningMsg("et=SDA, Type=Unknown, SdaDeviceId=" + sdaDeviceId + ", Result=UnknownProtocol");
                    return new HttpResponseMessage(HttpStatusCode.NotFound);
                }

                // The task work is keyed by the work item id and created before any client call. A
                // null result is treated as a connect failure.
                var taskWork = workStreamManager.CreateTaskWork(workRequestEntity.WorkRequest.WorkItemId);
                if (taskWork == null)
                {
                    Tracer.WarningMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", Result=UnableToCreateTaskWork");
                    throw new WebException("Unable to connect", WebExceptionStatus.ConnectFailure);
                }
                // This is a dynamic hub client proxy looked up by the stream's connection id. The
                // method names snmphttp, ledmhttp and pml are bound at run time.
                dynamic client = mainHub.GetClients().Client(streamInfo.ClientId);
                if (client == null)
                {
                    throw new WebException("Unable to connect", WebExceptionStatus.ConnectFailure);
                }
                // Dispatch follows the WorkRequestType set by the entity's constructor.
                if (workRequestEntity.WorkRequestType == WorkRequestType.Snmp)
                {
                    Tracer.DebugMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", WorkType=SNMP, Action=SendRequest");
                    client.snmphttp(workRequestEntity.WorkRequest);
                }
                else if (workRequestEntity.WorkRequestType == WorkRequestType.Ledm)
                {
                    Tracer.DebugMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", WorkType=LEDM, Action=SendRequest");
                    client.ledmhttp(workRequestEntity.WorkRequest);
                }
                else if (workRequestEntity.WorkRequestType == WorkRequestType.Pml)
                {
                    Tracer.DebugMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", WorkType=PML, Action=SendRequest");
                    client.pml(workRequestEntity.WorkRequest);
                }

                // This races the reply against a 7500 ms delay. If the delay finishes first, the
                // request fails as ClientTimeout.
                var response = await Task.WhenAny(taskWork.Task, Task.Delay(7500));
                if (response == taskWork.Task)
                {
                    // WhenAny returned this task, so it has already completed and GetResult does
                    // not block. The task work is removed on both branches so entries don't pile
                    // up.
                    workRequestEntity.WorkResponse = taskWork.Task.GetAwaiter().GetResult();
                    workStreamManager.RemoveTaskWork(workRequestEntity.WorkRequest.WorkItemId);
                }
                else
                {
                    Tracer.WarningMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", Result=ClientTimeout");
                    workStreamManager.RemoveTaskWork(workRequestEntity.WorkRequest.WorkItemId);
                    throw new WebException("Unable to connect", WebExceptionStatus.ConnectFailure);
                }

                // An SNMP reply is passed as SnmpHttpWorkResponse. LEDM and PML replies are
                // converted against the parsed request so the answer matches its OIDs.
                if (workRequestEntity.WorkRequestType == WorkRequestType.Snmp)
                {
                    return HttpResponseMessageConverter.CreateSnmpResponse(workRequestEntity.WorkResponse as SnmpHttpWorkResponse);
                }
                if ((workRequestEntity.WorkRequestType == WorkRequestType.Ledm) ||
                    (workRequestEntity.WorkRequestType == WorkRequestType.Pml))
                {
                    return HttpResponseMessageConverter.CreateLedmPmlResponse(request, workRequestEntity.WorkResponse);
                }

                // Only reached if the work type is none of the three handled above.
                return new HttpResponseMessage(HttpStatusCode.NotFound);
            }
            catch (Exception e)
            {
                // WebException is rethrown with its stack intact. Any other exception is logged
                // with its message and any inner message, and becomes 404.
                if (e is WebException)
                {
                    throw;
                }
                Tracer.WarningMsg("et=SDA, SdaDeviceId=" + sdaDeviceId + ", Message=CaughtSnmp, Exception=" + e.Message + ", InnerException=" + e.InnerException?.Message);
                return new HttpResponseMessage(HttpStatusCode.NotFound);
            }
        }

        /// <summary>
        /// Returns the work stream registered for the device, or null, logging the connection id
        /// only when one is found.
        /// </summary>
        private WorkStream GetStreamInfo(string sdaDeviceId)
        {
            var streamInfo = workStreamManager.GetWorkStream(sdaDeviceId);
            if (streamInfo != null)
            {
                Tracer.DebugMsg("Retrieved workstream, sdaId=" + sdaDeviceId + ", connectionId=" + streamInfo.ClientId);
                return streamInfo;
            }
            return null;
        }
    }
}
