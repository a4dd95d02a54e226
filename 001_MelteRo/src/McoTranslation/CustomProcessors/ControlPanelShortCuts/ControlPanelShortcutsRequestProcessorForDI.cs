/*
 * On a Set request, adds "ControlPanelShortcutsEnable" from the DistributedEnterpriseInkMfp
 * feature list with the value "True" and moves it to the front of the request's MCO list. Other
 * operations are untouched. Errors are logged, but the method still returns true, so a failure
 * here does not stop the request. ControlPanelShortcutsResponseProcessorForDI later removes the
 * result for this added entry.
 */
using System;
using System.Linq;
using MelteRo;
using McoTranslation.Utility;
using McoTranslation.Message;
using EapNetworkLib;

namespace McoTranslation.CustomProcessors.ControlPanelShortCuts
{
    internal class ControlPanelShortcutsRequestProcessorForDI : McoRequestProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        public ControlPanelShortcutsRequestProcessorForDI(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            if (operationType == RequestOperationType.Set)
            {
                try
                {
                    var mco = McoHelper.GetMcos(McoCommonLib.MCObjectModel.MCFamily.DistributedEnterpriseInkMfp)
                        .FirstOrDefault(m => m.Name.Equals("ControlPanelShortcutsEnable"));
                    mco.Value = "True";
                    mcoRequest.AddMco(mco);
                    // Moving "ControlPanelShortcutsEnable" to the first position
                    // so that it is applied before the other control panel shortcut settings,
                    // which depend on the shortcuts being enabled.
                    var tempMcos = mcoRequest.mcos;
                    // This is a swap, not an insert: the first entry with this name trades places
                    // with whatever was first. Example: [A, B, Enable] becomes [Enable, B, A].
                    int idx = tempMcos.ToList().FindIndex(x => x.Name == "ControlPanelShortcutsEnable");
                    var tempMco = tempMcos[idx];
                    tempMcos[idx] = tempMcos[0];
                    tempMcos[0] = tempMco;
                    mcoRequest.mcos = tempMcos;
                }
                catch (Exception ex)
                {
                    Log.Error("Error Occured in ControlPanelShortcutsRequestProcessorForDI request Processor: " + "exceptionType= " + ex.GetType().Name + ", " + "exceptionMessage= " + ex.Message);
                }
            }
            return true;
        }
    }
}
