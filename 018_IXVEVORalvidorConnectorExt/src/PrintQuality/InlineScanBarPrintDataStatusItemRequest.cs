/*
 * Builds the Set item for InlineScanBarPrintDataStatus from the work request's test run metadata
 * and print data, sending the data's MIME type as printFormat and its Base64 content, tagged with
 * the guid. Get falls back to the base item, which carries only the name.
 */
using IXVEVO.Ralvidor.Common.Api.Proxy;

namespace IXVEVO.Ralvidor.Connector.Ext.PrintQuality
{
    public class InlineScanBarPrintDataStatusItemRequest : PrintQualityItemRequest
    {
        public InlineScanBarPrintDataStatusItemRequest(PrintQualityWorkRequest request, string guid, string timeout) : base(request, guid, timeout) { }

        protected override string Name => "InlineScanBarPrintDataStatus";

        public override ConfigItem CreateSet()
        {
            var item = new ConfigItem() { Name = this.Name, Operation = DeviceItemOperation.Set };
            item.Parameters.Add("testRunMetadata", Request.TestRunMetadata);
            item.Parameters.Add("printFormat", Request.PrintData.MimeType);
            item.Parameters.Add("base64Representation", Request.PrintData.Base64Representation);
            item.Parameters.Add("guid", Guid);
            return item;
        }
    }
}
