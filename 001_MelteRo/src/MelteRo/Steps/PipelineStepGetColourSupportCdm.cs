/*
 * Maps the previous step's result to a colour-support flag. Text containing C, Y or M gives
 * "True", and other text gives "False"; for example, "K" gives "False". A null or empty result
 * passes through unchanged.
 */
namespace MelteRo.Steps
{
    class PipelineStepGetColourSupportCdm : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            string result = Pipeline.LastResult?.ToString();
            stepResult = Pipeline.LastResult;
            if (!string.IsNullOrEmpty(result))
            {
                if (result.Contains("C") || result.Contains("Y") || result.Contains("M"))
                {
                    stepResult = "True";
                }
                else
                {
                    stepResult = "False";
                }
            }
            return true;
        }
    }
}
