/*
 * Wraps one discovery instance and receives its completion and device-resolved events through
 * IEventListener, turning them into PrinterIdentificationTicket batches and a completion result
 * for the client delegates. PopulateTicket converts each resolved node, and the result goes into a
 * pending batch. That batch is handed to the nodes-resolved delegate each time it reaches the
 * slicing count, and once more at completion if it is not empty. A second collection keeps every
 * ticket of the run, for proxy duplicate checks and for the total count reported at completion.
 * Callers call StartListeningToEvents before starting discovery, and the completion branch
 * unsubscribes again. Both event branches lock the agent, so collection updates and flushes never
 * interleave.
 */
using System;
using System.Collections.Generic; 
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework; 
using IXVEVO.Imaging.Wjp.Moabdevice.Client; 

using IXVEVO.Imaging.Wjp.Discovery.Client;
using System.Text.RegularExpressions;

namespace IXVEVO.IndependentDiscovery
{   
    /// <summary>
    /// This class is a wrapper class which is used to make discovery calls in yellowjacket layer and it hides all the 
    /// MOAB Event Calls and converts into our own event logic 
    /// 
    /// </summary>
    partial class DiscoveryAgent : IEventListener
    {
        #region DiscoveryCompleted Delegate
        /// <summary>
        /// Delegate for the Discovery Completed callback function implemented by the client
        /// </summary>
        /// <param name="discoveryId"></param>
        /// <param name="result"></param>
        /// <param name="totalCount"></param>
        private delegate void DiscoveryCompleted(Guid discoveryId, DiscoveryResult result, int totalCount);
        #endregion

        #region NodesResolved Delegate
        /// <summary>
        /// Delegate for the node found callback function implemented by the client
        /// </summary>
        /// <param name="ticket"></param>
        private delegate void NodesResolved(PrinterIdentificationTicketCollection ticket);
        #endregion

        #region Private Member Variables
        /// <summary>
        /// Keep the instance of ITracer
        /// </summary>
        private static readonly ITracer _tracer = InstrumentationFactory.CreateTracer(typeof(DiscoveryAgent));
       
        List<IEventSubscription> _eventDiscoveryList = new List<IEventSubscription>();
        /// <summary>
        /// Exposed through DiscoveryInstance; the agents below reach its discovery manager,
        /// resolvers and event router through it.
        /// </summary>
        IndyDiscovery _discovery;

        /// <summary>
        /// Pending batch for the nodes-resolved delegate. After each hand-off it is replaced with a
        /// new collection rather than cleared, so the collection passed to the delegate is not
        /// changed afterwards.
        /// </summary>
        PrinterIdentificationTicketCollection _tickets;
        /// <summary>
        /// Every ticket added during the current run, never sliced. It is used to skip proxy
        /// duplicates and as the total count at completion, and is reset once completion has been
        /// reported.
        /// </summary>
        PrinterIdentificationTicketCollection _ticketsCopy;

        NodesResolved _nodesResolvedDelegate;
        DiscoveryCompleted _discoveryCompletedDelegate;

        private readonly IDiscoveryObject _callBackObject;
        /// <summary>
        /// Batch size: the pending batch is flushed when its count equals this value.
        /// </summary>
        private readonly int _notificationSlicingValue;
        #endregion

        #region Properties

        #region Discovery
        /// <summary>
        /// Returns the actual EAP Discovery Object
        /// </summary>
        public IndyDiscovery DiscoveryInstance
        {
            get
            {
                return _discovery;
            }
        }
        #endregion

        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public DiscoveryAgent(IDiscoveryObject clientCallBackObject, int notificationSlicingCount)
        {
            _callBackObject = clientCallBackObject;
            _notificationSlicingValue = notificationSlicingCount;

            this.Initialize();
        }


        #endregion

