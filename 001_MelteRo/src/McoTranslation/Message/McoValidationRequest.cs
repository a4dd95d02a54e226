/*
 * Describes an MCO validation by family, MC info, model name and validation type. GetResponse
 * passes the request to McoValidationRequestHandler and returns its result.
 */
using McoTranslation.RequestHandler;
using McoCommonLib.MCObjectModel;

namespace McoTranslation.Message
{
    /// <summary>
    /// Message to validate an MCO.
    /// </summary>
    public class McoValidationRequest : McoRequest
    {
        public MCFamily MCFamily { get; set; }
        public MCInfo MCInfo { get; set; }

        public string ModelName { get; set; }
        public ValidationType ValidationFor { get; set; }
        
        public bool EvaluateMcoConstraint { get; set; }

        public McoValidationRequest()
            : base()
        {
            MCFamily = MCFamily.Unknown;
            ValidationFor = ValidationType.Get;
            // Defaults are family Unknown, type Get and constraint evaluation on.
            // McoDevicesRequest starts with constraint evaluation off.
            EvaluateMcoConstraint = true;
        }

        public override IResponse GetResponse()
        {
            // A new handler is built on every call, so nothing is cached between calls.
            McoValidationRequestHandler requestHandler = new McoValidationRequestHandler(this);
            return requestHandler.GetResponse();
        }
    }
}
