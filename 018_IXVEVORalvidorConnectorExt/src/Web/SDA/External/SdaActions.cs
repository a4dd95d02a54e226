using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Connector.Base.Web.External;
using IXVEVO.Ralvidor.Connector.Base.Web;
using IXVEVO.Ralvidor.Connector.Base.SDA;
using System.Web.Http.Description;
using IXVEVO.Ralvidor.Connector.Ext.Persist;
using IXVEVO.Ralvidor.Connector.Ext.Web.SDA.Models;
using Newtonsoft.Json;
using System.Xml.Linq;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.CommunicationLibrary.Snmp;
using System.Web.Http;
using System.IO;
using IXVEVO.Ralvidor.Connector.Ext.Poller;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;

namespace IXVEVO.Ralvidor.Connector.Ext.Web.SDA.External
{
    /// <summary>
    /// Accepts device announcements from the USB agent, matches them against cached devices and
    /// hands back an agent device id. Static state here is shared by every request, since Web API
    /// builds a new controller per request.
    /// </summary>
    public class DeviceAnnouncementController : BaseExternalController
    {
        /// <summary>
        /// Loaded once from the polling repository and then reused by every later request, so
        /// changes to that work item are not seen until the process restarts.
        /// </summary>
        private static DevicePollingWork CollectionWork;
        private static IPollingWorkProcessor PollingProcessor;

        /// <summary>
        /// Holds the UTC time collection was last kicked for each agent device id. It is static and
        /// stays in memory only, so entries do not survive a restart.
        /// </summary>
        private static readonly Dictionary<string, DateTime> KickWatcher = new Dictionary<string, DateTime>();

        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(DeviceAnnouncementController));

        private readonly IConfigFile configFile;
        private readonly IConnectorStateQuery connectorState;
        private readonly IDeviceDS deviceStore;
        private readonly DeviceComm.IDeviceCache deviceCache;
        private readonly IEnumerable<IPollingWorkProcessor> pollingProcessors;
        private readonly IDevicePollingWorkRepository pollingRepository;
        private readonly ISdaHolderDs sdaHolderDataStore;

