/*
 * Builds the XML that reports usage collection from printers: a UsageCollection document headed by
 * an Appliance node, CustomerPin and TransactionId, per-device asset elements filled from SNMP
 * queries, and ErrorCode/ErrorDef blocks wrapped as app errors, asset errors or warnings.
 * HadAnError is shared state across calls: document creation, port validation and device creation
 * set it, and later steps read it to decide whether to go on or to attach an error. Error codes
 * come from ErrorDefs.BuildErrorStr, so a fatal app error reads "4.2." followed by the minor and
 * local parts. Failed device creation yields null plus an asset error rather than an exception.
 */
using System;
using System.IO;
using System.Xml;
using MPSBilling.Printers;
using MPSBilling.Printers.Common;
using EapNetworkLib.EapLog;
namespace MPSBilling.Core
{
	public class ApplianceHelper : IApplianceHelper
	{
		public bool HadAnError { get; private set; }
		/// <summary>
		/// Accumulates with +=, so text from every failed document creation on this instance is
		/// appended; only errorCode is replaced.
		/// </summary>
		private string errorDef;
		private string errorCode;

		public ApplianceHelper()
		{
			this.HadAnError = false;
			errorDef = ""; //start clean
			errorCode = ""; //start clean
		}

		public XmlDocument CreateUsageCollectionHeaderAndResultDocument(string appSerialNum, string customerPin, string transactionId)
		{
			XmlDocument doc = new XmlDocument();
			DocumentHelper docHelper = new DocumentHelper();

			XmlElement rootNode = null;
			try
			{
				// If creation throws, doc stays the empty document made above rather than null, so
				// the code below still builds a root for it.
				doc = docHelper.CreateDocumentForUsageCollection(out rootNode);
			}
			catch (Exception e)
			{
				this.HadAnError = true;
				this.errorCode = ErrorDefs.BuildErrorStr(ErrorDefs.KSeverityFatal, ErrorDefs.KMajorErrorApp, ApplianceDefs.kMINOR_ERROR_APPLIANCE, ApplianceDefs.kLOCAL_ERROR_CREATEDOC);
				errorDef += ApplianceDefs.kLOCAL_ERROR_DEF_CREATEDOC + " STACK-TRACE: " + e.StackTrace;
			}
			if (null == doc)
			{
				return null;
			}

			XmlElement root = doc.DocumentElement;
			// An empty document has no root, so a UsageCollection root is made here and also
			// becomes rootNode so it gets the namespace attribute.
			if (null == root)
			{
				root = doc.CreateElement(ApplianceDefs.kUSAGE_COLLECTION);
				doc.AppendChild(root);
				rootNode = root;
			}
			// The returned Appliance element, not the root, is where any AppError is attached
			// below.
			XmlElement resultElementForUsageCollection = AddApplianceNodes(root, appSerialNum, doc);

			// add CustomerPin element
			docHelper.AddTextNode(root, ApplianceDefs.kCUSTOMER_PIN_ELEMENT, customerPin, doc);

			// add TransactionId element
			docHelper.AddTextNode(root, ApplianceDefs.kTRANSACTION_ID_ELEMENT, transactionId, doc);

			// Set only by the failed creation above within this call, unless an earlier call on
			// the same instance already left it true.
			if (HadAnError)
			{
				// add AppError
				this.AddAppErrorElement(resultElementForUsageCollection, this.errorCode, this.errorDef, doc);
			}

			// set namespace attribute
			if (null != rootNode)
			{
				// Adds a literal xmlns attribute whose value is the UsageCollection element name.
				rootNode.SetAttribute("xmlns", ApplianceDefs.kUSAGE_COLLECTION);
			}

			return doc;
		}

