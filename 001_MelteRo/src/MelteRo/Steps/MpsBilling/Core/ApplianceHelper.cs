/*
 * Builds parts of the usage-collection result XML and creates the printer object that queries a
 * device over SNMP. The header document is created first and holds the appliance serial, customer
 * PIN and transaction id. Asset elements are then filled from a device object that
 * CreateValidSnmpDevice picks by bucket name through reflection. Failures are logged and raised as
 * library exceptions, except device info reads, which only log a warning.
 */
using System;
using System.Xml;
using MelteRo.Steps.MpsBilling.Printers;
using MelteRo.Steps.MpsBilling.Printers.Common;
using EapNetworkLib;
using EapXmlRepository;

namespace MelteRo.Steps.MpsBilling.Core
{
    public class ApplianceHelper : IApplianceHelper
    {
        /// <summary>
        /// Builds the result document, then appends the appliance node, the customer PIN and the
        /// transaction id under its root, in that order. Creation errors are logged and rethrown as
        /// EapXmlException wrapping the cause.
        /// </summary>
        public XmlDocument CreateUsageCollectionHeaderAndResultDocument(string appSerialNum, string customerPin, string transactionId)
        {
            XmlDocument resultXmlDocument;
            XmlElement headerElement;

            try
            {
                resultXmlDocument = DocumentHelper.CreateDocumentForUsageCollection(out headerElement);
            }
            catch (Exception e)
            {
                EapLog.EapMpsBillingLog.Error("src=ApplianceHelper, method=CreateUsageCollectionHeaderAndResultDocument, message=Unable to create XML Document for Usage Collection: exceptionType= " +
                    e.GetType().Name + ", exceptionMessage= " + e.Message);
                throw new EapXmlException("Unable to create XML Document for Usage Collection", e);
            }

            XmlElement resultXmlElement = resultXmlDocument.DocumentElement;
            AddApplianceNodes(resultXmlElement, appSerialNum, resultXmlDocument);
            DocumentHelper.AddTextNode(resultXmlElement, ApplianceDefs.kCUSTOMER_PIN_ELEMENT, customerPin, resultXmlDocument);
            DocumentHelper.AddTextNode(resultXmlElement, ApplianceDefs.kTRANSACTION_ID_ELEMENT, transactionId, resultXmlDocument);

            // The header element comes from the factory's out parameter, and the namespace
            // attribute is set only when one was returned.
            if (headerElement != null)
                headerElement.SetAttribute("xmlns", ApplianceDefs.kUSAGE_COLLECTION);
            
            return resultXmlDocument;
        }

        /// <summary>
        /// Fills an asset element with serial number, asset id, SNMP protocol marker and model
        /// name, then adds model number, firmware version and date code only when each is
        /// non-empty. A read failure only logs a warning, and values read before it are kept: if
        /// GetFwVersion throws, the model number is still written and both firmware fields are left
        /// out.
        /// </summary>
        public void CreateAssetElements_SetDeviceInfo_SNMP(UsageDeviceAccess deviceAccess, Identity deviceIdentity, XmlDocument resultXmlDocument, XmlElement assetElement,
            XmlElement resultElement, IDevice aDevice)
        {
            string modelNumber = string.Empty;
            string fwVersion = string.Empty;
            string fwDateCode = string.Empty;

            try
            {
                modelNumber = aDevice.GetModelNumber();
                fwVersion = aDevice.GetFwVersion();
                fwDateCode = aDevice.GetFwDateCode();
            }
            catch (Exception ex)
            {
                TraceWarning(deviceAccess, deviceIdentity, "Error retrieving model number, firmware version or firmware date code from device, exception=" + ex.Message);
            }

            XmlElement serialNumberElement = DocumentHelper.AddElementNode(assetElement, ApplianceDefs.kSERIAL_NUMBER_ELEMENT, resultXmlDocument);
            serialNumberElement.InnerText = deviceIdentity.SerialNumber;
            assetElement.AppendChild(serialNumberElement);

            XmlElement assetIdElement = DocumentHelper.AddElementNode(assetElement, ApplianceDefs.kASSET_ID_ELEMENT, resultXmlDocument);
            // A null access object or a null or empty GUID writes the placeholder constant instead
            // of a blank id.
            assetIdElement.InnerText = string.IsNullOrEmpty(deviceAccess?.DeviceGuid)? ApplianceDefs.kBOGUS_DATA : deviceAccess.DeviceGuid;
            assetElement.AppendChild(assetIdElement);

            XmlElement collectProtocolType = DocumentHelper.AddTextNode(assetElement, ApplianceDefs.kCOLLECT_PROTOCOL_ELEMENT, "", resultXmlDocument);
            collectProtocolType.SetAttribute(ApplianceDefs.kCOLLECT_PROTOCOL_TYPE_ATTR, ApplianceDefs.kSNMP);

            DocumentHelper.AddTextNode(assetElement, ApplianceDefs.kMODEL_NAME_ELEMENT, deviceIdentity.DeviceModel, resultXmlDocument);
            
            if (!string.IsNullOrEmpty(modelNumber))
            {
                DocumentHelper.AddTextNode(assetElement, ApplianceDefs.kMODEL_NUMBER_ELEMENT, modelNumber, resultXmlDocument);
            }
            if (!string.IsNullOrEmpty(fwVersion))
            {
                DocumentHelper.AddTextNode(assetElement, ApplianceDefs.kFIRMWARE_VERSION_ELEMENT, fwVersion, resultXmlDocument);
            }
            if (!string.IsNullOrEmpty(fwDateCode))
            {
                DocumentHelper.AddTextNode(assetElement, ApplianceDefs.kFIRMWARE_DATE_CODE_ELEMENT, fwDateCode, resultXmlDocument);
            }
        }

