namespace IXVEVO.Ralvidor.Connector.Base
{
    using System.Collections.Generic;
    using Common.Api.Proxy;

    /// <summary>
    /// ConfigFile is an abstraction that has to do with writing, updating, and deleting items added
    /// to the RALVIDOR Connector configuration file
    /// </summary>
    public interface IConfigFile : System.IDisposable
    {
        /// <summary>
        /// Method used to retrieve a dictionary of all the items inside of the RALVIDOR config file
        /// </summary>
        /// <returns>returns A dictionary that holds a key-value pair of the config items</returns>
        Dictionary<string, string> GetAllConfigItems();

        /// <summary>
        /// Makes a method call to the ConfigFile class which returns the property value of the setting
        /// requested by the application
        /// </summary>
        /// <param name="itemName">The name of the setting we want to get</param>
        /// <param name="itemDefault">The value of the setting we want to get</param>
        /// <returns>A string that contains the value of the setting in the configuration file</returns>
        string GetConfigItem(string itemName, string itemDefault);

        /// <summary>
        /// Makes a method call to the ConfigFile class which returns the property value of the setting
        /// requested by the application
        /// </summary>
        /// <param name="itemName">The name of the setting we want to get</param>
        /// <param name="itemDefault">The value of the setting we want to get</param>
        /// <param name="addDefaultToSettings">A boolean indicating to add the default value to the setting if there is no setting</param>
        /// <returns>A string that contains the value of the setting in the configuration file</returns>
        string GetConfigItem(string itemName, string itemDefault, bool addDefaultToSettings);

        /// <summary>
        /// Used to return a decrypted version of an encrypted settings.
        /// </summary>
        /// <param name="item">The name of the setting to return</param>
        /// <param name="itemDefault">A default value return</param>
        /// <param name="addDefaultToSettings">whether or not to set the settings file with the default</param>
        /// <returns>decrypted version of the  settings or default</returns>
        string GetDecryptedConfigItem(string item, string itemDefault, bool addDefaultToSettings);

        /// <summary>
        /// Used to assign a value to the specified config item
        /// </summary>
        /// <param name="itemName">config item</param>
        /// <param name="itemValue">config item value</param>
        void SetConfigItem(string itemName, string itemValue);

        /// <summary>
        /// Used to assign an encrypted value to the specified config item
        /// </summary>
        /// <param name="itemName">config item</param>
        /// <param name="itemValue">config item value</param>
        void SetEncryptedConfigItem(string itemName, string itemValue);

        /// <summary>
        /// Sets the connector configuration settings. Return results.
        /// NOTE: Configuration changes will NOT take effect until the proxy is stopped and restarted!
        /// </summary>
        /// <param name="configSettings">contains the configuration settings to set</param>
        /// <returns>return configuration settings with status attached</returns>
        ConnectorConfigSettingsResults SetConnectorConfigurationSettings(ConnectorConfigurationSettings configSettings);

        /// <summary>
        /// Checks if item is allowed to be set to that value.
        /// </summary>
        /// <param name="itemName">name of setting</param>
        /// <param name="itemValue">value of setting</param>
        /// <returns>whether you can set it or not</returns>
        bool CanAssign(string itemName, string itemValue);
    }
}
