using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using MelteRo;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using ValueType = McoCommonLib.MCObjectModel.ValueType;

namespace McoTranslation.CustomProcessors {
    /// <summary>
    /// ValueType.McoSet / ValueType.McoCollectionSet
    ///     For each item in the list(s)
    ///         Repeat steps below
    ///         
    /// ValueType.Double
    ///     Parse the value from fixed point XML, or convert it directly, into a double
    ///     
    /// ValueType.Integer
    ///     Parse or convert the value into an integer
    ///     
    /// Pre-Condition
    ///     An instance of McoDeviceResponse (our own) which contains set by the mcoDriver
    /// Post-Condition
    ///     Mco's value will be replaced by the parsed numeric value
    ///     
    /// *If an error occured, it is logged and processing returns false
    /// </summary>
    internal class FixedPointToDoubleMcoResponseProcessor : McoResponseProcessor {
        public FixedPointToDoubleMcoResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType) {
        }

        #region IDevicePostProcessor implementation
        public override bool Process(string mcoName) {
            var result = McoResponse.McoResponses.FirstOrDefault(a => { return a.Key.Name.Equals(mcoName); });

            // May be null if response set were capabilties, administrtative set or contacts set.
            if (result.Value == null) {
                // When the named response has no value, processing is treated as successful.
                return true;
            }

            // Only successful results are converted. Failed results are left unchanged and still
            // count as handled.
            return ShouldProcess(result.Value) ? InternalProcess(result.Key) : true;
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Determines if this processor should process the response
        /// </summary>
        /// <param name="mcoResponseResult"></param>
        /// <returns></returns>
        private static bool ShouldProcess(McoResponseResult mcoResponseResult) {
            return mcoResponseResult.ResultCode == McoResultCode.Success;
        }

        private bool InternalProcess(Mco mco) {
            // Value types other than the four listed here fall through and are left unchanged.
            switch((ValueType)mco.Metadata.Capabilities["ValueType"]) {
            case ValueType.McoSet:
                var items = mco.Value as List<Mco>;
                if(items == null) {
                    Log.Error(string.Concat("model=", mcoResponse.ResolvedDeviceInformation?.ModelName, ", serial=", mcoResponse.ResolvedDeviceInformation?.SerialNumber, ", item=", mco.Name, ", processor=", this.GetType().Name, ",  message=The item value must be a list of items."));

                    return false;
                }

                // Each child Mco is converted in place, so the list itself ends up holding the
                // converted values.
                foreach(var item in items) {
                    InternalProcess(item);
                }
                break;
            case ValueType.McoCollectionSet:
                var collectionSetItems = mco.Value as Collection<List<Mco>>;
                if(collectionSetItems == null) {
                    Log.Error(string.Concat("model=", mcoResponse.ResolvedDeviceInformation?.ModelName, ", serial=", mcoResponse.ResolvedDeviceInformation?.SerialNumber, ", item=", mco.Name, ", processor=", this.GetType().Name, ",  message=The item value must be a collection of lists of items."));

                    return false;
                }

                // Each inner list of the collection is walked. Its items are converted exactly as
                // a plain set's items are.
                foreach(var collectionItem in collectionSetItems) {
                    foreach(var item in collectionItem) {
                        InternalProcess(item);
                    }
                }
                break;
            case ValueType.Double:
                // Null is rejected here, before either parse is attempted.
                if(mco.Value == null) {
                    Log.Error(string.Concat("model=", mcoResponse.ResolvedDeviceInformation?.ModelName, ", serial=", mcoResponse.ResolvedDeviceInformation?.SerialNumber, ", item=", mco.Name, ", processor=", this.GetType().Name, ",  message=Null item value could not be parsed as a double."));

                    return false;
                }

                // For Fixed Point toDouble, the SDK returns the value as a string when the value would
                // be a numeric value, but the ValueType is FixedPoint (Ie toDouble).  We must parse it from XML
                string fixedPointSdkValue = mco.Value as string;
                double doubleValue;
                if(fixedPointSdkValue != null && TryParseDoubleFromXml(fixedPointSdkValue, out doubleValue)) {
                    mco.Value = doubleValue;
                } else if(TryParseDoubleFromObject(mco.Value, out doubleValue)) {
                    mco.Value = doubleValue;
                } else {
                    Log.Error(string.Concat("model=", mcoResponse.ResolvedDeviceInformation?.ModelName, ", serial=", mcoResponse.ResolvedDeviceInformation?.SerialNumber, ", item=", mco.Name, ", processor=", this.GetType().Name, ",  message=The item value could not be parsed as a double."));

                    return false;
                }
                break;
            case ValueType.Integer:
                if(mco.Value == null) {
                    Log.Error(string.Concat("model=", mcoResponse.ResolvedDeviceInformation?.ModelName, ", serial=", mcoResponse.ResolvedDeviceInformation?.SerialNumber, ", item=", mco.Name, ", processor=", this.GetType().Name, ",  message=Null item value could not be parsed as a integer."));

                    return false;
                }

                string fixedPointSdkIntValue = mco.Value as string;
                int intValue;
                // Only strings holding whole numbers succeed here. Text such as "3.0" fails this
                // parse and also fails the conversion below.
                if(fixedPointSdkIntValue != null && int.TryParse(fixedPointSdkIntValue, out intValue)) {
                    mco.Value = intValue;
                } else if(TryParseIntFromObject(mco.Value, out intValue)) {
                    mco.Value = intValue;
                } else {
                    Log.Error(string.Concat("model=", mcoResponse.ResolvedDeviceInformation?.ModelName, ", serial=", mcoResponse.ResolvedDeviceInformation?.SerialNumber, ", item=", mco.Name, ", processor=", this.GetType().Name, ",  message=The item value could not be parsed as a integer."));

                    return false;
                }
                break;
            }

            return true;
        }

        private static bool TryParseDoubleFromObject(object value, out double candidateValue) {
            candidateValue = 0.0;

            try {
                // A value that does not implement IConvertible throws InvalidCastException. That
                // exception is logged and reported as false.
                candidateValue = Convert.ToDouble(value);

                return true;
            } catch(Exception ex) {
                Log.Error( string.Format("{0}, {1}, {2}, {3}, {4}, {5}",
                                         "Error Occured in FixedPointToDoubleMcoResponseProcessor",
                                         "method= TryParseDoubleFromObject", $"value= {value}",
                                         $"exceptionType= {ex.GetType().Name}",
                                         $"exceptionMessage= {ex.Message}",
                                         $"innerException= {ex.InnerException?.Message}")
                        );
                return false;
            }
        }

        private static bool TryParseIntFromObject(object value, out int candidateValue) {
            candidateValue = 0;

            try {
                // This accepts any IConvertible input, such as boxed longs, doubles or decimals,
                // and converts it to Int32.
                candidateValue = Convert.ToInt32(value);

                return true;
            } catch(Exception ex) {
                Log.Error( string.Format("{0}, {1}, {2}, {3}, {4}, {5}",
                                         "Error Occured in FixedPointToDoubleMcoResponseProcessor",
                                         "method= TryParseIntFromObject", $"value= {value}",
                                         $"exceptionType= {ex.GetType().Name}",
                                         $"exceptionMessage= {ex.Message}",
                                         $"innerException= {ex.InnerException?.Message}")
                         );
                return false;
            }
        }

        /// <summary>
        /// Parses a fixedPoint/frame as a double.
        /// </summary>
        /// <param name="value">The XML which represents a fixedPoint structure.</param>
        /// <param name="candidateValue">The double value parsed from value.</param>
        /// <returns>True if the value could be parsed, otherwise false.</returns>
        /// <example>
        /// Example fixed point XML is as follows:
        /// <![CDATA[
        /// <?xml version="1.0" encoding="UTF-8"?>
        /// <dd:FixedPointNumber xmlns:dd="http://www.hp.com/schemas/imaging/con/dictionaries/1.0/">
        ///	<dd:Significand>274162</dd:Significand>
        ///	<dd:Exponent>-4</dd:Exponent>
        /// </dd:FixedPointNumber>
        /// ]]>
        /// </example>
        private static bool TryParseDoubleFromXml(string value, out double candidateValue) {
            try {
                var namespaceManager = new System.Xml.XmlNamespaceManager(new System.Xml.NameTable());
                // This prefix must match the "dd:" prefix used in both XPath expressions below.
                namespaceManager.AddNamespace("dd", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");

                // XDocument.Parse throws on text that is not XML. The catch below turns that into
                // a false return.
                var document = XDocument.Parse(value);

                var significandText = document.XPathSelectElement("dd:FixedPointNumber/dd:Significand", namespaceManager)?.Value;
                // When the Significand element is missing, the significand is 0, so the whole
                // value is 0.
                var significand = significandText != null ? double.Parse(significandText, CultureInfo.InvariantCulture) : 0.0;

                var exponentText = document.XPathSelectElement("dd:FixedPointNumber/dd:Exponent", namespaceManager)?.Value;
                // When the Exponent element is missing, the exponent is 0, and the result equals
                // the significand.
                var exponent = exponentText != null ? int.Parse(exponentText) : 0;

                // The value is significand × 10^exponent. For the example XML, 274162 × 10^-4
                // gives about 27.4162; this is floating-point arithmetic, so the result need not
                // be exact.
                candidateValue = Math.Pow(10, exponent) * significand;

                return true;
            } catch(Exception e) {
                Log.Error("Error Occured in FixedPointToDoubleMcoResponseProcessor, method= TryParseDoubleFromXml, value= " + value + ", exceptionType= " + e.GetType().Name + ", "
                         + "exceptionMessage= " + e.Message + ", innerException= " + e.InnerException?.Message);
                // This resets the out value so callers never see a partly computed number after a
                // failure.
                candidateValue = 0.0;

                return false;
            }
        }
        #endregion Helpers

        /// <summary>
        /// The ubiquitous application file logging mechanism.
        /// </summary>
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
    }
}
