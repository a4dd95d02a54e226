namespace IXVEVO.Ralvidor.Connector.Ext.RealTimeEvents
{
    /// <summary>
    /// Names used in the correlation data posted with a work result.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Keys of the correlation data; "DeviceId" and "CorrelationId" are the keys the other
        /// handlers read.
        /// </summary>
        public static class CorrelationIdConstantKey
        {
            public const string WorkItemId = "WorkItemId";
            public const string DeviceId = "DeviceId";
            public const string BuiltInTemplateName = "BuiltInTemplateName";
            public const string JobType = "JobType";
            public const string IsListener = "IsListener";
            public const string CorrelationId = "CorrelationId";
        }

        /// <summary>
        /// Values of the JobType key.
        /// </summary>
        public static class WorkItemTypes
        {
            public const string Polling = "Polling";
        }
    }
}
