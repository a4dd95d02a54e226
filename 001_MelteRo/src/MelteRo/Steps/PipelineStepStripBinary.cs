using System;
using System.Linq;
using System.Collections.Generic;

namespace MelteRo.Steps
{
    /// <summary>
    /// Removes control characters and anything at or above code 127, keeping printable ASCII only.
    /// </summary>
    internal class PipelineStepStripBinary : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            string pipelineResultText = (string)Pipeline.LastResult;

            IEnumerable<char> checkedText = pipelineResultText.Where(c => !Char.IsControl(c) && c < 127);
            char[] strippedResultsAsCharacterArray = checkedText.Select(c => c).ToArray();
            string textWithoutBinary = new string(strippedResultsAsCharacterArray);

            Log.Debug(string.Format("  PipelineStep #{0} StripBinary: {1} --> {2}", Pipeline.ExecuteNextOrderNumber, pipelineResultText, textWithoutBinary));

            stepResult = textWithoutBinary;
            return true;
        }
    }
}
