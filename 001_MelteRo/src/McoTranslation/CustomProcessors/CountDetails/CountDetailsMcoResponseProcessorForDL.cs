/*
 * Handles the response for one named item by finding the response key whose Name equals mcoName
 * and reading that key's Value. Process wraps the work so that any exception is logged with model,
 * serial, processor type and exception details, and is reported as false instead of being thrown.
 */
using MelteRo;
using EapNetworkLib;
using McoTranslation.Message;
using System;
using System.Linq;

namespace McoTranslation.CustomProcessors.CountDetails
{
    #region McoResponseProcessor

    /// <summary>
    /// CountDetailsMcoResponseProcessorForDL
    /// </summary>
    internal class CountDetailsMcoResponseProcessorForDL : McoResponseProcessor
    {
        public CountDetailsMcoResponseProcessorForDL(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            try
            {
                ProcessCountDetails(mcoName);
                return true;
            }
            catch (Exception ex)
            {
                EapLog.McoTranslationLog.Error("model=" + mcoResponse.ResolvedDeviceInformation?.ModelName + ", serial=" + mcoResponse.ResolvedDeviceInformation?.SerialNumber + ", processor=" + this.GetType().Name + ", exception=" + ex.GetType().Name + ", exception message=" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Gets the Device count details
        /// </summary>
        /// <param name="mcoName">mco Identity</param>
        private void ProcessCountDetails(string mcoName)
        {
            var mco = from r in mcoResponse.McoResponses.Keys
                      where r.Name.Equals(mcoName)
                      select r;

            // SingleOrDefault throws when two keys share the name. When no key has it,
            // SingleOrDefault yields null and reading Value throws; Process turns either case into
            // a false result.
            var count = mco.SingleOrDefault().Value;
        }
    }

    #endregion McoResponseProcessor
}
