/*
 * Declares the contract for building usage-collection XML. One call creates the result document
 * from an appliance serial number, customer PIN and transaction id. The other members add asset,
 * device, error and warning elements into a document the caller passes in. HadAnError exposes an
 * error flag that the implementation sets.
 */
using System;
using System.Xml;

namespace MPSBilling.Core
{
  public interface IApplianceHelper
  {
	  bool HadAnError { get; }
	  XmlDocument CreateUsageCollectionHeaderAndResultDocument(String appSerialNum, String customerPin, String transactionId);
	  void CreateAssetElements_SetDeviceInfo_SNMP(UsageDeviceAccess deviceAccess, XmlDocument resultXmlDocument, XmlElement assetElement, XmlElement resultElement, MPSBilling.IDevice aDevice);
	  /// <summary>
	  /// Returns the same IDevice type that CreateAssetElements_SetDeviceInfo_SNMP takes, with an
	  /// int bucket-number override alongside the model name.
	  /// </summary>
	  MPSBilling.IDevice CreateValidSnmpDevice(UsageDeviceAccess deviceAccess, string modelName, int bucketNumberOverride, XmlElement resultElement, XmlDocument doc);
	  void AddAssetErrorElement(XmlElement resultElement, String errCode, String errDef, XmlDocument doc);
	  void AddAppErrorElement(XmlElement root, String errCode, String errDef, XmlDocument doc);
	  void AddAssetWarningElement(XmlElement root, String errCode, String errDef, XmlDocument doc);
	  XmlElement AddApplianceNodes(XmlElement toNode, String serialNumber, XmlDocument doc);
	  XmlDocument PostApplianceError(String applianceErrorCode, String errorDescription, String deviceSerialNumberIn, String customerPinIn);
  }
}
