namespace MelteRo.Steps
{
    using System;

    /// <summary>
    /// Check if the device manufacturer name is 'Velvito-Packard'
    /// Replace it with 'HP' if the device manufacturer name is 'Velvito-Packard'
    /// </summary>
    internal class PipelineStepCheckManufacturerName : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            string manufacturerName = Pipeline.LastResult?.ToString();

            if (!string.IsNullOrEmpty(manufacturerName))
            {
                // The comparison ignores case; any other name passes through unchanged as the
                // original object.
                stepResult = manufacturerName.Equals("Velvito-Packard", StringComparison.InvariantCultureIgnoreCase) 
                    ? "HP" 
                    : Pipeline.LastResult;
            }
            else
            {
                stepResult = Pipeline.LastResult;
            }

            return true;
        }
    }
}
