using System.Collections.Generic;
using System.Linq;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;

namespace McoTranslation.RequestHandler
{
    /// <summary>
    /// Answers an McoGetRequest with the MCOs defined for the family (given, or found from the model name),
    /// all of them or only the client-accessible ones.
    /// </summary>
    public class McoGetRequestHandler : IMcoRequestHandler
    {
        private readonly McoGetRequest mcoGetRequest;

        public McoGetRequestHandler(McoGetRequest mcoGetRequest)
        {
            this.mcoGetRequest = mcoGetRequest;
        }

        public IResponse GetResponse()
        {
            var response = new McoGetResponse { Mcos = new List<Mco>() };
            ResponseResultCode code;
            ResponseResultReason reason;
            MCFamily family;
            if (!TryResolveFamily(mcoGetRequest.MCFamily, mcoGetRequest.ModelName, out family, out code, out reason))
            {
                response.ResponseResultCode = code;
                response.ResponseResultReason = reason;
                return response;
            }

            response.Mcos = McoHelper.GetMcos(family)
                .Where(mco => mcoGetRequest.McoSelectionMode == McoSelectionMode.All || mco.ClientAccessibility)
                .ToList();
            response.ResponseResultCode = ResponseResultCode.Success;
            return response;
        }

        /// <summary>
        /// The family to read: the given one, or the one of the model (a model no family supports gets the
        /// common MCOs); fails without either, or when the model's family is not the given one.
        /// </summary>
        internal static bool TryResolveFamily(MCFamily requestedFamily, string modelName, out MCFamily family, out ResponseResultCode code, out ResponseResultReason reason)
        {
            family = requestedFamily;
            code = ResponseResultCode.Success;
            reason = ResponseResultReason.None;
            if (string.IsNullOrWhiteSpace(modelName))
            {
                if (requestedFamily != MCFamily.Unknown)
                {
                    return true;
                }

                code = ResponseResultCode.Failed;
                reason = ResponseResultReason.UnknownMCFamilyAndEmptyOrNullDeviceModelName;
                return false;
            }

            var supported = new MCSupportedDeviceRequest(modelName).GetResponse() as MCSupportedDeviceResponse;
            if (supported == null)
            {
                code = ResponseResultCode.Failed;
                return false;
            }

            if (supported.ResponseResultCode == ResponseResultCode.Failed && supported.ResponseResultReason == ResponseResultReason.NotMCSupportedDevice)
            {
                family = MCFamily.AllDevices;
                return true;
            }

            if (supported.ResponseResultCode != ResponseResultCode.Success)
            {
                code = supported.ResponseResultCode;
                reason = supported.ResponseResultReason;
                return false;
            }

            MCFamily modelFamily = supported.SupportedDevices.Single().MCFamily;
            if (requestedFamily != MCFamily.Unknown && requestedFamily != modelFamily)
            {
                code = ResponseResultCode.Failed;
                reason = ResponseResultReason.MCFamilyMismatch;
                return false;
            }

            family = modelFamily;
            return true;
        }
    }
}
