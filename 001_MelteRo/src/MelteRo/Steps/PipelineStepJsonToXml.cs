namespace MelteRo.Steps
{
    using System;
    using System.Text.RegularExpressions;
    using EapXmlRepository;
    using McoTranslation.Message;
    using Newtonsoft.Json;

    internal class PipelineStepJsonToXml : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            stepResult = Pipeline.LastResult;
            // A null LastResult gives a null input here and is reported by the validation below.
            string input = Pipeline.LastResult?.ToString(); // required input could be null

            string failureResult;
            if (!ValidateInput(typeof(string), out failureResult))
            {
                stepResult = failureResult;
                return false;
            }

            try
            {
                // Replace the double quotes that delimit strings with single quotes, escaping the
                // apostrophes first so that they do not end the single-quoted strings; an escaped
                // double quote (after an odd number of backslashes) stays as it is
                input = Regex.Replace(input.Replace("'", "\\'"), @"(?<!\\)((?:\\\\)*)""", "$1'");
                // Wrapping in a "root" element lets JSON with several top-level properties become
                // valid XML; only the inner XML is returned, so the wrapper is dropped again.
                input = JsonConvert.DeserializeXmlNode(input, "root").InnerXml;
                
                Log.Debug("Json successfully converted to xml");
            }
            // Ignore EapXmlException and let it be thrown to base class
            catch (EapXmlException)
            {
                throw;
            }
            catch (Exception exception)
            {                
                // Other failures mark the pipeline failed but still return true, and the
                // unconverted input goes on as the result.
                AddingExceptionToResultDetails(exception);
                Log.Error("Not able to create xml ticket " + exception.Message);
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.None;
            }

            stepResult = input;
            return true;
        }
    }
}
