/*
 * Holds the request element name, the response element name and the response's DTD file name.
 */
namespace MelteRo.Steps.MpsBilling.Core
{
    public struct UsageCollectorDefsFields
    {
        public static readonly string KReqName = "GetUsageCollectionResponse";
        public static readonly string KRespName = "UsageCollection";
        public static readonly string KRespDtd = "UsageCollection.dtd";
    }

}
