/*
 * Base for the monitor's Web API controllers. It builds log messages in a key=value format and
 * validates the correlation id that every request carries. Each subclass supplies the Name and
 * Tracer used in those messages.
 */
using System;
using System.Web.Http;
using IXVEVO.Ralvidor.Common.Diagnostic;

namespace IXVEVO.Ralvidor.Connector.Monitor.Web
{
    public abstract class MonitorControllerBase : ApiController
    {
        /// <summary>
        /// For example, Name CertificateController, id abc, request InstallCertificate and message
        /// x give source=CertificateController, correlationId=abc, request=InstallCertificate,
        /// message=x.
        /// </summary>
        protected string BuildMessage(string correlationId, string request, string message)
        {
            return "source=" + Name + ", correlationId=" + correlationId + ", request=" + request + ", message=" + message;
        }

        protected ValidationResult ValidateRequestData(CorrelatedData requestData)
        {
            ValidationResult result;
            // A null request fails before the id is looked at, and the error is logged at error
            // level.
            if (requestData == null)
            {
                var error = "source=" + Name + ", message=Request missing correlation data.";
                Tracer.ErrorMsg(error);
                result = new ValidationResult(false, error);
            }
            else if (requestData.CorrelationId == null || !TryParseCorrelationId(requestData.CorrelationId))
            {
                // An empty id is shown as a pair of quotes in the message, so the field is visibly
                // blank in the log.
                var error = "source=" + Name + ", message=Request contained an invalid correlationId=" + (string.IsNullOrEmpty(requestData.CorrelationId) ? "\"\"" : requestData.CorrelationId);
                Tracer.ErrorMsg(error);
                result = new ValidationResult(false, error);
            }
            else
            {
                // A request is valid when it is not null and its id is accepted by Guid.TryParse,
                // for example the hyphenated form with or without braces.
                result = new ValidationResult(true, "The request data is valid.");
            }
            return result;
        }

        /// <summary>
        /// Immutable pair of a pass or fail flag and the message to log or return.
        /// </summary>
        protected class ValidationResult
        {
            public ValidationResult(bool valid, string message)
            {
                IsValid = valid;
                Message = message;
            }

            public bool IsValid { get; }
            public string Message { get; }
        }

        protected abstract string Name { get; }

        protected abstract ITracer Tracer { get; }

        static bool TryParseCorrelationId(string correlationId)
        {
            Guid id;
            return Guid.TryParse(correlationId, out id);
        }
    }
}
