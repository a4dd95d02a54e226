using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    /// Represents a type that can process work from the Work Cloud Service
    /// </summary>
    public abstract class WorkHandler<TRequest, TResponse> : IWorkHandler where TRequest : class where TResponse : class
    {
        /// <summary>
        /// Every result and log message this handler posts goes through this responder.
        /// </summary>
        private readonly IWorkResultResponder responder;

        /// <summary>
        /// Gets the <see cref="WorkType"/> for the work the work handler performs. The value of this property
        /// corresponds to <see cref="Work.WorkType"/> and therefore must be unique.
        /// </summary>
        public abstract WorkType WorkType { get; }

        /// <summary>
        /// Implementations receive the already deserialized request and should send results through
        /// PostResult rather than returning them.
        /// </summary>
        protected abstract Task HandleAsync(IDictionary<string, string> correlationData, TRequest request, CancellationToken cancelToken);


        /// <summary>
        /// Initializes a new instance of a <see cref="WorkHandler{TRequest,TResponse}"/>. The responder is used
        /// to send work result messages back to the caller over the cloud proxy.
        /// </summary>
        /// <param name="responder">The <see cref="IWorkResultResponder"/> to use to send work responses</param>
        protected WorkHandler(IWorkResultResponder responder)
        {
            //
            // Check the responder since we need it to respond to work
            //
            Guard.ArgumentNotNull(responder, "responder");
            this.responder = responder;
        }


        /// <summary>
        /// Handles the given work. Use <see cref="WorkHandler{TRequest,TResponse}.PostResult(IDictionary{string, string},TResponse)" /> to send results.
        /// </summary>
        /// <param name="work">The work assignment</param>
        /// <param name="cancelToken">Cancellation token</param>
        /// <returns>TaskVoid</returns>
        public Task HandleAsync(Work work, CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(work, "work");
            Guard.ArgumentNotNull(cancelToken, "cancelToken");

            // assume the work is in the form of json when we handle it...
            return HandleAsync(work.CorrelationData, GenericDeserializationUtility.DeserializeAs<TRequest>(work.Request), cancelToken);
        }

        /// <summary>
        /// Posts a default work response
        /// </summary>
        /// <param name="correlationData">The correlation data to return with the results</param>
        /// <param name="response">The response</param>
        public void PostResult(IDictionary<string, string> correlationData, TResponse response)
        {
            // The result is tagged with this handler's WorkType, so the caller can match it to the
            // work that produced it.
            this.responder.PostResult(new WorkResult(WorkType, correlationData, response));
        }

        /// <summary>
        /// Posts a named work response
        /// </summary>
        /// <param name="descriptor">Descriptor of the work result</param>
        /// <param name="correlationData">The correlation data to return with the results</param>
        /// <param name="response">The response</param>
        public void PostResult(string descriptor, IDictionary<string, string> correlationData, TResponse response)
        {
            this.responder.PostResult(new WorkResult(descriptor, correlationData, response));
        }

        /// <summary>
        /// Passes a prebuilt result through unchanged, which lets a caller send a response type
        /// other than TResponse.
        /// </summary>
        public void PostResult(WorkResult workResult)
        {
            this.responder.PostResult(workResult);
        }

        public void PostResult(string workType, string descriptor, IDictionary<string, string> correlationData, TResponse response)
        {
            // Unlike the other overloads, this one copies the correlation data into a new
            // dictionary and sets the work type string and descriptor directly, marking the
            // descriptor as specified.
            var wr = new WorkResult()
            {
                CorrelationData = new Dictionary<string, string>(correlationData),
                Descriptor = descriptor,
                DescriptorSpecified = true,
                WorkType = workType,
                Response = response
            };
            this.responder.PostResult(wr);
        }

        /// <summary>
        /// Posts a default server log message
        /// </summary>
        /// <param name="correlationData">The correlation data to return with the results</param>
        /// <param name="message">The log message request.</param> 
        public void PostServerLogByDescriptor(IDictionary<string, string> correlationData, ServerLogMessageResponse message)
        {
            // Server log messages always go out under this fixed descriptor, whatever the
            // handler's own work type is.
            this.responder.PostResult(new WorkResult("wr.server_log_msg.default", correlationData, message));
        }        
    }
}
