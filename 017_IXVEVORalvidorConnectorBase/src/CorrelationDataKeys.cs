namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    /// The correlation data keys should be used with the Descriptor Event Handlers.
    /// </summary>
    public static class CorrelationDataKeys
    {
        /// <summary>
        /// The Descriptor Key
        /// </summary>
        public const string DescriptorKey = "Descriptor";
    }
}
