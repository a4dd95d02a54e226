/*
 * Merges the fallback "DeviceUuidXpath" result into the requested UUID item and then drops the
 * fallback from the response. Process wraps ProcessDeviceUuid. On any exception it logs model,
 * serial, processor, item and exception details and returns false.
 */
using MelteRo;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System;
using System.Linq;

namespace McoTranslation.CustomProcessors.DeviceUuid
{
    internal class DeviceUuidMcoResponseProcessor : McoResponseProcessor
    {
        public DeviceUuidMcoResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            try
            {
                ProcessDeviceUuid(mcoName);
                return true;
            }
            catch (Exception exception)
            {
                EapLog.McoTranslationLog.Error("model=" + mcoResponse.ResolvedDeviceInformation?.ModelName + ", serial=" + mcoResponse.ResolvedDeviceInformation?.SerialNumber + ", processor=" + GetType().Name + ", item=" + mcoName + ", exception=" + exception.GetType().Name + ", exception message=" + exception.Message);
                return false;
            }
        }

        private void ProcessDeviceUuid(string mcoName)
        {
            // The requested item is found by mcoName. The fallback is found by the fixed name that
            // DeviceUuidMcoRequestProcessor adds.
            var oxpdMco = mcoResponse.McoResponses.FirstOrDefault(mco => mco.Key.Name == mcoName);
            var imvMco = mcoResponse.McoResponses.FirstOrDefault(mco => mco.Key.Name == "DeviceUuidXpath");

            // Update OxPd value with IMV uuid if it has Error or None.
            if ((oxpdMco.Key.Value == null) || (oxpdMco.Value.ResultCode != McoResultCode.Success))
            {
                oxpdMco.Key.Value = imvMco.Key.Value;
                // The fallback's result code and reason are copied along with its value, so a
                // failed fallback also reports failure for the requested item.
                mcoResponse.UpdateMcoResponse(oxpdMco.Key, new McoResponseResult
                {
                    ResultCode = imvMco.Value.ResultCode,
                    ResultReason = imvMco.Value.ResultReason
                });
            }
            // The fallback is removed whether or not its value was used, so it never remains in
            // the final response.
            mcoResponse.RemoveMcoResponse(imvMco.Key);
        }
    }
}
