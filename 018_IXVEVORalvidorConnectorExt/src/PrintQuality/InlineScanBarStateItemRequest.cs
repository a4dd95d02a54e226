/*
 * Builds the Set item for InlineScanBarState, asking for state readyForPrintData with
 * dataSourceMethod fixed to push.
 */
using IXVEVO.Ralvidor.Common.Api.Proxy;

namespace IXVEVO.Ralvidor.Connector.Ext.PrintQuality
{
    public class InlineScanBarStateItemRequest : PrintQualityItemRequest
    {
        public InlineScanBarStateItemRequest(PrintQualityWorkRequest request, string guid, string timeout) : base(request, guid, timeout) { }

        protected override string Name => "InlineScanBarState";

        public override ConfigItem CreateSet()
        {
            var item = new ConfigItem() { Name = this.Name, Operation = DeviceItemOperation.Set };
            item.Parameters.Add("state", "readyForPrintData");
            // The guid is sent under the name clientInstanceId here, while the status items send
            // it as guid.
            item.Parameters.Add("clientInstanceId", Guid);
            item.Parameters.Add("dataSourceMethod", "push");
            return item;
        }
    }
}
