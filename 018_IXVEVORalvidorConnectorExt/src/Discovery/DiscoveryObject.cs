using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.IndependentDiscovery;

namespace IXVEVO.Ralvidor.Connector.Ext.Discovery
{
    /// <summary>
    /// Adapts discovery-engine callbacks for one job into DiscoveryResponse messages passed to the
    /// callback. One instance per job; the progress counter lives on the instance.
    /// </summary>
    internal class DiscoveryObject : IDiscoveryObject
    {
        private readonly Guid localJobId;
        private readonly long? jobId;
        private readonly IDictionary<string, string> correlationData;
        private readonly Action<Guid, IDictionary<string, string>, DiscoveryResponse> callback;
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(DiscoveryObject));
        private int numberOfCallbacksReceived;
        private int totalDeviceCount;

        public DiscoveryObject(Guid localJobId, long? jobId,
            IDictionary<string, string> correlationData,
            Action<Guid, IDictionary<string, string>, DiscoveryResponse> callback)
        {
            // The null branch in SendResponse cannot be reached through this constructor, because
            // a null callback is rejected here.
            Guard.ArgumentNotNull(callback, nameof(callback));
            this.localJobId = localJobId;
            this.jobId = jobId;
            this.correlationData = correlationData;
            this.callback = callback;
        }

        /// <summary>
        /// Called once at the end of a job. totalCount is stored before CreateResponse so that the
        /// success log can report it.
        /// </summary>
        public virtual void DiscoveryComplete(Guid discoveryId, DiscoveryResult result, int totalCount)
        {
            totalDeviceCount = totalCount;
            var response = CreateResponse(result);
            SendResponse(response);
        }

        /// <summary>
        /// May be called many times per job. Each non-empty batch becomes one Active response. A
        /// null or empty batch sends nothing and leaves the progress counter unchanged.
        /// </summary>
        public virtual void NodesDiscovered(PrinterIdentificationTicketCollection tickets)
        {
            Tracer.InfoMsg("Discovered devices: jobId={0}, deviceCount={1}", null, jobId, tickets?.Count);
            if (tickets == null || tickets.Count <= 0) return;

            foreach (var ticket in tickets)
            {
                var logData = new List<string>();
                if (jobId != null) logData.Add("jobId=" + jobId);
                if (!string.IsNullOrWhiteSpace(ticket.ModelName)) logData.Add("modelName=" + ticket.ModelName);
                if (!string.IsNullOrWhiteSpace(ticket.SerialNumber)) logData.Add("serialNumber=" + ticket.SerialNumber);
                if (!string.IsNullOrWhiteSpace(ticket.MacAddress)) logData.Add("macAddress=" + ticket.MacAddress);
                if (!string.IsNullOrWhiteSpace(ticket.IPv4Address)) logData.Add("ipAddress=" + ticket.IPv4Address);
                if (!string.IsNullOrWhiteSpace(ticket.HostName)) logData.Add("hostName=" + ticket.HostName);
                if (!string.IsNullOrWhiteSpace(ticket.FamilyName)) logData.Add("familyName=" + ticket.FamilyName);
                logData.Add("isLpdww=" + ticket.IsLpdwwSupported);
                Tracer.InfoMsg("Discovered: " + string.Join(", ", logData));
            }

            // The whole batch is logged before conversion, so every ticket appears in the log even
            // if conversion throws.
            var devices = CreateDevices(tickets);
            var response = CreateResponse(devices);
            SendResponse(response);
        }

        protected DiscoveryResponse CreateResponse(IEnumerable<DiscoveredDevice> devices)
        {
            var response = new DiscoveryResponse
            {
                JobId = jobId,
                Status = DiscoveryResponseStatus.Active.ToString(),
            };

            // Progress is a count of batches, not a real percentage. It stops at 99 so that only
            // completion reports 100, which the schedule manager treats as done. For example, the
            // 150th batch still reports 99.
            if (numberOfCallbacksReceived < 99)
                numberOfCallbacksReceived++;
            response.PercentComplete = numberOfCallbacksReceived;

            response.Devices = devices.ToArray();
            return response;
        }

