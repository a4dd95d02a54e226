using McoTranslation.Message;
using McoTranslation.Utility;
using McoCommonLib.MCObjectModel;

namespace McoTranslation.RequestHandler
{
    /// <summary>
    /// Answers an McoGetMetadataRequest with every MCO defined for the family (given, or found from the model
    /// name), each carrying its metadata.
    /// </summary>
    public class McoGetMetadataRequestHandler : IMcoRequestHandler
    {
        private readonly McoGetMetadataRequest mcoGetMetadataRequest;

        public McoGetMetadataRequestHandler(McoGetMetadataRequest mcoGetMetadataRequest)
        {
            this.mcoGetMetadataRequest = mcoGetMetadataRequest;
        }

        public IResponse GetResponse()
        {
            var response = new McoGetMetadataResponse();
            MCFamily family;
            if (!McoGetRequestHandler.TryResolveFamily(mcoGetMetadataRequest.MCFamily, mcoGetMetadataRequest.ModelName, out family, out response.responseResultCode, out response.responseResultReason))
            {
                return response;
            }

            foreach (var mco in McoHelper.GetMcos(family))
            {
                response.AddMcoResponse(mco, new McoResponseResult(McoResultCode.Success, McoResultReason.None));
            }

            response.responseResultCode = ResponseResultCode.Success;
            return response;
        }
    }
}
