using System;

using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    /// Connector state
    /// </summary>
    public class ConnectorStateQuery : IConnectorStateQuery
    {
        /// <summary>
        /// This state is static, so every ConnectorStateQuery instance shares the same restart,
        /// upgrade and firmware counters.
        /// </summary>
        private static bool isUpgradingConnector = false;
        private static bool isRestartingConnector = false;
        private static object syncRoot = new Object();
        private static int firmwareUpgradesInProgress = 0;
        /// <summary>
        /// Starts at type load time and changes only when a TrySet call succeeds. Setting the flags
        /// through the property setters leaves it unchanged.
        /// </summary>
        private static DateTime startedRestartOrUpgradeTime = DateTime.Now;

        private readonly ICloudProxyData connectorData;

        public ConnectorStateQuery(ICloudProxyData connectorData)
        {
            Guard.ArgumentNotNull(connectorData, "connectorData");
            this.connectorData = connectorData;
        }

        /// <summary>
        /// Indicates whether connector is registered
        /// </summary>
        public bool IsRegistered
        {
            get { return connectorData.IsRegistered; }
        }

        /// <summary>
        /// Indicates whether connector is in the upgrading or restarting state, and when the process was started.
        /// </summary>
        public DateTime StartedRestartOrUpgradeTime
        {
            get { return startedRestartOrUpgradeTime; }
        }

        /// <summary>
        /// Indicates whether connector is in the upgrading state
        /// </summary>
        public bool IsUpgradingConnector
        {
            get
            {
                lock (syncRoot)
                {
                    return isUpgradingConnector;
                }
            }
            // Sets the flag without the exclusivity check that TrySetIsUpgradingConnector
            // performs.
            set
            {
                lock (syncRoot)
                {
                    isUpgradingConnector = value;
                }
            }
        }

        /// <summary>
        /// Indicates whether connector is not in the upgrading state
        /// </summary>
        public bool IsNotUpgrading
        {
            get { return !IsUpgradingConnector; }
        }


        /// <summary>
        /// Indicates whether connector is in the restarting state
        /// </summary>
        public bool IsRestartingConnector
        {
            get
            {
                lock (syncRoot)
                {
                    return isRestartingConnector;
                }
            }
            set
            {
                lock (syncRoot)
                {
                    isRestartingConnector = value;
                }
            }
        }


        /// <summary>
        /// Tries to set connector in the restarting state if it is not in any controlled state
        /// </summary>
        /// <returns>success of the operation</returns>
        public bool TrySetIsRestartingConnector()
        {
            // Restart, connector upgrade and firmware updates are mutually exclusive. The check
            // and the set run under one lock, so two callers cannot both succeed.
            lock (syncRoot)
            {
                if (!isUpgradingConnector && FirmwareUpgradesInProgress() == 0 && !isRestartingConnector)
                {
                    startedRestartOrUpgradeTime = DateTime.Now;
                    isRestartingConnector = true;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Tries to set connector in the upgrading state if it is not in any controlled state
        /// </summary>
        /// <returns>success of the operation</returns>
        public bool TrySetIsUpgradingConnector()
        {
            lock (syncRoot)
            {
                if (!isUpgradingConnector && !isRestartingConnector && FirmwareUpgradesInProgress() == 0)
                {
                    startedRestartOrUpgradeTime = DateTime.Now;
                    isUpgradingConnector = true;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets firmware upgrades in progress
        /// </summary>
        /// <returns>total firmware upgrades in progress</returns>
        public int FirmwareUpgradesInProgress()
        {
            // Read without the lock. The TrySet methods call it while already holding syncRoot.
            return firmwareUpgradesInProgress;
        }

        /// <summary>
        /// Adds firmware upgrade flag as upgrade in progress
        /// </summary>
        public void AddFirmwareUpgradeInProgress()
        {
            lock (syncRoot)
            {
                firmwareUpgradesInProgress++;
            }
        }

        /// <summary>
        /// Removes firmware upgrade flag as upgrade completed
        /// </summary>
        public void RemoveFirmwareUpgradeInProgress()
        {
            // Nothing stops the count going below zero. A negative count would block both TrySet
            // methods, so each Add must be matched by exactly one Remove.
            lock (syncRoot)
            {
                firmwareUpgradesInProgress--;
            }
        }
    }
}
