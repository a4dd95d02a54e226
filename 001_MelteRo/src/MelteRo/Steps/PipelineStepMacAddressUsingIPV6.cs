/*
 * Queries SNMP through NetworkManager for a hex-string value at a fixed OID prefix with an index
 * appended. It tries indices 0 through 9 and stops at the first non-empty answer, which it logs as
 * the resolved MAC address. A missing-instance error moves on to the next index, and any other
 * exception is logged and the loop also continues. The step always succeeds, and its result stays
 * empty when no index answers.
 */
using MelteRo;
using System;

namespace MelteRo.Steps
{
    class PipelineStepMacAddressUsingIPV6 : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            string operand = "HexString";
            string response = string.Empty;
            string oidValue = "1.3.6.1.2.1.2.2.1.6.";
            
            for (int index = 0; index < 10; index++)
            {
                try
                {
                    string oidString = oidValue + index;
                    response = NetworkManager.GetSnmpValue(Pipeline, oidString, operand);
                    if (!string.IsNullOrEmpty(response))
                    {
                        Log.Debug("Resolved MacAddress: " + response);
                        break;
                    }
                }

                catch (Exception exception)
                {
                    // NoSuchName or NoSuchInstance text, in either the exception or its inner
                    // exception, means that index has no entry, so it is logged only as a warning.
                    if ((exception.InnerException != null &&
                        (exception.InnerException.Message.Contains("NoSuchName") || exception.InnerException.Message.Contains("NoSuchInstance")))
                        || (exception.Message.Contains("NoSuchName") || exception.Message.Contains("NoSuchInstance")))
                    {
                        Log.Warn(string.Format("MacAddress not resolved with index: {0} on OID: {1}", index, oidValue));
                        continue;
                    }

                    Log.Warn("Exception occured at index " + index +
                        (exception.InnerException != null ? " with inner exception message=" + exception.InnerException.Message :
                            exception.Message != null ? " with exception message = " + exception.Message : string.Empty));
                }
            }
            stepResult = response;

            return true;
        }
    }
}
