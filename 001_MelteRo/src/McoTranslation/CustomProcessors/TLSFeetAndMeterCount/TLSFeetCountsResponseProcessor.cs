/*
 * Builds the TotalLinearAndSquareFeetCount response from the helper counts the request processor
 * asked for. ProcessTLSFeetCounts sums every leaf value of the LinearProductCount or
 * LinearPrinterCounts response and scales the sum by factors chosen from the device level.
 * GetResultCode then wraps the two results in a complex Mco with two simple children and adds it
 * to the response. The helper response is removed afterwards, so only the composite Mco is
 * returned.
 */
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System;
using System.Collections.Generic;
using System.Linq;
using EapNetworkLib;
using McoTranslation.CustomProcessors.ReturnValueForItemNotSupported;

namespace McoTranslation.CustomProcessors.TLSFeetAndMeterCount
{
    public class TLSFeetCountsResponseProcessor : McoResponseProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;


        #region Constructor(s)

        public TLSFeetCountsResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }
        #endregion

        public override bool Process(string mcoName)
        {
            try
            {

                this.ProcessTLSFeetCounts(mcoName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Errors here are only logged at debug level, so Process still returns true after a failed
        /// conversion.
        /// </summary>
        private void ProcessTLSFeetCounts(string mcoName)
        {
            double totalUsageCounts = 0;
            double totalLinearUnits = 0;
            double TotalSquareFootUnits = 0;

            try
            {
                var designJetcountsMco = this.mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "LinearProductCount" || r.Name == "LinearPrinterCounts");
                // Without a helper response the list is null, both totals stay 0, and a composite
                // Mco with zero values is still added.
                var mcosList = designJetcountsMco?.Value as List<Mco>;
                if (mcosList != null)
                {
                    foreach (Mco mco in mcosList)
                    {
                        foreach (var list in mco.Value as System.Collections.IEnumerable)
                        {
                            ((List<Mco>)list).ForEach(r =>
                            {
                                totalUsageCounts = totalUsageCounts + Convert.ToDouble(r.Value);
                            });
                        }
                    }

                    // Sirius and Atlas sums are multiplied by 0.00064516 and 0.0069444, so 1440
                    // becomes 0.9290304 and 9.999936.
                    if (this.mcoResponse.MCInfo?.Level.Equals(MCLevel.DesignjetSirius) == true || this.mcoResponse.MCInfo?.Level.Equals(MCLevel.DesignjetAtlas) == true)
                    {
                        Log.Debug("Converting Square Inch to Square Meter and Feet");
                        TotalSquareFootUnits = (totalUsageCounts * 0.00064516);
                        totalLinearUnits = (totalUsageCounts * 0.0069444);
                    }
                    else
                    {
                        // Any other level keeps the sum as is for TotalSquareFootUnits and
                        // multiplies it by 10.764 for totalLinearUnits, so 1440 gives 1440 and
                        // 15500.16.
                        Log.Debug("Converting Square Inch to Square Meter and Feet");
                        TotalSquareFootUnits = totalUsageCounts;
                        totalLinearUnits = (totalUsageCounts * 10.764);
                    }
                }

                // TotalSquareFootUnits is passed first, and GetResultCode hands its first number
                // on to the TotalLinearUnit child.
                this.GetResultCode(this.mcoResponse, TotalSquareFootUnits, totalLinearUnits);
                // Removal comes only after the composite Mco has been added, because GetResultCode
                // still reads the helper's result code.
                mcoResponse.RemoveMcoResponse(designJetcountsMco);
            }
            catch (Exception ex)
            {
                Log.Debug($"Error occured in response processor: exception= {ex}");
            }
        }

        /// <summary>
        /// The children are named TotalLinearUnit and TotalSquareFeetUnits, and any child without
        /// metadata gets double metadata before the list becomes the composite's value.
        /// </summary>
        private void ValidateandAssignValueToMco(Mco totalLinearandsquare, double totalLinearUnits, double totalSquareFeetUnits)
        {
            List<Mco> mcoList = new List<Mco>()
            {
                new Mco("TotalLinearUnit", totalLinearUnits, McoType.Simple),
                new Mco("TotalSquareFeetUnits",totalSquareFeetUnits, McoType.Simple),
            };

            foreach (Mco mco in mcoList)
            {
              if(mco.Metadata == null)
                {
                   ReturnMetadata.GetMetaDataForDouble(mco);
                }
            }

            totalLinearandsquare.Value = mcoList;
        }

        private void GetResultCode(McoDeviceResponse mcoResponse, double totalLinearUnits, double totalSquareFeetUnits)
        {
            Mco mco = new Mco("TotalLinearAndSquareFeetCount", null, McoType.Complex);
            ReturnMetadata.GetMetaDataForMcoSet(mco);
            ValidateandAssignValueToMco(mco, totalLinearUnits, totalSquareFeetUnits);
            KeyValuePair<Mco, McoResponseResult> mcoResult = mcoResponse.McoResponses.Where(item => (item.Key.Name.Equals("LinearProductCount") || item.Key.Name.Equals("LinearPrinterCounts"))).FirstOrDefault();

            // An Enterprise level, or a helper that came back McoNotSupported, makes the composite
            // McoNotSupported; a missing helper gives a null result, which falls through to
            // Success.
            if (this.mcoResponse.MCInfo?.Level.Equals(MCLevel.Enterprise) == true || mcoResult.Value?.ResultCode.Equals(McoResultCode.McoNotSupported) == true)
            {
                this.mcoResponse.AddMcoResponse(mco, new McoResponseResult { ResultCode = McoResultCode.McoNotSupported, ResultReason = McoResultReason.None });
            }
            else
            {
                this.mcoResponse.AddMcoResponse(mco, new McoResponseResult { ResultCode = McoResultCode.Success, ResultReason = McoResultReason.None });
            }
        }
    }
}
