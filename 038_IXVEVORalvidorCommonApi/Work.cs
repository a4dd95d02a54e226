using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// A piece of work handed out by the cloud: its type, the correlation data to send back with every result,
    /// and the request, which arrives as JSON and is read by the handler as its own request type.
    /// </summary>
    public class Work
    {
        public WorkType WorkType { get; set; }
        public Dictionary<string, string> CorrelationData { get; set; }
        public object Request { get; set; }

        /// <summary>
        /// Initializes an empty instance, as the JSON reader needs it.
        /// </summary>
        public Work()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Work"/> class.
        /// </summary>
        public Work(WorkType workType, Dictionary<string, string> correlationData, object request)
        {
            this.WorkType = workType;
            this.CorrelationData = correlationData;
            this.Request = request;
        }
    }
}
