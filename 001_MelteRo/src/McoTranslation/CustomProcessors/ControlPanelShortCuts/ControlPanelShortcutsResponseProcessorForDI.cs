/*
 * On a Set response, removes the "ControlPanelShortcutsEnable" result that
 * ControlPanelShortcutsRequestProcessorForDI inserted, so callers see results only for the
 * settings they asked for. Other operations are untouched, and the method always returns true.
 */
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System.Linq;

namespace McoTranslation.CustomProcessors.ControlPanelShortCuts
{
    internal class ControlPanelShortcutsResponseProcessorForDI : McoResponseProcessor
    {
        public ControlPanelShortcutsResponseProcessorForDI(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            if (operationType == RequestOperationType.Set)
            {
                var mco = this.mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "ControlPanelShortcutsEnable");
                mcoResponse.RemoveMcoResponse(mco);
            }
            return true;
        }
    }
}
