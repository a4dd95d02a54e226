namespace MelteRo.Steps
{
    /// <summary>
    /// Pentane step : convert EwsUi to ControlPanelLock.
    /// </summary>
    internal class PipelineStepControlPanelLockPentane : PipelineStep
    {
        /// <summary>
        /// Executes the step functionality.
        /// </summary>
        /// <param name="stepResult">Null string or Message.</param>
        /// <returns>Pipeline step success or failure.</returns>
        protected override bool Execute(out object stepResult)
        {
            // Maps the two known device levels to lists of panel-lock levels; any other value,
            // including null, is passed through unchanged.
            string ewsUi = Pipeline.LastResult?.ToString();
            if (ewsUi == "open")
            {
                ewsUi = "UNLOCK | MINIMUM";
            }
            else
            {
                if (ewsUi == "mostlyRestricted")
                {
                    ewsUi = "MODERATE | INTERMEDIATE | MAXIMUM";
                }
            }

            stepResult = ewsUi;
            return true;
        }
    }
}
