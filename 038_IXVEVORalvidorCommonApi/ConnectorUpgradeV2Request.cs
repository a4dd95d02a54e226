namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Work asking the connector to upgrade itself.
    /// </summary>
    public class ConnectorUpgradeV2Request
    {
        /// <summary>The connector version the upgrade installs.</summary>
        public string Version { get; set; }

        /// <summary>The cloud path the installer is downloaded from.</summary>
        public string InstallerUrl { get; set; }

        /// <summary>The arguments the installer runs with.</summary>
        public string InstallerArguments { get; set; }
    }
}
