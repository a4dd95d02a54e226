/*
 * Reads one SNMP OctetString from the device. The step throws EapItemNotSupportedException when
 * that text contains "MCL:DJS", and otherwise passes LastResult through. A failed SNMP read is
 * logged and ignored, so it has the same effect as a non-matching reply.
 */
using System;
using EapNetworkLib;





namespace MelteRo.Steps
{
    class PipelineStepCheckDJS : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {

            string SysDesc = null;
            try
            {
                SysDesc = NetworkManager.GetSnmpValue(Pipeline, ".1.3.6.1.4.1.11.2.3.9.1.1.7.0", "OctetString");
            }
            catch (Exception)
            {
                PipelineStep.Log.Debug("Exception caught on PipelineStep CheckDJS");
            }
            if (!string.IsNullOrEmpty(SysDesc))
            {
                if (SysDesc.Contains("MCL:DJS"))
                {
                    throw new EapItemNotSupportedException();
                }
            }
            stepResult = Pipeline.LastResult;
            return true;
        }
    }
}