        #region IEventListener Members
        /// <summary>
        /// This function is invoke when the Event Router detects an even which has a subscription entry for this object 
        /// </summary>
        /// <param name="evt"></param>
        public void OnEvent(Event evt)
        {
            // Convert all the MOAB Events and convert in Independent format before invoking client callback functions 
            if (evt is EventDiscoveryComplete)
            {
                // The resolved branch takes the same lock, so a completion cannot run while a
                // resolved event is still adding to or flushing the collections.
                lock (this)
                {
                    _tracer.Debug("OnEvent() - EventDiscoveryComplete - start cleanup");
                    // Unsubscribing comes first, before the final flush and the completion
                    // callback.
                    StopListeningToEvents();

                    // Flushes the partial batch left below the slicing count. Example: with
                    // slicing 10 and 23 tickets, batches of 10 and 10 go out while resolving and
                    // the last 3 go out here.
                    if (_tickets.Count > 0)
                    {
                        ThreadUtil.FireAndForget(_nodesResolvedDelegate, _tickets);
                        _tickets = new PrinterIdentificationTicketCollection();
                    }
                    var completedEvent = (EventDiscoveryComplete)evt;
                    // The discovery id is reported to MultipleRequestsThreadSafe before the
                    // client's completion callback is fired.
                    MultipleRequestsThreadSafe.OnComplete(completedEvent.GuidDiscovery);

                    // Only Failure and Stopped are mapped through; any other underlying result
                    // becomes Success.
                    DiscoveryResult result = DiscoveryResult.Success;
                    switch (completedEvent.Result)
                    {
                        case IXVEVO.Imaging.Wjp.Discovery.Client.DiscoveryResult.Failure:
                            result = DiscoveryResult.Failure;
                            break;
                        case IXVEVO.Imaging.Wjp.Discovery.Client.DiscoveryResult.Stopped:
                            result = DiscoveryResult.Stopped;
                            break;
                        default:
                            result = DiscoveryResult.Success;
                            break;
                    }

                    _tracer.Debug("OnEvent() - EventDiscoveryComplete - fire callback - GUID : " + completedEvent.GuidDiscovery.ToString() + ", result : " + result.ToString());
                    // The total is the size of the run-wide copy, not of the last batch; in the
                    // example above it is 23.
                    ThreadUtil.FireAndForget(_discoveryCompletedDelegate, completedEvent.GuidDiscovery, result,
                      _ticketsCopy.Count);

                    // The following situation had need to avoid in the frist call for each DP 
                    if (_ticketsCopy.Count > 0)
                    {
                        // Replacing the copy lets the next run start with an empty duplicate list
                        // and a count of zero; when the copy is already empty there is nothing to
                        // replace.
                        _ticketsCopy = new PrinterIdentificationTicketCollection();
                    }
                }
            }
            else if (evt is EventDiscoveryDeviceResolved)
            {
                lock (this) 
                {
                    var deviceResolvedEvent = (EventDiscoveryDeviceResolved)evt;
                    // Stays true unless the loop below finds the node to be a proxy duplicate.
                    Boolean convert = true;
                    // avoid duplicate for the discovery repeated by NKA on different IPs
                    if(deviceResolvedEvent.ResolvedDeviceNode != null &&
                        deviceResolvedEvent.ResolvedDeviceNode.DeviceModel != null &&
                        deviceResolvedEvent.ResolvedDeviceNode.SerialNum != null &&
                        deviceResolvedEvent.ResolvedDeviceNode.DeviceType != null)
                    {
                        // The duplicate check runs only when the node has a model, serial number
                        // and device type; a node missing any of these is always converted.
                        foreach (PrinterIdentificationTicket results in _ticketsCopy)
                        {
                            // A node is skipped only if an earlier ticket of this run has the same
                            // model and serial number and the new node's device type contains the
                            // exact uppercase text PROXY. The first node seen for a device is
                            // therefore always kept.
                            if (results.ModelName == deviceResolvedEvent.ResolvedDeviceNode.DeviceModel &&
                                results.SerialNumber == deviceResolvedEvent.ResolvedDeviceNode.SerialNum && 
                                deviceResolvedEvent.ResolvedDeviceNode.DeviceType.Contains("PROXY"))
                            {
                                convert = false;
                                break;
                            }
                        }
                    }

                    if (convert)
                    {
                        PrinterIdentificationTicket ticket = PopulateTicket(deviceResolvedEvent.ResolvedDeviceNode);
                        // A null ticket means IsLPDWWSupport was null; such a node goes into
                        // neither collection and does not count toward the total.
                        if (ticket != null)
                        {
                            _tickets.Add(ticket);
                            // The second PopulateTicket call builds a separate ticket object, so
                            // the copy shares no instances with the batches handed to the
                            // delegate.
                            _ticketsCopy.Add(PopulateTicket(deviceResolvedEvent.ResolvedDeviceNode));
                        }
                    }

                    // Scenario need threshold
                    if (_tickets.Count == _notificationSlicingValue)
                    {
                        _tracer.Debug("OnEvent() - EventDiscoveryDeviceResolved - fire callback");
                        ThreadUtil.FireAndForget(_nodesResolvedDelegate, _tickets);
                        // A fresh collection is created rather than calling Clear, because the
                        // previous one was just passed to the delegate.
                        _tickets = new PrinterIdentificationTicketCollection();
                    }
                }
            }
        }

