/*
 * Rewrites a TotalLinearAndSquareFeetCount request into a helper request the plotter can answer.
 * The device's MCInfo level, or its model name when MCInfo is null, picks LinearProductCount or
 * LinearPrinterCounts from the DesignjetSiriusMfp catalog. The composite Mco is then taken out of
 * the request, and TLSFeetCountsResponseProcessor builds it again from the helper's counts.
 */
using System;
using System.Linq;
using MelteRo;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.TLSFeetAndMeterCount
{
    public class TLSFeetCountsRequestProcessor : McoRequestProcessor
    {
        private static readonly IEapLogger Log = EapLog.McoTranslationLog;

        public TLSFeetCountsRequestProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            try
            {
                // DesignjetSirius is checked first and is the only level that uses
                // LinearProductCount.
                if (mcoRequest.MCInfo != null && mcoRequest.MCInfo.Level.Equals(MCLevel.DesignjetSirius))
                {
                    Log.Debug($"address={mcoRequest.DeviceAddress}, model={mcoRequest.ModelName ?? "NULL"}, serial={mcoRequest.SerialNumber ?? "NULL"}, processor={this.GetType().Name}, message=Adding helper Request for DesignjetSirius");
                    ProcessHelperMcos("LinearProductCount");
                }
                else if (mcoRequest.MCInfo == null && (mcoRequest.ModelName?.ToLower().Contains("designjet") == true) || mcoRequest.MCInfo?.Level.Equals(MCLevel.DesignjetAtlas) == true)
                {
                    // Reached when MCInfo is null and the model name contains "designjet" in any
                    // case, or when the level is DesignjetAtlas; && binds tighter than ||, so an
                    // Atlas level qualifies whatever the model name.
                    Log.Debug($"address={mcoRequest.DeviceAddress}, model={mcoRequest.ModelName ?? "NULL"}, serial={mcoRequest.SerialNumber ?? "NULL"}, processor={this.GetType().Name}, message=Adding helper request for Designjet or DesignjetAtlas");
                    ProcessHelperMcos("LinearPrinterCounts");
                }
                else
                {
                    Log.Debug($"address={mcoRequest.DeviceAddress}, model={mcoRequest.ModelName ?? "NULL"}, serial={mcoRequest.SerialNumber ?? "NULL"}, processor={this.GetType().Name}, message=TLS Feet Count not supported on this device.");
                }

                // Removed on every path, unsupported devices included, so no request goes out for
                // the composite Mco itself.
                var mco = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("TotalLinearAndSquareFeetCount"));
                mcoRequest.mcos.Remove(mco);

                return true;
            }
            catch (Exception ex)
            {
                Log.Error($"address={mcoRequest.DeviceAddress}, model={mcoRequest.ModelName ?? "NULL"}, serial={mcoRequest.SerialNumber ?? "NULL"}, processor={this.GetType().Name}, exception={ex.GetType().Name}, exception message={ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Both helpers are looked up in the DesignjetSiriusMfp catalog, whatever the device type.
        /// </summary>
        private void ProcessHelperMcos(string helperMco)
        {
            var sampleHelperMco = McoHelper.GetMcos(MCFamily.DesignjetSiriusMfp).FirstOrDefault(m => m.Name.Equals(helperMco));
            this.mcoRequest.AddMco(sampleHelperMco);
        }
    }
}
