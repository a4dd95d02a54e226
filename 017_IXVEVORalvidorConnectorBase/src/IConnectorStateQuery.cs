namespace IXVEVO.Ralvidor.Connector.Base
{
    using System;

    /// <summary>
    /// IConnectorStateQuery allows you to query the connector state.
    /// </summary>
    public interface IConnectorStateQuery
    {
        /// <summary>
        /// Gets a value indicating whether The Connector Is Registered
        /// </summary>
        bool IsRegistered { get; }

        /// <summary>
        /// Gets a value indicating whether The Proxy Is Upgrading
        /// </summary>
        bool IsUpgradingConnector { get; set; }

        /// <summary>
        /// Gets a value indicating whether The Proxy Is Not Restarting method
        /// </summary>
        bool IsNotUpgrading { get; }

        /// <summary>
        /// Gets a value indicating whether The Proxy Is Restarting
        /// </summary>
        bool IsRestartingConnector { get; set; }

        /// <summary>
        /// Gets a TimeStamp of the restart or upgrade command time
        /// </summary>
        DateTime StartedRestartOrUpgradeTime { get; }

        /// <summary>
        /// Attempts to set the IsUpgradingConnector flag, skip if already set.
        /// </summary>
        /// <returns>true if not already, false if allready set.</returns>
        bool TrySetIsUpgradingConnector();

        /// <summary>
        /// Attempts to set the IsRestartingConnector flag, skip if already set.
        /// </summary>
        /// <returns>true if not already, false if allready set.</returns>
        bool TrySetIsRestartingConnector();

        /// <summary>
        /// Return upgrade in progress count
        /// </summary>
        /// <returns>returns the count of upgrade in progress</returns>
        int FirmwareUpgradesInProgress();

        /// <summary>
        /// Increments the counter for upgrades in progress
        /// </summary>
        void AddFirmwareUpgradeInProgress();

        /// <summary>
        /// Decrements the counter for upgrades in progress
        /// </summary>
        void RemoveFirmwareUpgradeInProgress();
    }
}