		public void CreateAssetElements_SetDeviceInfo_SNMP(UsageDeviceAccess deviceAccess, XmlDocument resultXmlDocument, XmlElement assetElement, XmlElement resultElement, IDevice aDevice)
		{
			//get the things that we need to add to the asset element.
			string aModelName = string.Empty;
			string aModelNum = string.Empty;
			string aFwVersion = string.Empty;
			string aFwDateCode = string.Empty;
			
			try
			{
				// Reset first so errors left from earlier calls on this instance do not block port
				// validation or device queries for this asset.
				this.HadAnError = false;
				DocumentHelper docHelper = new DocumentHelper();

				//verify that port number did NOT come in as a string, 
				//it was NOT overridden to zero. zero is not allowed
				string jetDirectPortStr = ApplianceDefs.kBOGUS_EIO_PORT_NUMBER;
				string aserialNumber = ApplianceDefs.kBOGUS_DATA;
				// Sets HadAnError and adds an AssetError when the port text is not a number or
				// lies outside 0–999; an overflowing value throws instead and reaches the outer
				// catch, which logs and rethrows.
				ValidateJetDirectPortNumber(resultElement, jetDirectPortStr, resultXmlDocument);
				//only go on if port is good

				if (!this.HadAnError)
				{
					try
					{
						// now, gather all the data we need. NOTE: Serial Number is fetched within try/catch block because it has historically been rocky.
						//    Here in the appliance, if this fails the best we can do is log it.
						aModelName = !string.IsNullOrEmpty (deviceAccess.ModelName) ? deviceAccess.ModelName : aDevice.GetModelName ();
						aModelNum = aDevice.GetModelNumber ();
						aFwVersion = aDevice.GetFwVersion ();
						aFwDateCode = aDevice.GetFwDateCode ();
						// Queried last: if an earlier getter throws, the serial number keeps its
						// placeholder value and fields not yet fetched stay empty.
						aserialNumber = aDevice.GetSerialNumber ();
					}
					catch (DeviceQueryException dqe)
					{
						EapMPSBillingLog.Error ("ApplicanceHelper - createAssetElements_SetDeviceInfo_SNMP Unexpected error:  " + dqe.Message);
						// The error carries the device query's own code and text; the asset
						// elements below are still written with whatever values were collected.
						this.AddAssetErrorElement (resultElement, dqe.Code, dqe.Verbage, resultXmlDocument);
						this.HadAnError = true;
					}
				}

				// SerialNumber and AssetId are always written, falling back to the placeholder
				// value when no serial was fetched or the GUID is null or empty.
				XmlElement serialNumberNode = docHelper.AddElementNode(assetElement, ApplianceDefs.kSERIAL_NUMBER_ELEMENT, resultXmlDocument);
				serialNumberNode.InnerText = aserialNumber;
				assetElement.AppendChild(serialNumberNode);

				XmlElement assetIdNode = docHelper.AddElementNode(assetElement, ApplianceDefs.kASSET_ID_ELEMENT, resultXmlDocument);
				assetIdNode.InnerText = string.IsNullOrEmpty (deviceAccess.DeviceGuid) ? ApplianceDefs.kBOGUS_DATA : deviceAccess.DeviceGuid;
				assetElement.AppendChild(assetIdNode);

				XmlElement collectProtocolNode = docHelper.AddTextNode(assetElement, ApplianceDefs.kCOLLECT_PROTOCOL_ELEMENT, "", resultXmlDocument);
				collectProtocolNode.SetAttribute(ApplianceDefs.kCOLLECT_PROTOCOL_TYPE_ATTR, ApplianceDefs.kSNMP);

				// Model name is written even when empty, while model number and both firmware
				// fields are added only when non-empty.
				docHelper.AddTextNode(assetElement, ApplianceDefs.kMODEL_NAME_ELEMENT, aModelName, resultXmlDocument);

				if (!string.IsNullOrEmpty(aModelNum))
				{
					docHelper.AddTextNode(assetElement, ApplianceDefs.kMODEL_NUMBER_ELEMENT, aModelNum, resultXmlDocument);
				}
				if (!string.IsNullOrEmpty(aFwVersion))
				{
					docHelper.AddTextNode(assetElement, ApplianceDefs.kFIRMWARE_VERSION_ELEMENT, aFwVersion, resultXmlDocument);
				}
				if (!string.IsNullOrEmpty(aFwDateCode))
				{
					docHelper.AddTextNode(assetElement, ApplianceDefs.kFIRMWARE_DATE_CODE_ELEMENT, aFwDateCode, resultXmlDocument);
				}

			}
			catch (Exception ex)
			{
				EapMPSBillingLog.Error ("ApplicanceHelper - createAssetElements_SetDeviceInfo_SNMP Unexpected error:  " + ex.Message);
				// Other exceptions are logged and rethrown unchanged, leaving the asset element
				// partly filled.
				throw;
			}
		}

