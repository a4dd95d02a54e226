/*
 * Adjusts device responses after a Set operation on two specific printer models. When their
 * Dot1xTlsEnabled result comes back with reason InvalidInput, it gets a DeviceCertificateNotFound
 * detail, so callers can tell the failure comes from a missing device certificate. Any exception
 * is logged and swallowed, and the processor still reports success.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MelteRo;
using EapNetworkLib;

using McoCommonLib.MCObjectModel;

using McoTranslation.Message;

namespace McoTranslation.CustomProcessors.Dot1xHerbs
{
    internal class Dot1xTlsResponseProcessor : McoResponseProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        private static readonly IEapLogger PipelineLog = EapLog.PipelineLog;
        private List<int> bandValues = new List<int>();

        public Dot1xTlsResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            try
            {
                if (operationType == RequestOperationType.Set)
                {
                    if (mcoResponse.ResolvedDeviceInformation.ModelName == "HP Laser MFP 432" || mcoResponse.ResolvedDeviceInformation.ModelName == "HP Laser 408")
                    {
                        // If no response key is named Dot1xTlsEnabled, FirstOrDefault yields a
                        // default pair whose Value is null, so the next line throws and the catch
                        // below logs it.
                        var dot1xTlsResult = mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("Dot1xTlsEnabled"));
                        if (dot1xTlsResult.Value.ResultReason.Equals(McoResultReason.InvalidInput))
                        {
                            dot1xTlsResult.Value.ResultDetails.Add("ResultReason", "DeviceCertificateNotFound");
                            PipelineLog.Debug("Dot1xTlsResponseProcessor failed with InvalidInput as Device Certificate needs to be installed before enabling tls");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Debug("Error Occured in Dot1xTlsResponseProcessor: exceptionType= " + ex.GetType().Name + ", exceptionMessage= " + ex.Message);
            }
            // Returns true whether the detail was added, skipped, or an exception was caught.
            return true;
        }
    }
}
