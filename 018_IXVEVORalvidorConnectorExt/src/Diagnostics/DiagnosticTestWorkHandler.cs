namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using IXVEVO.Ralvidor.Common.Api.Proxy;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Connector.Base;

    /// <summary>
    /// Work handler for troubleshooting work from an api message
    /// </summary>
    public class DiagnosticTestWorkHandler : WorkHandler<DiagnosticRequest, DiagnosticTestResponse>, IDiagnosticTestWorkHandler
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(DiagnosticTestWorkHandler));

        private readonly IDiagnosticTestWorkExecutor diagnosticTestWorkExecutor;

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagnosticTestWorkHandler"/> class.
        /// </summary>
        /// <param name="diagnosticTestWorkExecutor">
        /// A service to handle the troubleshooting work.
        /// </param>
        /// <param name="responder">
        /// The service to post results with.
        /// </param>
        public DiagnosticTestWorkHandler(IDiagnosticTestWorkExecutor diagnosticTestWorkExecutor, IWorkResultResponder responder)
            : base(responder)
        {
            // The reported parameter name differs from the constructor argument name.
            Guard.ArgumentNotNull(diagnosticTestWorkExecutor, "troubleshootingWorkExecutor");
            Guard.ArgumentNotNull(responder, "responder");

            this.diagnosticTestWorkExecutor = diagnosticTestWorkExecutor;
        }

        /// <summary>
        /// Gets the work type.
        /// </summary>
        public override WorkType WorkType
        {
            get
            {
                return WorkType.DeviceDiagnostics;
            }
        }

        /// <summary>
        /// Validates first and calls the executor only when validation passes; invalid requests are
        /// traced and their failure response is posted back.
        /// </summary>
        protected override async Task HandleAsync(IDictionary<string, string> correlationData, DiagnosticRequest request, CancellationToken cancelToken)
        {
            // this is the work entry point: a work item has been retrieved from the cloud and it is time to execute it
            Guard.ArgumentNotNull(request, "request");
            var response = ValidateRequestData(correlationData, request);
            Tracer.VerboseMsg("Response operation result is: " + response.OperationResult);
            // ValidateRequestData returns InProgress only for a request that passed every check,
            // so this string comparison is the gate.
            if (response.OperationResult == nameof(WorkResult.InProgress))
            {
                // Invoke test here
                Tracer.VerboseMsg("DiagnosticTestWorkHandler: Sending request to executor");
                // The validation response is discarded here and replaced wholesale by the
                // executor's response.
                response = await this.diagnosticTestWorkExecutor.DiagnosticTestAsync(correlationData, request);

                Tracer.VerboseMsg("DiagnosticTestWorkHandler: posting response, operationResult:{0}", null, response?.OperationResult);
                // Cancellation is not observed; once the executor returns, the result is always
                // posted.
                this.PostResult("wr.connector.op.diagnostics", correlationData, response);

                Tracer.VerboseMsg("DiagnosticTestWorkHandler: Exit");
            }
            else
            {
                Tracer.VerboseMsg("DiagnosticTestWorkHandler: posting validation failure, operationResult:{0}", null, response.OperationResult);
                this.PostResult("wr.connector.op.diagnostics", correlationData, response);
            }
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure wins, so a request missing both
        /// Descriptor and tests reports only MissingDescriptor. ConnectorId and CustomerId are not
        /// checked even though the executor parses them.
        /// </summary>
        private static DiagnosticTestResponse ValidateRequestData(IDictionary<string, string> correlationData, DiagnosticRequest request)
        {
            Tracer.DebugMsg("ValidateRequestData for DiagnosticTestWorkHandler: entered");
            // Failed is only a starting value; every branch below overwrites it.
            var response = new DiagnosticTestResponse { OperationResult = WorkResult.Failed.ToString() };
            if (correlationData == null || !correlationData.Any())
            {
                Tracer.InfoMsg("CorrelationData missing");
                response.OperationResult = "MissingCorrelationData";
            }
            else if (!correlationData.ContainsKey("ConnectorOperationId"))
            {
                Tracer.InfoMsg("CorrelationData missing ConnectorOperationId");
                response.OperationResult = "MissingConnectorOperationId";
            }
            else if (!correlationData.ContainsKey("Descriptor"))
            {
                Tracer.InfoMsg("CorrelationData missing Descriptor");
                response.OperationResult = "MissingDescriptor";
            }
            else if (request.Tests == null)
            {
                Tracer.InfoMsg("Test list  missing");
                response.OperationResult = "MissingTestList";
            }
            else if (!request.Tests.Any())
            {
                Tracer.InfoMsg("Test list is empty");
                response.OperationResult = "EmptyTestList";
            }
            else
            {
                response.OperationResult = WorkResult.InProgress.ToString();
                Tracer.VerboseMsg("ValidateRequestData for DiagnosticTestWorkHandler: valid request");
            }

            return response;
        }
    }
}
