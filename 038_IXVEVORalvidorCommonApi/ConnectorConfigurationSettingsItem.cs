namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// A key and value of the connector settings.
    /// </summary>
    public class ConnectorConfigurationSettingsItem
    {
        public string key { get; set; }
        public string value { get; set; }
    }
}
