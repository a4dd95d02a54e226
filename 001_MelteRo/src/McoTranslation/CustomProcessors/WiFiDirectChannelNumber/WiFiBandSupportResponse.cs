/*
 * Finds the response entry whose name matches the requested one, turns its child values into a
 * de-duplicated list of integers, and stores that list back as the entry's value with a success
 * result. Parse, cast and other failures are only logged, and Process reports true in every case.
 */
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using EapNetworkLib;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace McoTranslation.CustomProcessors.WiFiDirectChannelNumber
{
    internal class WiFiBandSupportResponse : McoResponseProcessor
    {
        /// <summary>
        /// Values collect here across calls on the same instance; Process never clears it.
        /// </summary>
        private List<Int32> bandValues = new List<Int32>();
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        public WiFiBandSupportResponse(McoDeviceResponse mcoResponse, MelteRo.RequestOperationType operationType)
            : base(mcoResponse, operationType)
        { }

        public override Boolean Process(string mcoName)
        {
            try
            {
                var mco = mcoResponse.McoResponses.Keys.FirstOrDefault(subMco => subMco.Name.Equals(mcoName));
                if (null != mco)
                {
                    Collection<Mco> collection = mco.Value as Collection<Mco>;
                    if (null != collection)
                    {
                        // Each child value goes through ToString then Convert.ToInt32, so "36"
                        // becomes 36 and non-numeric text throws FormatException.
                        collection.ToList().ForEach(subMco => bandValues.Add(Convert.ToInt32(subMco.Value.ToString())));
                        // Distinct keeps first-seen order, so 1, 2, 1 becomes 1, 2.
                        bandValues = bandValues.Distinct().ToList();
                        mco.Value = bandValues;
                        mcoResponse.UpdateMcoResponse(mco, new McoResponseResult { ResultCode = McoResultCode.Success, ResultReason = McoResultReason.None });
                    }
                }
            }
            catch (FormatException )
            {
                Log.Error("Input is not in correct format.");
            }
            catch (InvalidCastException )
            {
                Log.Error("InvalidCastException was found");
            }
            catch (Exception)
            {
                // Any other exception lands here, including a null child value.
                Log.Debug("Current device configuration does not support this\u00A0item.");
            }
            // Also returned when no entry matched or its value was not a Collection<Mco>.
            return true;
        }
    }
}
