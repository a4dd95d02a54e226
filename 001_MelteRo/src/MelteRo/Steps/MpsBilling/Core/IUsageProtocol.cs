/*
 * GetUsage writes one protocol's usage into a results document under an asset element.
 */
using MelteRo.Steps.MpsBilling.Printers.Common;
using System.Xml;

namespace MelteRo.Steps.MpsBilling.Core
{
    /// <summary>
    /// Usage Protocol Protocol Native C# version
    /// </summary>
    public interface IUsageProtocol
    {
        void GetUsage(XmlDocument results, XmlElement assetElement);
    }

    /// <summary>
    /// Creates the IUsageProtocol for a RequestType from the helper, device access and identity.
    /// </summary>
    public interface IUsageProtocolCollectorCreator
    {
        IUsageProtocol Create(RequestType requestType, IApplianceHelper applianceHelper, UsageDeviceAccess deviceAccess, Identity deviceIdentity);
    }

}