        /// <summary>
        /// A cancelled job returns null, and SendResponse then sends nothing, so no final status
        /// reaches the caller. A failure reports 0 percent with status Failed.
        /// </summary>
        protected DiscoveryResponse CreateResponse(DiscoveryResult result)
        {
            var response = new DiscoveryResponse
            {
                JobId = jobId,
                PercentComplete = 0,
            };

            switch (result)
            {
                case DiscoveryResult.Success:
                    Tracer.InfoMsg("Discovery completed. deviceCount={0}", null, totalDeviceCount);
                    response.PercentComplete = 100;
                    response.Status = DiscoveryResponseStatus.Done.ToString();
                    break;
                case DiscoveryResult.Cancelled:
                    Tracer.InfoMsg("Discovery was canceled.");
                    response = null;
                    break;
                default:
                    Tracer.WarningMsg("Discovery failed.");
                    response.Status = DiscoveryResponseStatus.Failed.ToString();
                    break;
            }

            return response;
        }

        /// <summary>
        /// The null check allows CreateDevice to skip a ticket. A null ticket throws from the guard
        /// instead of being skipped.
        /// </summary>
        protected static IEnumerable<DiscoveredDevice> CreateDevices(PrinterIdentificationTicketCollection tickets)
        {
            var devices = new List<DiscoveredDevice>();
            foreach (var ticket in tickets)
            {
                DiscoveredDevice device = CreateDevice(ticket);
                if (device != null)
                {
                    devices.Add(device);
                }
            }

            return devices;
        }

        private void SendResponse(DiscoveryResponse response)
        {
            if (callback != null)
            {
                if (response != null)
                {
                    callback(localJobId, correlationData, response);
                }
            }
            else
            {
                Tracer.ErrorMsg("Discovery callback action is null.");
            }
        }

        /// <summary>
        /// Model, serial and family names are upper-cased invariantly so that the same printer
        /// always produces the same values, whatever the system culture.
        /// </summary>
        private static DiscoveredDevice CreateDevice(PrinterIdentificationTicket ticket)
        {
            Guard.ArgumentNotNull(ticket, nameof(ticket));
            var device = new DiscoveredDevice
            {
                BitronicsId = ticket.BitronicsId,
                DeviceClass = ticket.DeviceClass,
                Manufacturer = ticket.DeviceManufacturer,
                Mcid = ticket.Mcid,
                ModelName = ticket.ModelName?.ToUpperInvariant(),
                HostName = ticket.HostName,
                IPAddress = ticket.IPv4Address,
                MacAddress = ticket.MacAddress,
                ModelNumber = ticket.ModelNumber,
                NicModel = ticket.NicModel,
                NicVersion = ticket.NicVersion,
                FirmwareVersion = ticket.PrinterFirmwareVersion,
                SerialNumber = ticket.SerialNumber?.ToUpperInvariant(),
                IPv6Address = ticket.Ipv6Address,
            };

            // MakeAndModelName keeps the reported model even when ModelName is replaced by the
            // family name below.
            device.MakeAndModelName = ticket.ModelName?.ToUpperInvariant();
            device.FamilyName = ticket.FamilyName?.ToUpperInvariant();
            device.IsLpdwwSupported = ticket.IsLpdwwSupported;
            // The nullable comparison means only true switches ModelName to the family name. Null
            // and false keep the reported model.
            if (ticket.IsLpdwwSupported == true)
            {
                device.ModelName = ticket.FamilyName?.ToUpperInvariant();
            }
            // Oids are assigned only when resolved, so a null here never overwrites the default
            // value on the new record.
            if (ticket.ResolvedOids != null)
            {
                device.Oids = ticket.ResolvedOids;
            }

            return device;
        }
    }
}