		public IDevice CreateValidSnmpDevice(UsageDeviceAccess deviceAccess, string modelName, int bucketNumberOverride,
			XmlElement resultElement, XmlDocument doc)
		{
			try
			{
				//find bucket for this model name
				bool isNotMAIDModel, isNotSharpModel;
				// A positive override picks the bucket by number; zero or a negative value falls
				// back to looking it up by model name, and both report the two model-kind flags.
				string bucket = bucketNumberOverride > 0
					? DeviceSupportFile.Instance.ConvertBucketNumberToBucketName(bucketNumberOverride, out isNotMAIDModel, out isNotSharpModel)
					: DeviceSupportFile.Instance.ConvertModelToBucketName(modelName, out isNotMAIDModel, out isNotSharpModel);

				EapMPSBillingLog.Debug("CreateValidSnmpDevice - bucket # - " + bucket);
				// The bucket name must match a type name under the MPSBilling namespace; otherwise
				// aType is null and the creation error below is recorded.
				Type aType = Type.GetType("MPSBilling." + bucket);
				if (aType != null)
				{
					DeviceTemplate args;
					// The flags choose the expected base type; if the created object is not of
					// that type the as cast gives null and creation counts as failed.
					if (isNotMAIDModel)
					{
						// Activator looks for a constructor taking the credentials and the
						// address.
						args = Activator.CreateInstance(aType, deviceAccess.Credentials, deviceAccess.Address) as CanonTemplate;
					}
					else if(isNotSharpModel)
					{
						args = Activator.CreateInstance(aType, deviceAccess.Credentials, deviceAccess.Address) as SharpTemplate;
					}
					else
					{
						args = Activator.CreateInstance(aType, deviceAccess.Credentials, deviceAccess.Address) as SolvoZo;
					}
					if (args != null)
					{
						args.SetTimeoutMillis (deviceAccess.SnmpTimeout);
						return args;
					}
				}
				this.SetValidSnmpDeviceCreationError(deviceAccess, modelName, resultElement, doc);
			}
			catch(Exception ex)
			{
				// Any exception, including one from a constructor or the bucket lookup, is turned
				// into an asset error with its message and stack trace, and the method returns
				// null.
				this.SetValidSnmpDeviceCreationError (deviceAccess, modelName, resultElement, doc, ex.Message, ex.StackTrace);
			}
			return null;
		}

		public void AddAssetErrorElement(XmlElement resultElement, string errCode, string errDef, XmlDocument doc)
		{
			// Each error wrapper is appended to its parent before the ErrorCode and ErrorDef
			// children are added to it.
			XmlElement assetErrorElement = doc.CreateElement(ApplianceDefs.kASSET_ERROR_ELEMENT);
			resultElement.AppendChild(assetErrorElement);
			AddErrorElements(assetErrorElement, errCode, errDef, doc);
		}

		public void AddAppErrorElement(XmlElement root, string errCode, string errDef, XmlDocument doc)
		{
			XmlElement appErrorElement = doc.CreateElement(ApplianceDefs.kAPP_ERROR_ELEMENT);
			root.AppendChild(appErrorElement);
			AddErrorElements(appErrorElement, errCode, errDef, doc);
		}

		public void AddAssetWarningElement(XmlElement root, string errCode, string errDef, XmlDocument doc)
		{

			XmlElement assetWarnElement = doc.CreateElement(ApplianceDefs.kASSET_WARNING_ELEMENT);
			root.AppendChild(assetWarnElement);
			AddErrorElements(assetWarnElement, errCode, errDef, doc);
		}

		public virtual XmlElement AddApplianceNodes(XmlElement toNode, string serialNumber, XmlDocument doc)
		{
			DocumentHelper docHelper = new DocumentHelper();
			XmlElement appNode;

			// add Appliance element as child of Usage Collection
			appNode = docHelper.AddElementNode(toNode, ApplianceDefs.kAPPLIANCE_XML, doc);
			// add serial number node as child of Appliance node
			docHelper.AddTextNode(appNode, ApplianceDefs.kSERIAL_NUMBER_XML, serialNumber, doc);

			return appNode;
		}

		/// <summary>
		/// make sure that that the ResultElemnt has valid data.  
		/// </summary>
		public void InsureResultElementForUsageCollectionIsWellFormed(XmlElement resultElementForUsageCollection, XmlDocument doc)
		{
			// An empty result gets a fatal app error, code "4.2.<minor>.<local>", so the document
			// never sends a bare result element.
			if (resultElementForUsageCollection.ChildNodes.Count == 0)
			{
				// the result element has nothing in it, that's an error.  probably we were unable to create the AssetId or SerialNumber elements, but really, who knows?
				string error = ErrorDefs.BuildErrorStr(ErrorDefs.KSeverityFatal, ErrorDefs.KMajorErrorApp, ApplianceDefs.kMINOR_ERROR_USAGECOLL, ApplianceDefs.kLOCAL_ERROR_UNKNOWN_EXCEPTION);
				this.AddAssetErrorElement(resultElementForUsageCollection, error, "Missing Result Element", doc);
			}
		}

