/*
 * Holds the data kept for one resolved container: the cloud proxy data, the connector modules and
 * the task running for them, each behind a plain get/set property with no checks.
 */
namespace IXVEVO.Ralvidor.Connector.Base
{
    using IXVEVO.Ralvidor.Common.Utility;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    [Serializable]
    public class ContainerResolutionData : IContainerResolutionData
    {
        private ICloudProxyData cpData;
        private IEnumerable<IConnectorModule> modules;

        /// <summary>
        /// Left out of serialization, so a deserialized copy has a null RunningTask while CPData
        /// and Modules are restored.
        /// </summary>
        [NonSerialized]
        private Task<List<Task>> runningTask;

        public ICloudProxyData CPData
        {
            get
            {
                return this.cpData;
            }
            set
            {
                this.cpData = value;
            }
        }

        public IEnumerable<IConnectorModule> Modules
        {
            get
            {
                return this.modules;
            }
            set
            {
                this.modules = value;
            }
        }

        public Task<List<Task>> RunningTask
        {
            get
            {
                return this.runningTask;
            }
            set
            {
                this.runningTask = value;
            }
        }
    }
}
