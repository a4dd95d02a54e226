/*
 * Names the InlineScanBarCapabilities item with no guid or timeout; the inherited CreateGet builds
 * its Get item and CreateSet throws NotSupportedException.
 */
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Plugins;

namespace IXVEVO.Ralvidor.Connector.Ext.PrintQuality
{
    public class InlineScanBarCapabilitiesItemRequest : PrintQualityItemRequest
    {
        public InlineScanBarCapabilitiesItemRequest(PrintQualityWorkRequest request) : base(request, null, null) { }

        protected override string Name => "InlineScanBarCapabilities";
    }
}
