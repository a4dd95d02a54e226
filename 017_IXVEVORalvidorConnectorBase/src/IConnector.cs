namespace IXVEVO.Ralvidor.Connector.Base
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Common.Api.Proxy;
    using IXVEVO.Ralvidor.Connector.Base.Web;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Defines Interaction with the Cloud Proxy Interface.
    /// </summary>
    public interface IConnector : IConnectorModule
    {
        /// <summary>
        /// Gets a value indicating whether The Proxy Is Running
        /// </summary>
        bool IsRunning { get; }

        /// <summary>
        /// Gets ConnectorStatus - In order for proxy status to work all child modules must use this setter
        /// </summary>
        ConnectorStatus ConnectorStatus { get; }

        /// <summary>
        /// Gets or sets an external ConnectorStatus value
        /// </summary>
        ConnectorStatus ExternalConnectorStatus { get; set; }

        /// <summary>
        /// Gets Network Information of the Connector Machine
        /// </summary>
        NetworkInformation NetworkInformation { get; }

        /// <summary>
        /// Gets the troubleshooting functionality of the connector.
        /// </summary>
        IConnectorDiagnostics ConnectorDiagnostics { get; }

        /// <summary>
        /// Gets The Proxy Configuration Information
        /// </summary>
        CloudProxyIdentification Configuration { get; }

        /// <summary>
        /// Updates Configuration using provided info
        /// </summary>
        /// <param name="regKey">registration key</param>
        /// <param name="info">Configuration Information</param>
        void UpdateConfigurationWithoutServerUpdate(string regKey, CloudProxyInformation info);

        /// <summary>
        /// Updates Configuration using provided info and updates the server.
        /// </summary>
        /// <param name="regKey">registration key</param>
        /// <param name="info">Configuration Information</param>
        /// <returns>a task to await</returns>
        Task UpdateConfigurationWithServerUpdateAsync(string regKey, CloudProxyInformation info);

        /// <summary>
        /// Registers that there is a new connector on a customers machine.
        /// </summary>
        /// <param name="registrationKey">keyt o identify upgrade</param>
        /// <param name="isvApiKey">their key for us.</param>
        /// <param name="version">what version the connector is.</param>
        /// <returns>the RALVIDOR server location</returns>
        Task<string> RegisterIsvCustomerAsync(string registrationKey, string isvApiKey, string version);

        /// <summary>
        /// Gets or sets The Registration Key
        /// </summary>
        string RegistrationKey { get; set; }

        /// <summary>
        /// Gets or sets The RALVIDOR Url
        /// </summary>
        string RalvidorLocation { get; set; }

        /// <summary>
        /// Gets the version of RALVIDOR the connector is running against.
        /// </summary>
        string RalvidorVersion { get; }

        /// <summary>
        /// Gets the version of the connector.
        /// </summary>
        string ProxyVersion { get; }

        /// <summary>
        /// Gets or sets The Proxy WebProxy Information
        /// </summary>
        WebProxyInformation WebProxyInformation { get; set; }

        /// <summary>
        /// Gets The Connector GUID
        /// </summary>
        Guid ConnectorGuid { get; }

        /// <summary>
        /// Gets the result of our configuration tests.
        /// </summary>
        IList<ConnectionDiagnosisResult> ConfigurationResults { get; }

        /// <summary>
        /// Gets the result of our Connection tests.
        /// </summary>
        IList<ConnectionDiagnosisResult> ConnectionResults { get; }

        /// <summary>
        /// Gets the result of our Registration tests.
        /// </summary>
        IList<ConnectionDiagnosisResult> RegistrationResults { get; }

        /// <summary>
        /// Updates Customer Preferences in Ralvidor
        /// </summary>
        /// <param name="customerPreferences">preferences to change</param>
        Task UpdateCustomerPreferencesAsync(Dictionary<string, JToken> customerPreferences);

        /// <summary>
        /// Queue an upgrade for the connector, will be triggered when the connector is 'available'
        /// </summary>
        /// <param name="data">the upgradeConnector info</param>
        /// <returns>a task to wait on</returns>
        Task<HttpResponseMessage> QueueUpgradeConnectorAsync(QueueUpgradeConnectorData data);

        /// <summary>
        /// Sends a startup notification.
        /// </summary>
        void StartupNotification();

        /// <summary>
        /// Sends a shutdown notification
        /// </summary>
        void ShutdownNotification();
    }
}
