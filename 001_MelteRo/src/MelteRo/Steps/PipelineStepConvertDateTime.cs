/*
 * Rewrites the previous step's date-time text as yyyy-MM-ddTHH:mm:ss.fffZ. Text already in that
 * form, text that cannot be parsed, and non-string results pass through unchanged. The step always
 * returns true.
 */
using System;
using System.Globalization;

namespace MelteRo.Steps
{
    class PipelineStepConvertDateTime : PipelineStep
    {
        
        protected override bool Execute(out object stepResult)
        {
            var result = Pipeline.LastResult as string;
            stepResult = Pipeline.LastResult;
            //Date format example: 2011-09-28T10:14:16.342Z
            if (!DateTime.TryParseExact(result, "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateTime))
            {
                // Example: "2011-09-28 10:14:16" becomes "2011-09-28T10:14:16.000Z"; the Z is
                // written as literal text.
                if (DateTime.TryParse(result, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
                    stepResult = dateTime.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'");
            }
            return true;
        }
    }
}