        public DeviceAnnouncementController(IDeviceDS deviceStore, DeviceComm.IDeviceCache deviceCache, IConfigFile configFile, 
            IDevicePollingWorkRepository pollingRepository, IEnumerable<IPollingWorkProcessor> pollingProcessors,
            IConnectorStateQuery connectorState, ISdaHolderDs sdaHolderDataStore)
        {
            // Only the device store is guarded. The other dependencies are used without null
            // checks further down.
            Guard.ArgumentNotNull(deviceStore, nameof(deviceStore));

            this.configFile = configFile;
            this.deviceStore = deviceStore;
            this.deviceCache = deviceCache;
            this.pollingRepository = pollingRepository;
            this.pollingProcessors = pollingProcessors;
            this.connectorState = connectorState;
            this.sdaHolderDataStore = sdaHolderDataStore;
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpPost]
        [Route("usb/deviceAnnouncement")]
        [AllowAnonymousAccess]
        public HttpResponseMessage Post(DeviceAnnouncement announcement)
        {
            Guard.ArgumentNotNull(announcement, nameof(announcement));

            // Announcements are refused until the connector is registered, before the payload
            // itself is checked.
            if (!connectorState.IsRegistered)
            {
                Tracer.InfoMsg($"et=SDA, src={nameof(DeviceAnnouncement)}, msg=JAMCNotRegistered, mdl={announcement.Model}, sn={announcement.SerialNumber}");
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            // A model, at least one of the two serial number forms, a non-empty protocol list and
            // a host name are all required. Whitespace-only values count as missing.
            if (string.IsNullOrWhiteSpace(announcement.Model) ||
                    (string.IsNullOrWhiteSpace(announcement.SerialNumber) && string.IsNullOrWhiteSpace(announcement.SerialNumberSnmp)) ||
                    announcement.SupportedProtocols == null || announcement.SupportedProtocols.Count == 0 ||
                    string.IsNullOrWhiteSpace(announcement.HostName))
            {
                Tracer.InfoMsg($"et=SDA, src={nameof(DeviceAnnouncement)}, msg=InvalidAnnouncementData, hostName={announcement.HostName} mfg={announcement.Manufacturer}, mdl={announcement.Model}, " +
                    $"sn={announcement.SerialNumber}, sn_snmp={announcement.SerialNumberSnmp}, protocols=" +
                    $"{(announcement.SupportedProtocols == null ? "[]" : $"[{string.Join(",", announcement.SupportedProtocols)}]")}");
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            // Return that we are not enabled
            if (configFile.GetConfigItem("EnableDeviceAnnouncement", "False").Equals("False", StringComparison.OrdinalIgnoreCase))
            {
                Tracer.WarningMsg($"et=SDA, src={nameof(DeviceAnnouncement)}, msg=DADisabledJAM, mdl={announcement.Model}, sn={announcement.SerialNumber}");

                // A disabled feature still answers 200 OK, with Connect set to false and an empty
                // device id, so the agent can tell "off" apart from a rejected request.
                return CreateReturnMessage(HttpStatusCode.OK, false, string.Empty);
            }

            // Update the serial number to contain only the desired information
            var serialNumber = GetSerialNumber(announcement);
            // This catches an SNMP serial number that could not be decoded, even though the
            // announcement passed the earlier checks.
            if (string.IsNullOrWhiteSpace(serialNumber))
            {
                Tracer.InfoMsg($"et=SDA, src={nameof(DeviceAnnouncement)}, msg=InvalidSerialNumber, mdl={announcement.Model}, sn={serialNumber}");
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }
            // The announcement is changed in place so the stored copy holds the resolved serial
            // number and not only the SNMP form.
            announcement.SerialNumber = serialNumber;

            // Update the protocols to all be uppercase
            announcement.SupportedProtocols = announcement.SupportedProtocols.Select(protocol => protocol.ToUpperInvariant()).ToList();

            // Matching below needs the device list to be non-null. A null list throws inside the
            // try and is logged as an invalid device list.
            IReadOnlyCollection<DSDevice> devices = deviceStore.GetCachedDevices(true);

            // check for previous device already being in database
            DSDevice previouslyAnnouncedDevice = null;

            try
            {
                // The loop does not stop at the first hit, so when several cached devices match,
                // the last one in the list wins.
                foreach (var dsDevice in devices)
                {
                    // An identity with a null serial number throws here, and that exception ends
                    // the whole scan through the catch below.
                    if (dsDevice.DeviceIdentity != null && dsDevice.DeviceIdentity.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase))
                    {
                        if (DeviceComm.CommunicationHelper.CompareModelNames(dsDevice.DeviceIdentity.ModelName, dsDevice.MakeAndModelName, announcement.Model) || // cdm device model
                            (!string.IsNullOrWhiteSpace(dsDevice.SdaModel) && dsDevice.SdaModel.Equals(announcement.Model, StringComparison.OrdinalIgnoreCase))) // sda announcement device model
                        {
                            previouslyAnnouncedDevice = dsDevice;
                        }
                    }
                }
            }
            catch
            {
                Tracer.InfoMsg($"et=SDA, src={nameof(DeviceAnnouncement)}, msg=InvalidDeviceList");
            }

            // A device already known under the same id and the same host reuses its id. It is not
            // stored again.
            if (VerifySdaData(previouslyAnnouncedDevice, announcement.HostName))
            {
                Tracer.InfoMsg($"et=SDA, src={nameof(DeviceAnnouncement)}, msg=DevicePreviouslyAnnounced, sn={serialNumber}, sdaId={previouslyAnnouncedDevice?.SdaDeviceId}, devId={previouslyAnnouncedDevice?.DeviceIdentity.DeviceId}");

                //if the device is overdue for collection, try to kick OCV, since OCV will continue to attempt to collect the device until
                //it is complete, we don't want to kick OCV if the device is being collected right now. 
                Task.Run(() => CheckLastWorkTimeAsync(previouslyAnnouncedDevice, previouslyAnnouncedDevice?.SdaDeviceId));

                // Returning right away keeps the response from waiting on the collection check,
                // which can delay for ten seconds or more.
                return CreateReturnMessage(HttpStatusCode.OK, true, previouslyAnnouncedDevice?.SdaDeviceId);
            }

            string sdaId = string.Empty;
            // From here on, a matched device that failed verification has its id recovered or
            // reused so it keeps the same identity.
            if (previouslyAnnouncedDevice != null)
            {
                // device could have been previously archived and then provisioned and so the usb.{deviceId} 
                // has not been updated with the sda id. so deriving the sda id from the hostname. 
                // device still needs to be announced so that usb device object gets created in Cdm with new IP address

                // get the id from the host name if it exists
                if (string.IsNullOrWhiteSpace(previouslyAnnouncedDevice.SdaDeviceId) &&
                    previouslyAnnouncedDevice.Addressing != null && !string.IsNullOrWhiteSpace(previouslyAnnouncedDevice.Addressing.HostName) &&
                    previouslyAnnouncedDevice.Addressing.HostName.StartsWith("usb", StringComparison.OrdinalIgnoreCase) &&
                    !string.IsNullOrWhiteSpace(previouslyAnnouncedDevice.SdaModel))
                {
                    // Get the id from the Host Name if it exists
                    string hostName = previouslyAnnouncedDevice.Addressing.HostName;
                    // The last dotted segment of the host name is taken as the id. For example,
                    // "usb.host1.x.abc123" gives "abc123".
                    sdaId = hostName.Substring(hostName.LastIndexOf(".", StringComparison.Ordinal) + 1);
                }

                // When an SDA model and a stored id are present, the stored id replaces the value
                // taken from the host name. An empty result falls through to a newly generated id
                // below.
                if (!string.IsNullOrWhiteSpace(previouslyAnnouncedDevice.SdaModel) && !string.IsNullOrWhiteSpace(previouslyAnnouncedDevice.SdaDeviceId))
                {
                    sdaId = previouslyAnnouncedDevice.SdaDeviceId;
                }

                //update previously announced device if a different digital sender has been plugged into this device
                if (previouslyAnnouncedDevice?.Addressing?.HostName != null && announcement?.HostName != null)
                {
                    string[] deviceFields = previouslyAnnouncedDevice.Addressing.HostName.Split('.');
                    // Only four-part host names are rewritten. Segment 1 holds the host name of
                    // the device the agent is plugged into, so for example "usb.old.x.id" becomes
                    // "usb.new.x.id".
                    if (deviceFields.Length == 4 && deviceFields[1] != announcement.HostName)
                    {
                        deviceFields[1] = announcement.HostName;
                        string newHostName = string.Join(".", deviceFields);

                        // The cached device is changed before the cache post and the upsert, so
                        // both see the new host name.
                        previouslyAnnouncedDevice.Addressing.HostName = newHostName;

                        var device = new DiscoveredDevice
                        {
                            BitronicsId = previouslyAnnouncedDevice.BitronicsId,
                            HostName = newHostName,
                            Manufacturer = previouslyAnnouncedDevice.Manufacturer,
                            ModelName = previouslyAnnouncedDevice.DeviceIdentity.ModelName,
                            SerialNumber = previouslyAnnouncedDevice.DeviceIdentity.SerialNumber
                        };

                        if (string.IsNullOrWhiteSpace(sdaId))
                        {
                            sdaId = WorkStreamManager.GenerateSdaDeviceId();
                        }

                        deviceCache.PostSdaDevice(device, sdaId);

                        deviceStore.UpsertDevice(previouslyAnnouncedDevice);
                    }
                }
            }

            // An id is generated only when none could be recovered or reused.
            var finalSdaId = (string.IsNullOrWhiteSpace(sdaId)) ? WorkStreamManager.GenerateSdaDeviceId() : sdaId;

            // Any earlier record is removed first so that adding under the same id replaces the
            // record instead of failing as a duplicate.
            sdaHolderDataStore.RemoveSdaDevice(finalSdaId);
            if (!sdaHolderDataStore.AddSdaDevice(finalSdaId, announcement))
            {
                Tracer.InfoMsg($"et=SDA, src={nameof(DeviceAnnouncement)}, msg=UnableToStoreSdaData, sn={serialNumber}, sdaId={finalSdaId}");
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            // craft a nicely formatted list of protocols
            var protocols = announcement.SupportedProtocols.Aggregate(string.Empty, (current, protocol) => current + (protocol + ","));
            // This drops the trailing comma. The protocol list was checked to be non-empty, so the
            // string is never empty here.
            protocols = protocols.Remove(protocols.Length - 1);

            Tracer.InfoMsg($"et=SDA, src={nameof(DeviceAnnouncement)}, msg=SDADeviceAnnouncementBegin, sn={serialNumber}, sdaId={finalSdaId}, protocols={protocols}, sdaModel={announcement.Model}");

            // 201 Created marks a new or refreshed registration. The reuse path answers 200 OK
            // instead.
            return CreateReturnMessage(HttpStatusCode.Created, true, finalSdaId);
        }

        /// <summary>
        /// Decides whether overdue collection should be started for a device. A kick logged within
        /// the last polling interval holds back another one, so repeated announcements do not pile
        /// up work.
        /// </summary>
        private static bool CheckCollectionStatus(DateTime? collectionSuccessTime, TimeSpan pollingInterval, string sdaId)
        {
            bool kickOCV = false;

            //device has collected before
            if (collectionSuccessTime.HasValue)
            {
                //check last time that device has been collected
                //if device is not overdue, don't do anything
                var timeFromLastCollection = DateTime.UtcNow.Subtract(collectionSuccessTime.Value.ToUniversalTime());
                // The device counts as overdue once the time since its last success reaches the
                // full interval. For example, with a 3600 s interval, a success 3600 s ago is due.
                if (timeFromLastCollection.CompareTo(pollingInterval) >= 0)
                {
                    kickOCV = true;

                    //if there are records indicating that we already kicked OCV
                    if (KickWatcher.ContainsKey(sdaId))
                    {
                        //check to see if last time we kicked OCV is overdue. 
                        TimeSpan durationFromKicking = DateTime.UtcNow.Subtract(KickWatcher[sdaId]);

                        //as what we are doing here is to re-kicking OCV if kicking OCV is overdue(some unexpect case that we haven't foreseen), comparing with CollectionWork.IntervalInSeconds is rational
                        if (durationFromKicking.CompareTo(pollingInterval) < 0)
                        {
                            kickOCV = false;
                        }
                    }
                }
            }
            //device has never been collected
            else
            {
                // A device that has never collected is always due, limited only by the kick
                // history below.
                kickOCV = true;

                
                if (KickWatcher.ContainsKey(sdaId))
                {
                    //check to see if last time we kicked OCV is overdue. 
                    TimeSpan durationFromKicking = DateTime.UtcNow.Subtract(KickWatcher[sdaId]);
                    if (durationFromKicking.CompareTo(pollingInterval) < 0)
                    {
                        kickOCV = false;
                    }
                }
            }

            return kickOCV;
        }

        private static HttpResponseMessage CreateReturnMessage(HttpStatusCode status, bool connect, string deviceId)
        {
            // The acknowledgement body is JSON with the Connect flag and the device id.
            return new HttpResponseMessage(status)
            {
                Content = new StringContent(JsonConvert.SerializeObject(
                    new DeviceAcknowledgement
                    {
                        Connect = connect,
                        DeviceId = deviceId
                    }),
                    Encoding.UTF8, "application/json")
            };
        }

        /// <summary>
        /// Returns the plain serial number when one is given. Otherwise it decodes it from a base64
        /// SNMP response, and returns an empty string if that fails.
        /// </summary>
        private static string GetSerialNumber(DeviceAnnouncement announcement)
        {
            // The SerialNumber will be parsed from the SNMP string if it doesn't already exist
            if (!string.IsNullOrWhiteSpace(announcement.SerialNumber))
                return announcement.SerialNumber;

            // Create an snmp message from the snmp string
            V1V2CResponseMessage snmpResponse;
            try
            {
                var snmpMessageClient = new SnmpV1V2MessageClient();
                // Bad base64 or a bad SNMP payload throws here and is turned into an empty serial
                // number.
                snmpResponse = snmpMessageClient.MessageFactory.CreateResponse(Convert.FromBase64String(announcement.SerialNumberSnmp));
            }
            catch (Exception)
            {
                // If the snmp message is not parsed then return an empty string for the serial number
                return string.Empty;
            }

            // If the snmp message exists then the SerialNumber will be extracted (assuming that the first variable contains the serial number)
            var variable = snmpResponse.Variables.FirstOrDefault();
            if (null != variable && null != variable.Value)
            {
                // The first two characters of the decoded value are cut off. A value shorter than
                // two characters throws here, and nothing in this method catches it.
                return Encoding.UTF8.GetString((byte[])variable.Value).Remove(0, 2);
            }

            return string.Empty;
        }

        /// <summary>
        /// True only when the stored device already carries a full SDA record, and both the id in
        /// its host name and the host segment match this announcement. Any exception is treated as
        /// "not verified".
        /// </summary>
        private static bool VerifySdaData(DSDevice previouslyAnnouncedDevice, string announcedHostName)
        {
            try
            {
                var isValid = previouslyAnnouncedDevice != null &&
                              !string.IsNullOrWhiteSpace(previouslyAnnouncedDevice.SdaDeviceId) &&
                              !string.IsNullOrWhiteSpace(previouslyAnnouncedDevice.SdaProtocols) &&
                              previouslyAnnouncedDevice.Addressing != null && previouslyAnnouncedDevice.Addressing.HostName.StartsWith("usb.", StringComparison.OrdinalIgnoreCase);
                if (!isValid)
                {
                    return false;
                }

                var hostFields = previouslyAnnouncedDevice.Addressing.HostName.Split('.');
                var previousIdValue = previouslyAnnouncedDevice.SdaDeviceId as string;
                var possibleIdValue = hostFields[hostFields.Length - 1];

                // Devices without a stored SDA model are always sent through re-announcement, even
                // when the ids match.
                if (string.IsNullOrWhiteSpace(previouslyAnnouncedDevice.SdaModel))
                {
                    Tracer.InfoMsg($"et=SDA, src={nameof(VerifySdaData)}, msg=PreviousSdaModelNullReannounce, sdaId={previousIdValue}, hostSdaId={possibleIdValue}");
                    //re-announce when sda model is null
                    return false;
                }

                // The id is compared case-sensitively, while the host name just below is compared
                // ignoring case.
                var sdaIdsMatch = previousIdValue.Equals(possibleIdValue, StringComparison.Ordinal);
                if (!sdaIdsMatch)
                {
                    Tracer.InfoMsg($"et=SDA, src={nameof(VerifySdaData)}, msg=PreviousIdsMismatch, sdaId={previousIdValue}, hostSdaId={possibleIdValue}");
                }

                // Segment 1 of "usb.<host>...." is the host name the device was last announced
                // from.
                var previousArpDevice = hostFields[1];
                var hostNamesMatch = previousArpDevice.Equals(announcedHostName, StringComparison.OrdinalIgnoreCase);
                if (!hostNamesMatch)
                {
                    Tracer.InfoMsg($"et=SDA, src={nameof(VerifySdaData)}, msg=PreviousHostNamesMismatch, hostName={announcedHostName}, previousHostName={previousArpDevice}");
                }

                return sdaIdsMatch && hostNamesMatch;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Runs in the background after the response is sent. Exceptions here are not observed by
        /// the request. Only the kick history is locked; the other shared statics are used without locking.
        /// </summary>
        private async Task CheckLastWorkTimeAsync(DSDevice announcedDevice, string sdaId)
        {
            if (CollectionWork == null)
            {
                // Work item 10 is the collection work definition used for overdue kicks.
                CollectionWork = await pollingRepository.GetByIdAsync(10);
            }

            if (CollectionWork == null)
            {
                return;
            }

            // This reads the device identity's DeviceId.Value below. A device without one throws,
            // and that is lost inside the background task.
            bool kickOCV;
            lock (KickWatcher)
            {
                kickOCV = CheckCollectionStatus(announcedDevice.DataCollectionLastSuccess, TimeSpan.FromSeconds(CollectionWork.IntervalInSeconds), sdaId);
            }

            if (kickOCV)
            {
                if (PollingProcessor == null)
                {
                    // The first processor that can handle the collection work is cached for every
                    // later request.
                    foreach (var processor in pollingProcessors)
                    {
                        if (processor.CanHandle(CollectionWork.DevicePollingWorkId))
                        {
                            PollingProcessor = processor;
                            break;
                        }
                    }
                }

                if (PollingProcessor == null)
                {
                    return;
                }

                // Waits ten seconds before kicking collection.
                await Task.Delay(10000);

                Tracer.InfoMsg($"et=SDA, src={nameof(DeviceAnnouncement)}, msg=Kicking OCV, deviceId={announcedDevice.DeviceIdentity.DeviceId.Value}, sdaId={sdaId}");

                // The kick time is recorded before the work starts, so concurrent announcements
                // inside the interval are held back even if this run fails.
                lock (KickWatcher)
                {
                    if (KickWatcher.ContainsKey(sdaId))
                    {
                        KickWatcher[sdaId] = DateTime.Now.ToUniversalTime();
                    }
                    else
                    {
                        KickWatcher.Add(sdaId, DateTime.Now.ToUniversalTime());
                    }
                }

                // A copy of the collection work aimed at this single device. The correlation data
                // gets a new dictionary so per-device changes do not touch the shared work item.
                var overdueWork = new OverdueDevicePollingWork()
                {
                    DeviceId = announcedDevice.DeviceIdentity.DeviceId.Value,
                    ARPollingData = CollectionWork.ARPollingData,
                    ConfigItems = CollectionWork.ConfigItems,
                    CorrelationData = new Dictionary<string, string>(CollectionWork.CorrelationData),
                    DevicePollingWorkId = CollectionWork.DevicePollingWorkId,
                    IntervalInSeconds = CollectionWork.IntervalInSeconds
                };

                await Task.Run(() => PollingProcessor.ProcessPollingWorkAsync(overdueWork, default(CancellationToken)));
            }
        }
    }

    /// <summary>
    /// Provides the JAMC with a binary installation file to upgrade its software
    /// </summary>
    public class SoftwareDownloadController : BaseExternalController
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(SoftwareDownloadController));

        /// <summary>
        /// Returns an octet stream with the application upgrade file included
        /// </summary>
        /// <returns></returns>
        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpGet]
        [Route("software")]
        [AllowAnonymousAccess]
        public HttpResponseMessage Get()
        {
            // All five download controllers serve the same installer file name from different
            // version folders. A missing file returns 204 No Content and not 404.
            FileStream fileStream = null;
            try
            {
                // get the executing directory and find the upgrade msi from the relative path
                var currentDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                var file = currentDirectory + @"\..\IXVEVO Smart Device Agent\HPSmartDeviceAgentUpgrade.msi";

                // check to see if we can find the file as expected
                if (!System.IO.File.Exists(file))
                {
                    Tracer.ErrorMsg($"et=SDA, msg=Unable to find upgrade msi");
                    return new HttpResponseMessage(HttpStatusCode.NoContent);
                }

                // open a stream to the upgrade msi
                fileStream = new FileStream(file, FileMode.Open, FileAccess.Read);

                // build and return the response message
                HttpResponseMessage result = new HttpResponseMessage(HttpStatusCode.OK) { Content = new StreamContent(fileStream) };
                // Ownership of the stream passes to the response content, so the finally block
                // must not dispose it.
                fileStream = null;  // clear this to keep from disposing the object...

                result.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
                result.Content.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment") { FileName = "HPSmartDeviceAgentUpgrade.msi" };
                return result;
            }
            catch (Exception e)
            {
                Tracer.ErrorMsg($"et=SDA, src=SoftwareDownload, msg=Caught exception", e);
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }
            finally
            {
                // dispose of the filestream if it does not get disposed of above...
                fileStream?.Dispose();
            }
        }
    }

