/*
 * Sets the MCO named by mcoName to "True" or "False" depending on whether "IsCSRFSupported" has a
 * response that is not McoNotSupported, then marks that MCO's result as Success with no reason.
 * Any exception is logged at debug level and returns false; otherwise the method returns true.
 */
using MelteRo;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System;
using System.Linq;

namespace McoTranslation.CustomProcessors.CSRFPreventionStatus
{
    internal class CSRFPreventionStatusResponse : McoResponseProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        public CSRFPreventionStatusResponse(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            try
            {
                var mco = mcoResponse.McoResponses.Keys.FirstOrDefault(subMco => subMco.Name.Equals(mcoName));

                // Example: an "IsCSRFSupported" entry with ResultCode Success yields a non-null
                // Value, giving "True". No entry, or only one marked McoNotSupported, yields the
                // default pair with a null Value, giving "False". Two remaining matches make
                // SingleOrDefault throw, which ends in the catch.
                if (mcoResponse.McoResponses.Where(a => a.Key.Name.Equals("IsCSRFSupported")).Where(a => a.Value.ResultCode != McoResultCode.McoNotSupported).SingleOrDefault().Value != null)
                {
                    mco.Value = "True";
                }
                else
                {
                    mco.Value = "False";
                }

                // The Success result is written whatever the device answered for the target MCO
                // itself.
                this.mcoResponse.UpdateMcoResponse(
                mco,
                new McoResponseResult
                {
                    ResultCode = McoResultCode.Success,
                    ResultReason = McoResultReason.None
                });
            }
            catch (Exception ex)
            {
                Log.Debug(string.Format("Exception caught for the item IsCSRFSupported: exception {0}", ex));
                return false;
            }

            return true;
        }
    }
}