        /// <summary>
        /// When yellowjacket layer can't generate EventDiscoveryComplete in Moab, we need send it in app code directly.
        /// </summary>
        public void SendDiscoveryComplete(Guid id, DiscoveryResult result, int totalCount)
        {
            _tracer.Debug("SendDiscoveryComplete() - EventDiscoveryComplete - fire callback - GUID : " + id.ToString() + ", result : " + result.ToString());
            // Unlike the completion branch of OnEvent, this does not unsubscribe, flush the
            // pending batch or call MultipleRequestsThreadSafe.OnComplete. The callers in this
            // document make the OnComplete call themselves.
            ThreadUtil.FireAndForget(_discoveryCompletedDelegate, id, result, totalCount);
        }

        /// <summary>
        /// This API can be used by DP to subscribe/register for the callback notifications from yellowJacket layer
        /// </summary>
        public void StartListeningToEvents()
        {
            _tracer.Debug("StartListeningToEvents() - subscribe to core events");
            // Registers this agent as listener for both event types on the discovery instance's
            // router; the agents call this before starting discovery.
            _discovery.EventRouter.SubscribeEvent(this, typeof(EventDiscoveryComplete));
            _discovery.EventRouter.SubscribeEvent(this, typeof(EventDiscoveryDeviceResolved));
        }

        public void StopListeningToEvents()
        {
            _tracer.Debug("StopListeningToEvents() - unsubscribe to core events");
            _discovery.EventRouter.UnsubscribeEvent(this, typeof(EventDiscoveryComplete));
            _discovery.EventRouter.UnsubscribeEvent(this, typeof(EventDiscoveryDeviceResolved));
        }
        #endregion

        /// <summary>
        /// Copies a resolved node into a new ticket. Returns null when the node's IsLPDWWSupport is
        /// null, and rewrites Mcid and BitronicsId when BitronicsId carries a CDMDIS firmware
        /// field.
        /// </summary>
        private PrinterIdentificationTicket PopulateTicket(DeviceNode node)
        {
            PrinterIdentificationTicket ticket = new PrinterIdentificationTicket();
            AssignIpAddress(node, ticket);
            ticket.MacAddress = node.AddressMac;

            ticket.DiscoveryID = node.GuidDiscovery;
            ticket.HostName = SetHostName(node);
            ticket.SerialNumber = node.SerialNum;
            ticket.ModelName = node.DeviceModel;
            ticket.BitronicsId = node.BitronicsId;
            ticket.DeviceClass = node.DeviceClass;
            ticket.DeviceType = node.DeviceType;
            ticket.DeviceManufacturer = node.DeviceManufacturer;
            ticket.GdStatusId = node.GdStatusId;
            ticket.IpPrintPort = node.IpPrintPort;
            ticket.NicModel = node.NicModel;
            ticket.NicVersion = node.NicVersion;
            ticket.NicManufacturer = node.NicManufacturer;
            ticket.NumberOfPorts = node.NumPorts;
            ticket.PrinterFirmwareVersion = node.PrinterFirmwareVersion;
            ticket.Port = node.Port;
            ticket.ResourceMibId = node.ResMibId;
            // The Mcid from DiscoveredMcid may be replaced further down by the firmware-based
            // value.
            ticket.Mcid = DiscoveredMcid.ParseMcid(node);
            ticket.FamilyName = DiscoveredMcid.ParseFamilyName(node);
            ticket.ModelNumber = node.ModellNum;
            ticket.SnmpPort = node.SnmpPort;
            ticket.SnmpState = node.SnmpState;
            ticket.StandardPrinterId = node.StandardPrinterId;
            ticket.StandardPrinterMib = node.StdPrinterMib;
            ticket.SystemDescription = node.SysDesc;
            ticket.SytemName = node.SysName;
            ticket.DownloadImageState = node.DownloadImageState;

            ticket.ResolvedOids = node.ResolvedOids;
            
            // The node is logged as an error with its identifying fields, each printed as None
            // when empty, and is excluded by returning null.
            if (node.IsLPDWWSupport == null)
            {
                _tracer.Error(string.Format("DiscoveryId={0}, ModelName={1}, ", node.GuidDiscovery, GetTraceString(ticket.ModelName)) +
                        "SerialNumber=" + GetTraceString(ticket.SerialNumber) + ", IPv4Address=" + GetTraceString(ticket.IPv4Address) +
                        ", IPv6Address=" + GetTraceString(ticket.Ipv6Address) +
                        ", msg=Node returned unexpected value for IsLpdwwSupported. Excluding it from results.");
                return null;
            }
            else
                ticket.IsLpdwwSupported = (bool)node.IsLPDWWSupport;

            string fw = string.Empty;

            // CDMDIS=<MCtype>47;<CommonSvcVer>4.0;<CDMVer>3.0;
            //FW: 231.8.0;IN:DN1117cdw httpd 8.8.8;x:qu.bin;DM:dn1117_mb_cnga3;DT:0x00067cfe2c2ef49;PP:PTF;PPV:x.x.x;PI:000000000000;PF:0x00000000;HA:0x00067cfe2c2ef4a;

            if (!string.IsNullOrEmpty(node.BitronicsId) && node.BitronicsId.Contains("CDMDIS"))
            {
                // A lookbehind on FW: and a lazy match up to the next semicolon take the text of
                // the first FW field, so ...;FW:1.2;... yields 1.2. With no semicolon after FW:
                // the match is empty and nothing is changed.
                fw = Regex.Match(node.BitronicsId, "(?<=" + "FW:" + ").*?(?=;)").Value;

                if (!string.IsNullOrEmpty(fw)) // Final Check to make sure we have a valid "FW:231.8.0;" string)
                {
                    // Keeps the first three characters, so "231.8.0" gives "231". A shorter value
                    // is kept whole.
                    string SignificantVersion = fw.Substring(0, Math.Min(3, fw.Length)).Trim();
                    // Mcid is replaced, not merged, with a fixed MF/CDM prefix plus the shortened
                    // version, giving for example MCType:MF|MCLevel:CDM|MCVersion:231.
                    ticket.Mcid = "MCType:MF|MCLevel:CDM|MCVersion:" + SignificantVersion; // should contain at least 2 chars before CDVER only send Firmware CDM version.
                    // The same version is appended to the ticket's BitronicsId as an MCT/MCL/MCV
                    // group; the node's own value is unchanged.
                    ticket.BitronicsId = ticket.BitronicsId + "MCT:MF;MCL:CDM;MCV:" + SignificantVersion + ";";
                }
            }

            _tracer.Debug("PopulateTicket - SystemUpTime is {0}", node.SysUpTime);
            
            return ticket;
        }