    /// <summary>
    /// Provides the JAMC with a binary installation file to upgrade its software
    /// </summary>
    public class SoftwareDownloadV2Controller : BaseExternalController
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(SoftwareDownloadController));

        /// <summary>
        /// Returns an octet stream with the application upgrade file included
        /// </summary>
        /// <returns></returns>
        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpGet]
        [Route("v2/software")]
        [AllowAnonymousAccess]
        public HttpResponseMessage Get()
        {
            FileStream fileStream = null;
            try
            {
                // get the executing directory and find the upgrade msi from the relative path
                var currentDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                var file = currentDirectory + @"\..\IXVEVO Smart Device Agent\v2\HPSmartDeviceAgentUpgrade.msi";

                // check to see if we can find the file as expected
                if (!System.IO.File.Exists(file))
                {
                    Tracer.ErrorMsg($"et=SDA, msg=Unable to find upgrade msi");
                    return new HttpResponseMessage(HttpStatusCode.NoContent);
                }

                // open a stream to the upgrade msi
                fileStream = new FileStream(file, FileMode.Open, FileAccess.Read);

                // build and return the response message
                HttpResponseMessage result = new HttpResponseMessage(HttpStatusCode.OK) { Content = new StreamContent(fileStream) };
                fileStream = null;  // clear this to keep from disposing the object...

                result.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
                result.Content.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment") { FileName = "HPSmartDeviceAgentUpgrade.msi" };
                return result;
            }
            catch (Exception e)
            {
                Tracer.ErrorMsg($"et=SDA, src=SoftwareDownload, msg=Caught exception", e);
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }
            finally
            {
                // dispose of the filestream if it does not get disposed of above...
                fileStream?.Dispose();
            }
        }
    }

    /// <summary>
    /// Provides the JAMC with a binary installation file to upgrade its software
    /// </summary>
    public class SoftwareDownloadV3Controller : BaseExternalController
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(SoftwareDownloadController));

        /// <summary>
        /// Returns an octet stream with the application upgrade file included
        /// </summary>
        /// <returns></returns>
        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpGet]
        [Route("v3/software")]
        [AllowAnonymousAccess]
        public HttpResponseMessage Get()
        {
            FileStream fileStream = null;
            try
            {
                // get the executing directory and find the upgrade msi from the relative path
                var currentDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                var file = currentDirectory + @"\..\IXVEVO Smart Device Agent\v3\HPSmartDeviceAgentUpgrade.msi";

                // check to see if we can find the file as expected
                if (!System.IO.File.Exists(file))
                {
                    Tracer.ErrorMsg($"et=SDA, msg=Unable to find upgrade msi");
                    return new HttpResponseMessage(HttpStatusCode.NoContent);
                }

                // open a stream to the upgrade msi
                fileStream = new FileStream(file, FileMode.Open, FileAccess.Read);

                // build and return the response message
                HttpResponseMessage result = new HttpResponseMessage(HttpStatusCode.OK) { Content = new StreamContent(fileStream) };
                fileStream = null;  // clear this to keep from disposing the object...

                result.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
                result.Content.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment") { FileName = "HPSmartDeviceAgentUpgrade.msi" };
                return result;
            }
            catch (Exception e)
            {
                Tracer.ErrorMsg($"et=SDA, src=SoftwareDownload, msg=Caught exception", e);
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }
            finally
            {
                // dispose of the filestream if it does not get disposed of above...
                fileStream?.Dispose();
            }
        }
    }

    /// <summary>
    /// Provides the JAMC with a binary installation file to upgrade its software
    /// </summary>
    public class SoftwareDownloadV4Controller : BaseExternalController
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(SoftwareDownloadController));

        /// <summary>
        /// Returns an octet stream with the application upgrade file included
        /// </summary>
        /// <returns></returns>
        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpGet]
        [Route("v4/software")]
        [AllowAnonymousAccess]
        public HttpResponseMessage Get()
        {
            FileStream fileStream = null;
            try
            {
                // get the executing directory and find the upgrade msi from the relative path
                var currentDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                var file = currentDirectory + @"\..\IXVEVO Smart Device Agent\v4\HPSmartDeviceAgentUpgrade.msi";

                // check to see if we can find the file as expected
                if (!System.IO.File.Exists(file))
                {
                    Tracer.ErrorMsg($"et=SDA, msg=Unable to find upgrade msi");
                    return new HttpResponseMessage(HttpStatusCode.NoContent);
                }

                // open a stream to the upgrade msi
                fileStream = new FileStream(file, FileMode.Open, FileAccess.Read);

                // build and return the response message
                HttpResponseMessage result = new HttpResponseMessage(HttpStatusCode.OK) { Content = new StreamContent(fileStream) };
                fileStream = null;  // clear this to keep from disposing the object...

                result.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
                result.Content.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment") { FileName = "HPSmartDeviceAgentUpgrade.msi" };
                return result;
            }
            catch (Exception e)
            {
                Tracer.ErrorMsg($"et=SDA, src=SoftwareDownload, msg=Caught exception", e);
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }
            finally
            {
                // dispose of the filestream if it does not get disposed of above...
                fileStream?.Dispose();
            }
        }
    }

    /// <summary>
    /// Provides the JAMC with a binary installation file to upgrade its software
    /// </summary>
    public class SoftwareDownloadV5Controller : BaseExternalController
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(SoftwareDownloadController));

        /// <summary>
        /// Returns an octet stream with the application upgrade file included
        /// </summary>
        /// <returns></returns>
        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpGet]
        [Route("v5/software")]
        [AllowAnonymousAccess]
        public HttpResponseMessage Get()
        {
            FileStream fileStream = null;
            try
            {
                // get the executing directory and find the upgrade msi from the relative path
                var currentDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                var file = currentDirectory + @"\..\IXVEVO Smart Device Agent\v5\HPSmartDeviceAgentUpgrade.msi";

                // check to see if we can find the file as expected
                if (!System.IO.File.Exists(file))
                {
                    Tracer.ErrorMsg($"et=SDA, msg=Unable to find upgrade msi");
                    return new HttpResponseMessage(HttpStatusCode.NoContent);
                }

                // open a stream to the upgrade msi
                fileStream = new FileStream(file, FileMode.Open, FileAccess.Read);

                // build and return the response message
                HttpResponseMessage result = new HttpResponseMessage(HttpStatusCode.OK) { Content = new StreamContent(fileStream) };
                fileStream = null;  // clear this to keep from disposing the object...

                result.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
                result.Content.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment") { FileName = "HPSmartDeviceAgentUpgrade.msi" };
                return result;
            }
            catch (Exception e)
            {
                Tracer.ErrorMsg($"et=SDA, src=SoftwareDownload, msg=Caught exception", e);
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }
            finally
            {
                // dispose of the filestream if it does not get disposed of above...
                fileStream?.Dispose();
            }
        }
    }

}
