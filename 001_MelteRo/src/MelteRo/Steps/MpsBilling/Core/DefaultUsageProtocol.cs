using System.Xml;

namespace MelteRo.Steps.MpsBilling.Core
{
    public class DefaultUsageProtocol : IUsageProtocol
    {
        /// <summary>
        /// Leaves the asset element empty, so the result carries only the header.
        /// </summary>
        public void GetUsage(XmlDocument results, XmlElement assetElement)
        {
            // No protocol available, leave this function blank so nothing is returned
        }
    }
}
