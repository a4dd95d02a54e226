/*
 * Maps device hole-punch values in the "HolePunch" response item back to display labels, treating
 * DIN and US variants alike. It marks "ValueNotSupported" as a failed result. It runs for any
 * operation type. Any exception is logged at debug level and makes Process return false.
 */
using System;
using System.Linq;
using MelteRo;
using EapNetworkLib;
using McoTranslation.Message;

namespace McoTranslation.CustomProcessors.HolePunch
{
    internal class HolePunchResponseProcessor : McoResponseProcessor
    {
        public HolePunchResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            try
            {
                var corrMco = mcoResponse.McoResponses.Keys.FirstOrDefault(
                    a => a.Name.Equals("HolePunch"));
                // Every check compares this original value, so an earlier rewrite cannot trigger a
                // later branch: for example, "topTwoPointUs" becomes only "Two top".
                var corrValue = corrMco.Value.ToString();
                if (corrValue.Equals("none"))
                {
                    corrMco.Value = "None";
                }
                if (corrValue.Equals("leftTwoPointDin") || corrValue.Equals("leftTwoPointUs"))
                {
                    corrMco.Value = "Two left";
                }
                if (corrValue.Equals("rightTwoPointDin") || corrValue.Equals("rightTwoPointUs"))
                {
                    corrMco.Value = "Two right";
                }
                if (corrValue.Equals("topTwoPointDin") || corrValue.Equals("topTwoPointUs"))
                {
                    corrMco.Value = "Two top";
                }
                if (corrValue.Equals("bottomTwoPointDin") || corrValue.Equals("bottomTwoPointUs"))
                {
                    corrMco.Value = "Two bottom";
                }
                if (corrValue.Equals("twoPointDin") || corrValue.Equals("twoPointUs"))
                {
                    corrMco.Value = "Two left or top";
                }
                // This is the marker HolePunchRequestProcessor writes for unsupported labels.
                // Values that match no branch pass through unchanged.
                if (corrValue.Equals("ValueNotSupported"))
                {
                    McoResponse.UpdateMcoResponse(corrMco, new McoResponseResult
                    {
                        ResultCode = McoResultCode.Failed,
                        ResultReason = McoResultReason.ValueNotSupported
                    });
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Debug($"Exception caught in response processor of HolePunch: exception {ex}");
                return false;
            }
        }
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
    }
}
