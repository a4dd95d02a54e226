/*
 * Plain data holders for a cloud-connect reply. The reply echoes the request's four ids and adds a
 * result string, a postcard string and an optional failure record. Every field of the failure
 * record is plain text: a reason, the message, the exception, the inner exception and the stack
 * trace.
 */
using System.Diagnostics.CodeAnalysis;

namespace IXVEVO.Ralvidor.Connector.Ext.CloudConnect
{
    [ExcludeFromCodeCoverage]
    public class CloudConnectResponse
    {
        public long CustomerId { get; set; }
        public long DeviceId { get; set; }
        public long OperationId { get; set; }
        public string RequestId { get; set; }

        public string OperationResult { get; set; }
        public string Postcard { get; set; }
        public FailureDetails FailureDetails { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class FailureDetails
    {
        public string Reason { get; set; }

        public string Message { get; set; }
        public string Exception { get; set; }
        public string InnerException { get; set; }
        public string StackTrace { get; set; }

    }
}
