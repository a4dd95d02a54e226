namespace IXVEVO.Ralvidor.Connector.Ext.Web
{
    /// <summary>
    /// Models a cloud proxy callback domain object.
    /// </summary>
    public class CredentialsCallback
    {
        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        public int Port { get; set; }
    }
}
