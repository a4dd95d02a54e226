/*
 * On a Set response, removes the "ScanFromComputerOrMobileDevice", "WebScanFromEWS" and "WSScan"
 * results that AirPrintScanEnabledRequestDI added, so the caller sees results only for the setting
 * it asked for. Nothing is removed unless the first of the three names is present. Other
 * operations pass through, and the method returns true in every case.
 */
using MelteRo;
using McoTranslation.Message;
using System.Collections.Generic;
using System.Linq;

namespace McoTranslation.CustomProcessors.AirPrintScanEnabledDI
{
    internal class AirPrintScanEnabledResponseDI : McoResponseProcessor
    {
        public AirPrintScanEnabledResponseDI(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            if (operationType == RequestOperationType.Set)
            {
                var sfcomputertoDI = this.mcoResponse.McoResponses.Any(a => a.Key.Name.Equals("ScanFromComputerOrMobileDevice"));

                if (sfcomputertoDI)
                {
                    // The presence check covers only "ScanFromComputerOrMobileDevice"; the other
                    // two keys are looked up separately, each taken from the first pair with that
                    // name.
                    mcoResponse.RemoveMcoResponses(new List<McoCommonLib.MCObjectModel.Mco>
                    {
                        this.mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("ScanFromComputerOrMobileDevice")).Key,
                        this.mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("WebScanFromEWS")).Key,
                        this.mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("WSScan")).Key
                    });
                }
            }
            return true;
        }
    }
}
