using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The answer to a piece of work, posted to the cloud. It carries the work type as text, or a descriptor
    /// that names the result, the correlation data of the work, and the response.
    /// </summary>
    public class WorkResult
    {
        public string WorkType { get; set; }
        public string Descriptor { get; set; }
        /// <summary>Whether Descriptor is sent; set whenever a descriptor is given.</summary>
        public bool DescriptorSpecified { get; set; }
        public IDictionary<string, string> CorrelationData { get; set; }
        public object Response { get; set; }

        /// <summary>The operation result of work that has finished.</summary>
        public const string Completed = nameof(Completed);

        /// <summary>The operation result of work that has failed.</summary>
        public const string Failed = nameof(Failed);

        /// <summary>The operation result of work that is still running.</summary>
        public const string InProgress = nameof(InProgress);

        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public WorkResult()
        {
        }

        /// <summary>
        /// Initializes a result tagged with the work type it answers; correlation data and response are set after.
        /// </summary>
        public WorkResult(WorkType workType)
            : this(workType, null, null)
        {
        }

        /// <summary>
        /// Initializes a result tagged with the work type it answers.
        /// </summary>
        public WorkResult(WorkType workType, IDictionary<string, string> correlationData, object response)
        {
            this.WorkType = workType.ToString();
            this.CorrelationData = correlationData;
            this.Response = response;
        }

        /// <summary>
        /// Initializes a result named by its descriptor; correlation data and response are set after.
        /// </summary>
        public WorkResult(string descriptor)
            : this(descriptor, null, null)
        {
        }

        /// <summary>
        /// Initializes a result named by its descriptor (for example "wr.server_log_msg.default").
        /// </summary>
        public WorkResult(string descriptor, IDictionary<string, string> correlationData, object response)
        {
            this.Descriptor = descriptor;
            this.DescriptorSpecified = descriptor != null;
            this.CorrelationData = correlationData;
            this.Response = response;
        }
    }
}