        /// <summary>
        /// Resolves the bucket name and loads the printer class of that name by reflection. It
        /// constructs the class with the device credentials and address, then sets model, serial
        /// and SNMP timeout on it.
        /// </summary>
        public IDevice CreateValidSnmpDevice(UsageDeviceAccess deviceAccess, Identity deviceIdentity, XmlElement resultElement, XmlDocument doc)
        {
            try
            {
                // A positive bucket id is looked up directly, and zero or a negative id falls back
                // to mapping the model name. Both lookups set isCanon and isSharp, which choose
                // the cast below.
                var bucketName = deviceAccess.BucketId > 0 ? DeviceSupportFile.Instance.ConvertBucketNumberToBucketName(deviceAccess.BucketId, out var isCanon, out var isSharp) : 
                    DeviceSupportFile.Instance.ConvertModelToBucketName(deviceIdentity.DeviceModel, out isCanon, out isSharp);

                // For a bucket name B the target is MelteRo.Steps.MpsBilling.Printers.B. Without
                // an assembly name, Type.GetType searches only the executing assembly and the core
                // library.
                var classType = "MelteRo.Steps.MpsBilling.Printers." + bucketName;
                var type = Type.GetType(classType);

                if (type != null)
                {
                    DeviceTemplate printerInstance;
                    if (isCanon)
                    {
                        printerInstance = (Activator.CreateInstance(type, deviceAccess?.Credentials, deviceAccess?.Address)) as CanonTemplate;
                    }
                    else if (isSharp)
                    {
                        printerInstance = (Activator.CreateInstance(type, deviceAccess?.Credentials, deviceAccess?.Address)) as SharpTemplate;
                    }
                    else
                    {
                        printerInstance = (Activator.CreateInstance(type, deviceAccess?.Credentials, deviceAccess?.Address)) as SolvoZo;
                    }

                    // The as casts give null when the created object is not the expected template
                    // type; then the method falls through and returns null instead of throwing.
                    if (printerInstance != null)
                    {
                        printerInstance.ModelName = deviceIdentity.DeviceModel;
                        printerInstance.SerialNum = deviceIdentity.SerialNumber;
                        printerInstance.SetTimeoutMillis(deviceAccess.SnmpTimeout);

                        return printerInstance;
                    }
                }
                else
                {
                    TraceWarning(deviceAccess, deviceIdentity, "Bucket " + bucketName + " resolved but reflection target " + classType + " not found");
                    throw new EapItemNotSupportedException("Usage Collection not supported for device " + deviceIdentity.DeviceModel +
                        ".  Reflection target " + classType + " not found");
                }
            }
            catch (Exception ex)
            {
                // This also catches the exception thrown in the else branch, so every failure
                // reaches callers as EapItemNotSupportedException naming only the model. The
                // detailed reason is kept only in the warning log.
                TraceWarning(deviceAccess, deviceIdentity, "Encountered exception " + ex.Message);
                throw new EapItemNotSupportedException("Usage Collection not supported for device " + deviceIdentity.DeviceModel);
            }

            return null;
        }

        /// <summary>
        /// Appends an appliance element to toNode, adds the serial number as its text child and
        /// returns the appliance element.
        /// </summary>
        public XmlElement AddApplianceNodes(XmlElement toNode, string serialNumber, XmlDocument doc)
        {
            XmlElement applianceElement = DocumentHelper.AddElementNode(toNode, ApplianceDefs.kAPPLIANCE_XML, doc);
            DocumentHelper.AddTextNode(applianceElement, ApplianceDefs.kSERIAL_NUMBER_XML, serialNumber, doc);

            return applianceElement;
        }

        /// <summary>
        /// Address fields are read null-conditionally, but deviceIdentity is dereferenced directly.
        /// </summary>
        private static void TraceWarning(UsageDeviceAccess deviceAccess, Identity deviceIdentity, string message)
        {
            EapLog.EapMpsBillingLog.Warn("src=UsageCollection address=" + deviceAccess?.Address?.HostAddress + " model=" + deviceIdentity.DeviceModel + " serial=" + deviceIdentity.SerialNumber + " message=" + message);
        }
    }
}
