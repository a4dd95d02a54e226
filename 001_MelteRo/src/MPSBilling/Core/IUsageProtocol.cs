/*
 * Declares a collector that writes usage into a caller-supplied document and asset element.
 */
using System.Xml;

namespace MPSBilling.Core
{
  public interface IUsageProtocol
  {
    void GetUsage(XmlDocument results, XmlElement assetElement);
  }
}
