using System;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Plugins;
using DeviceItemOperation = IXVEVO.Ralvidor.Common.Api.Proxy.DeviceItemOperation;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Ext.PrintQuality
{
    /// <summary>
    /// Represents the request for a print quality work item;
    /// </summary>
    public abstract class PrintQualityItemRequest
    {
        /// <summary>
        /// The name of the configuration item.
        /// </summary>
        protected abstract string Name { get; }

        private readonly PrintQualityWorkRequest _request;
        private readonly string _guid;
        /// <summary>
        /// Guid and timeout are stored as given; subclasses that do not need them pass null.
        /// </summary>
        private readonly string _timeout;

        protected PrintQualityWorkRequest Request => _request;
        protected string Guid => _guid;
        protected string Timeout => _timeout;

        protected PrintQualityItemRequest(PrintQualityWorkRequest request, string guid, string timeout)
        {
            _request = request;
            _guid = guid;
            _timeout = timeout;
        }

        /// <summary>
        /// Creates the get configuration item with operation Get.
        /// </summary>
        public virtual ConfigItem CreateGet()
        {
            return new ConfigItem() { Name = this.Name, Operation = DeviceItemOperation.Get };
        }

        /// <summary>
        /// Creates the set configuration item with operation Set.
        /// </summary>
        public virtual ConfigItem CreateSet()
        {
            // Throws rather than returning null so a Set on a read-only item fails at build time.
            throw new NotSupportedException(this.Name + " is not settable.");
        }
    }
}
