namespace IXVEVO.Ralvidor.Connector.Ext.Discovery
{
    /// <summary>
    ///     An IP address range.
    /// </summary>
    public class IPAddressRange
    {
        /// <summary>
        ///     Gets or sets the start IP address.
        /// </summary>
        public string StartAddress { get; set; }

        /// <summary>
        ///     Gets or sets the end IP address.
        /// </summary>
        public string EndAddress { get; set; }
    }
}