		public virtual XmlDocument PostApplianceError(string applianceErrorCode, string errorDescription, string deviceSerialNumberIn, string customerPinIn)
		{
			try
			{
				DocumentHelper docHelper = new DocumentHelper();

				EventLogRequestDtd elrDtd = new EventLogRequestDtd();
				// The event document is built against the EventLogRequest DTD, and elements are
				// added in the order it declares: Appliance, CustomerPin, then ApplianceEvent.
				XmlDocument doc = docHelper.CreateDocumentWithInternalDtd(elrDtd.DtdValue);
				if (null == doc)
				{
					return null;
				}

				XmlElement root = doc.DocumentElement;
				AddApplianceNodes(root, deviceSerialNumberIn, doc);

				// add CustomerPin element
				docHelper.AddTextNode(root, ApplianceDefs.kCUSTOMER_PIN_ELEMENT, customerPinIn, doc);

				// add 'ApplianceEvent' element
				XmlElement aaElem = docHelper.AddElementNode(root, "ApplianceEvent", doc);

				// The same serial number fills both the Appliance node and ApplianceSerialNumber.
				docHelper.AddTextNode(aaElem, "ApplianceSerialNumber", deviceSerialNumberIn, doc);
				docHelper.AddTextNode(aaElem, "ErrorCode", applianceErrorCode, doc);
				docHelper.AddTextNode(aaElem, "ErrorDescription", errorDescription, doc);

				return doc;
			}
			catch (Exception e)
			{
				// Every failure surfaces as an IOException carrying the original message.
				throw new IOException("unable to report error: failed to create EventLogRequest " + e.Message);
			}
		}

		private void SetValidSnmpDeviceCreationError (UsageDeviceAccess deviceAccess, string modelName, XmlElement resultElement, XmlDocument doc, string errorMessage = "", string additionalErrorInfo = "")
		{
			EapMPSBillingLog.Error("ApplicanceHelper - createValidSnmpDevice Error for modelName: (" + modelName + ") " + errorMessage);
			string error = ErrorDefs.BuildErrorStr(ErrorDefs.KSeverityFatal, ErrorDefs.KMajorErrorApp, ApplianceDefs.kMINOR_ERROR_DEVQUERY, ApplianceDefs.kLOCAL_ERROR_UNKNOWN_EXCEPTION);
			string errorDetails = "CreateDevice eror for modelName (" + modelName + ") at address " + deviceAccess.Address;
			// Empty message or extra info adds no text; with both present the details end in "
			// Error: ..." then " Additional error info: ...".
			errorDetails += !string.IsNullOrEmpty (errorMessage) ? " Error: " + errorMessage : "";
			errorDetails += !string.IsNullOrEmpty (additionalErrorInfo) ? " Additional error info: " + additionalErrorInfo : "";
			this.AddAssetErrorElement(resultElement, error, errorDetails, doc);
			this.HadAnError = true;
		}

		private void ValidateJetDirectPortNumber(XmlElement resultElement, string portStr, XmlDocument doc)
		{
			int portVal;
			try
			{
				portVal = int.Parse(portStr);
			}
			catch (FormatException)
			{
				//build a bad port error
				string error = ErrorDefs.BuildErrorStr(ErrorDefs.KSeverityError, ErrorDefs.KMajorErrorApp, ApplianceDefs.kMINOR_ERROR_DEVQUERY, ApplianceDefs.kLOCAL_ERROR_BAD_JETDIRECT_PORT_NUMBER);
				string errorDetails = ApplianceDefs.kLOCAL_ERROR_DEF_BAD_JETDIRECT_PORT_NUMBER + " : " + portStr;
				this.AddAssetErrorElement(resultElement, error, errorDetails, doc);
				portVal = 0;
				this.HadAnError = true;
			}

			// Only reached with HadAnError false when parsing worked, since the caller reset the
			// flag before calling.
			if (!this.HadAnError)
			{
				//port values should match permittable JetDirects, 0 - 999
				if (portVal < 0 || portVal > 999)
				{
					//build a bad port error
					string error = ErrorDefs.BuildErrorStr(ErrorDefs.KSeverityError, ErrorDefs.KMajorErrorApp, ApplianceDefs.kMINOR_ERROR_DEVQUERY, ApplianceDefs.kLOCAL_ERROR_BAD_JETDIRECT_PORT_NUMBER);
					string errorDetails = ApplianceDefs.kLOCAL_ERROR_DEF_BAD_JETDIRECT_PORT_NUMBER + " : " + portStr;
					this.AddAssetErrorElement(resultElement, error, errorDetails, doc);
					this.HadAnError = true;
				}
			}

		}

		private static void AddErrorElements(XmlElement root, string errCode, string errDef, XmlDocument doc)
		{
			DocumentHelper docHelper = new DocumentHelper();
			docHelper.AddTextNode(root, ApplianceDefs.kERRORCODE_ELEMENT, errCode, doc);
			docHelper.AddTextNode(root, ApplianceDefs.kERROR_DEF_ELEMENT, errDef, doc);
		}
	}
}
