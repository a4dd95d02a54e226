using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Plugins;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.CommunicationLibrary;
using IXVEVO.Ralvidor.CommunicationLibrary.Snmp;
using IXVEVO.Ralvidor.CommunicationLibrary.Snmp.Composite;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Ext.Snmp;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// Handles multi-vendor device work: reads each composite SNMP item's OIDs from the device and returns the values
    /// in the result details, one entry per item, keyed by the item's name. The polling processor submits through
    /// <see cref="SubmitAsync"/> as well.
    /// </summary>
    public class MVDeviceWorkHandler : WorkHandler<MVDeviceRequest, MVDeviceResponse>
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("MVDeviceWorkHandler", typeof(MVDeviceWorkHandler));
        private readonly ICompositeSnmp compositeSnmp;
        private readonly ICloudProxyData cloudProxyData;

        public MVDeviceWorkHandler(IWorkResultResponder workResultResponder, ICompositeSnmp compositeSnmp, ICloudProxyData cloudProxyData)
            : base(workResultResponder)
        {
            Guard.ArgumentNotNull(compositeSnmp, "compositeSnmp");
            Guard.ArgumentNotNull(cloudProxyData, "cloudProxyData");
            this.compositeSnmp = compositeSnmp;
            this.cloudProxyData = cloudProxyData;
        }

        public override WorkType WorkType => WorkType.MVGetDeviceDataRequest;

        protected override async Task HandleAsync(IDictionary<string, string> correlationData, MVDeviceRequest request, CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(request, "request");
            var response = await this.SubmitAsync(request, cancelToken);
            this.PostResult(new WorkResult(WorkType.MVDeviceResponse, correlationData, response.CreateIPAddressSuppressedResponse(this.cloudProxyData.IPAddressIsNotExposed)));
        }

        /// <summary>
        /// Reads the request's items from the device with the request's SNMP v1/v2 community (read-write, then read,
        /// then "public").
        /// </summary>
        public virtual async Task<MVDeviceResponse> SubmitAsync(MVDeviceRequest request, CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(request, "request");
            var response = new MVDeviceResponse
            {
                DeviceIdentifier = request.DeviceIdentifier,
                State = new State { Result = DeviceResultStatus.Success.ToString(), Reason = DeviceResultReason.Success.ToString() }
            };

            var credentials = request.DeviceIdentifier?.DeviceCredentials;
            var snmpCredentials = new SnmpCredentials
            {
                Community = credentials?.SnmpV1V2ReadWrite?.Password ?? credentials?.SnmpV1V2Read?.Password ?? "public"
            };
            var address = new DeviceAddress { HostAddress = request.DeviceIdentifier?.Addressing?.Address };

            try
            {
                foreach (var item in request.MVSnmpItems ?? Enumerable.Empty<CompositeSnmpItem>())
                {
                    cancelToken.ThrowIfCancellationRequested();
                    var values = await this.compositeSnmp.GetVariableBindingValuesAsync(
                        address,
                        snmpCredentials,
                        item.Oids.Select(oid => new SnmpGetRequest { ObjectIdentifier = oid, ObjectIdentifierType = SnmpOidType.ObjectIdentifier }),
                        this.cloudProxyData.SnmpTimeout,
                        this.cloudProxyData.SnmpRetries);
                    response.State.ResultDetails[item.Name] = values.Select(v => VariableBindingConverter.ConvertToVariableBinding(v).value).ToList();
                }
            }
            catch (OperationCanceledException)
            {
                response.State = new State { Result = DeviceResultStatus.Canceled.ToString(), Reason = DeviceResultReason.Cancel.ToString() };
            }
            catch (DeviceTimeoutException ex)
            {
                Tracer.WarningMsg("SubmitAsync timed out for address=" + address.HostAddress, ex);
                response.State = new State { Result = DeviceResultStatus.Failed.ToString(), Reason = DeviceResultReason.ProtocolTimeout.ToString() };
            }
            catch (Exception ex)
            {
                Tracer.WarningMsg("SubmitAsync failed for address=" + address.HostAddress, ex);
                response.State = new State { Result = DeviceResultStatus.Failed.ToString(), Reason = DeviceResultReason.ProtocolError.ToString() };
            }

            return response;
        }
    }
}
