namespace MelteRo.Steps
{
    /**
     * Factory for creating a pipeline step primitive from a step name. */
    internal interface IPipelineStepPrimitiveFactory
    {
        /**
         * Create the given step. */
        PipelineStep Create(string stepName);
    }
}