        /// <summary>
        /// Used in the error trace so that null or empty values print as None.
        /// </summary>
        private static string GetTraceString(string candidateValue)
        {
            return string.IsNullOrEmpty(candidateValue) ? "None" : candidateValue;
        }

        /// <summary>
        /// Drops a host name that disagrees with the system name. When both are non-empty and the
        /// host name does not start with the system name, ignoring case, null is returned. Example:
        /// system name printer1 keeps PRINTER1.local but not hostB. If either value is empty, the
        /// host name is returned as is.
        /// </summary>
        private static string SetHostName(DeviceNode node)
        {
            if(!string.IsNullOrEmpty(node.SysName) && 
                !string.IsNullOrEmpty(node.Hostname) &&
                !node.Hostname.ToUpperInvariant().StartsWith(node.SysName.ToUpperInvariant()))
            {
                return null;
            }
            return node.Hostname;
        }

        /// <summary>
        /// IPv4 is copied whenever present. For IPv6, only the first non-null of global unicast,
        /// unique local, site local, link local and other is kept, so a node with both a global and
        /// a link-local address reports the global one. Absent addresses leave the ticket fields
        /// untouched.
        /// </summary>
        private static void AssignIpAddress(DeviceNode node, PrinterIdentificationTicket pITicket)
        {
            if (node.AddressIpv4 != null)
            {
                pITicket.IPv4Address = node.AddressIpv4.ToString();
            }
            if (node.AddressIpv6GlobalUnicast != null)
            {
                pITicket.Ipv6Address = node.AddressIpv6GlobalUnicast.ToString();
                return;
            }
            if (node.AddressIpv6UniqueLocal != null)
            {
                pITicket.Ipv6Address = node.AddressIpv6UniqueLocal.ToString();
                return;
            }
            if (node.AddressIpv6SiteLocal != null)
            {
                pITicket.Ipv6Address = node.AddressIpv6SiteLocal.ToString();
                return;
            }
            if (node.AddressIpv6LinkLocal != null)
            {
                pITicket.Ipv6Address = node.AddressIpv6LinkLocal.ToString();
                return;
            }
            if (node.AddressIpv6Other != null)
            {
                pITicket.Ipv6Address = node.AddressIpv6Other.ToString();
                return;
            }
        }
    }
}
