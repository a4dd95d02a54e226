/*
 * Plain settable data holder for a cloud-connect request: customer, device and operation ids as
 * longs, plus a string request id.
 */
using System.Diagnostics.CodeAnalysis;

namespace IXVEVO.Ralvidor.Connector.Ext.CloudConnect
{
    [ExcludeFromCodeCoverage]
    public class CloudConnectRequest
    {
        public long CustomerId { get; set; }
        public long DeviceId { get; set; }
        public long OperationId { get; set; }
        public string RequestId { get; set; }
    }
}
