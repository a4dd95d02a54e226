using System;
using System.Management.Instrumentation;
using System.Xml.Linq;
using System.Xml.XPath;
using MelteRo.Metadata;
using MelteRo.Binding;
using MelteRo.Pipes;
using EapNetworkLib;

namespace MelteRo.Steps
{
    /// <summary>
    /// This pipeline step determines from the device's inventory xml whether secure file erase is supported
    /// </summary>
    internal class PipelineStepGetCanSecureFileEraseJedi : PipelineStep
    {
        /// <summary>
        /// Returns "True" when any CanSecureFileErase element reads exactly "true", otherwise
        /// "False".
        /// </summary>
        protected override bool Execute(out object stepResult)
        {
            // get the input sequence
            var xmlInput = (string)Pipeline.LastResult;
            // Checks for empty strings
            if (xmlInput == null || xmlInput == String.Empty)
            {
                stepResult = "GetCanSecureFileErase xml input is null or empty";
                Log.Error(stepResult.ToString());
                AddResultDetails((string)stepResult);
                return false;
            }

            // The element is searched anywhere in the document and by local name, so namespaces do
            // not matter.
            var inventoryHp =
                XElement.Parse(xmlInput).XPathSelectElements("//*[local-name()='CanSecureFileErase']");

            // Default value is set to false since <CanSecureFileErase> tag will be mentioned only in device that supports File Shredding
            stepResult = "False";
            foreach (var node in inventoryHp)
            {
                Log.DebugFormat("  PipelineStep #{0} Can secure file erase {1}", Pipeline.ExecuteNextOrderNumber, node.Value);
                // The comparison is case-sensitive, so "True" or a value with spaces counts as
                // unsupported.
                if (node.Value.Equals("true"))
                {
                    stepResult = "True";
                    // The first true value settles the result; later elements are only skipped.
                    break;
                }
            }
            Log.DebugFormat("  PipelineStep #{0} GetCanSecureFileErase returned {1}", Pipeline.ExecuteNextOrderNumber, stepResult);
            return true;
        }
    }
}
