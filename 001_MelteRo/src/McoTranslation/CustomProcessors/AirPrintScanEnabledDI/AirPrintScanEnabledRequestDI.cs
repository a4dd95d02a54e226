/*
 * On a Set request, reads the requested "AirPrintScanEnabled" value and copies it onto three
 * related scan settings taken from the DistributedEnterpriseInkMfp feature list, adding them to
 * the outgoing request. "True" sets "ScanFromComputerOrMobileDevice", "WebScanFromEWS" and
 * "WSScan" to "enabled", and "False" sets them to "disabled"; any other value adds nothing. Get
 * and other operations pass through unchanged. AirPrintScanEnabledResponseDI later strips the
 * three added results from the response. Any exception is logged and reported as false.
 */
using MelteRo;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using System;
using System.Linq;

namespace McoTranslation.CustomProcessors.AirPrintScanEnabledDI
{
    public class AirPrintScanEnabledRequestDI : McoRequestProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        public AirPrintScanEnabledRequestDI(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            try
            {
                if (operationType == RequestOperationType.Set)
                {
                    // Feature MCO templates for this family; the three scan entries below are
                    // found by exact, case-sensitive name. If one is absent, the later assignment
                    // to its Value throws and the catch returns false.
                    var mcos = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp);//feature mco
                    var airPrintScanEnabled = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("AirPrintScanEnabled"));
                    var sfcomputertoDI = mcos.FirstOrDefault(a => a.Name.Equals("ScanFromComputerOrMobileDevice"));
                    var wsScanEws1 = mcos.FirstOrDefault(a => a.Name.Equals("WebScanFromEWS"));
                    var wsScanEws2 = mcos.FirstOrDefault(a => a.Name.Equals("WSScan"));

                    // The comparison uses the value's text, so both a boolean true (whose ToString
                    // gives "True") and the string "True" match, but lower-case "true" matches
                    // neither branch.
                    if (airPrintScanEnabled.Value.ToString().Equals("True"))
                    {
                        sfcomputertoDI.Value = "enabled";
                        mcoRequest.AddMco(sfcomputertoDI);
                        wsScanEws1.Value = "enabled";
                        wsScanEws2.Value = "enabled";
                        mcoRequest.AddMco(wsScanEws1);
                        mcoRequest.AddMco(wsScanEws2);
                        // Writes the value back as the string "True", whatever type it arrived as.
                        airPrintScanEnabled.Value = "True";
                        mcoRequest.AddMco(airPrintScanEnabled);
                    }

                    // This runs after the True branch has already rewritten the value to "True",
                    // so at most one of the two branches can apply.
                    if (airPrintScanEnabled.Value.ToString().Equals("False"))
                    {
                        sfcomputertoDI.Value = "disabled";
                        mcoRequest.AddMco(sfcomputertoDI);
                        wsScanEws1.Value = "disabled";
                        wsScanEws2.Value = "disabled";
                        mcoRequest.AddMco(wsScanEws1);
                        mcoRequest.AddMco(wsScanEws2);
                        airPrintScanEnabled.Value = "False";
                        mcoRequest.AddMco(airPrintScanEnabled);
                    }
                }
                // Also returns true when neither "True" nor "False" matched and for every non-Set
                // operation.
                return true;
            }
            catch(Exception ex)
            {
                Log.Error("Error Occured in AirPrintScanEnabledRequestDI request processor: " + "exceptionType= " + ex.GetType().Name + ", " + "exceptionMessage= " + ex.Message);
                return false;
            }
        }
    }
}
