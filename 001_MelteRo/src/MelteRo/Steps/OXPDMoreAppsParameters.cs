/*
 * Plain data holder that groups string settings and one unsigned position for a step to pass
 * together; it has no behavior or validation, so unset strings stay null.
 */
namespace MelteRo.Steps
{
    class OXPDMoreAppsParameters
    {
        public string AppId { get; set; }
        public string IpAddress { get; set; }
        public string AdminPassword { get; set; }
        public string TitleLocValue { get; set; }
        public string DescriptionsLocValue { get; set; }
        public string InitialPostQueryFormatString { get; set; }
        public string WebUri { get; set; }
        public string NetworkUserName { get; set; }
        public string NetworkPassword { get; set; }
        public string NetworkDomain { get; set; }
        public string IconStream { get; set; }
        /// <summary>
        /// As a ushort this ranges from 0 to 65535 and is 0 when never set.
        /// </summary>
        public ushort RequestedPosition { get; set; }
    }
}
