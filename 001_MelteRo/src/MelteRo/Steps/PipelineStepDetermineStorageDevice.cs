/*
 * For the Enterprise operand, checks that the device's secure storage drive reports one of four
 * accepted make and model strings, and raises EapItemNotSupportedException otherwise. The storage
 * query runs with a temporary portOverride parameter of 7627, which the finally block removes
 * again. For any other operand no request is made, and the step passes the previous result
 * through.
 */
namespace MelteRo.Steps

{
    using McoTranslation.Message;
    using Pipes;
    using System;
    using System.Collections.Generic;
    using EapNetworkLib;

    /// <summary>
    /// step to read the make and model of the secure storage hard drive
    /// </summary>
    internal class PipelineStepDetermineStorageDevice : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            // Set only after Add succeeds, so the finally block removes portOverride only when
            // this step added it.
            bool portOverrideAdded = false;
            try
            {
                this.Pipeline.Parameters.Add("portOverride", 7627);
                portOverrideAdded = true;
                if (this.Operand.Equals("Enterprise"))
                {
                    string xpath = "//st:StorageService/st:DigitalStorageDevices/st:DigitalStorageDevice/dd:MakeAndModel";
                    List<string> variables = new List<string>();
                    variables.Add("HP Secure Hard Disk");
                    variables.Add("Hitachi HTS723232A7A365");
                    variables.Add("TOSHIBA MQ01ABU050W");
                    variables.Add("TOSHIBA_MQ01ABU050W");
                    // Reads the drive's MakeAndModel from /storage; the single returned string is
                    // the only value compared below.
                    string result = this.NetworkManager.GetXmlRestValue(
                    this.Pipeline,
                    "/storage",
                    new XmlSelectionParams { Xpath = xpath },
                    null,
                    "GetRequestJedi.StorageService");

                    // The match is exact and case-sensitive on the whole string, e.g. TOSHIBA
                    // MQ01ABU050W passes but toshiba MQ01ABU050W does not.
                    if (!variables.Contains(result))
                    {
                        throw new EapItemNotSupportedException();
                    }
                }
                // The port override added here is removed in the finally block, so it does not
                // stay in the parameters for later steps.
            }
            catch (EapItemNotSupportedException)
            {
                // This handler must stay ahead of the general one. Without it, the catch-all would
                // absorb the unsupported-item exception and the step would succeed.
                PipelineStep.Log.DebugFormat("Pipeline returned Item Not Supported.");
                throw new EapItemNotSupportedException();
            }
            catch (Exception ex)
            {
                // Any other failure, including one from the request itself, is only logged, and
                // the step still returns true.
                PipelineStep.Log.Debug((string.Format("Exception occured in pipeline step DetermineStorageDevice: exception ={0}", ex)));
            }
            finally
            {
                if (portOverrideAdded)
                {
                    this.Pipeline.Parameters.Remove("portOverride");
                }
            }

            // The previous result passes through unchanged; the storage check only decides whether
            // an exception is raised.
            stepResult = this.Pipeline.LastResult;
            return true;
        }
    }
}
