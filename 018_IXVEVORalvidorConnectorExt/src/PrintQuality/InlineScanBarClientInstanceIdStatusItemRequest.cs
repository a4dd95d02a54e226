/*
 * Builds the Get item for InlineScanBarClientInstanceIdStatus, adding the guid and timeout passed
 * to the constructor as parameters; Set stays unsupported because the base CreateSet throws.
 */
using IXVEVO.Ralvidor.Common.Api.Proxy;

namespace IXVEVO.Ralvidor.Connector.Ext.PrintQuality
{
    public class InlineScanBarClientInstanceIdStatusItemRequest : PrintQualityItemRequest
    {
        public InlineScanBarClientInstanceIdStatusItemRequest(PrintQualityWorkRequest request, string guid, string timeout) : base(request, guid, timeout) { }

        protected override string Name => "InlineScanBarClientInstanceIdStatus";

        public override ConfigItem CreateGet()
        {
            var item = new ConfigItem() { Name = this.Name, Operation = DeviceItemOperation.Get };
            item.Parameters.Add("guid", Guid);
            item.Parameters.Add("timeout", Timeout);
            return item;
        }
    }
}
