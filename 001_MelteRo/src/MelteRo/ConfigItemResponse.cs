using MelteRo.Binding;
using McoTranslation.Message;
using System;
using System.Collections.Specialized;
using MelteRo.Metadata;

namespace MelteRo
{
    /// <summary>
    /// This clas represents the response for an invocation level ConfigItem
    /// Request.
    /// </summary>
    public class ConfigItemResponse
    {
        /// <summary>
        /// ConfigItemId, Cookie, OperationType, Metadata and the pipeline accessors all delegate to
        /// this request. The response holds no copies of them.
        /// </summary>
        private ConfigItemRequest configItemRequest;
        /// <summary>
        /// ciBinding stays null until Binding is assigned. ResponseType and ResponseContents
        /// dereference it, so they throw before then.
        /// </summary>
        private DatBindResult ciBinding;
        private DeviceResponse deviceResponse;

        
        /// <summary>
        /// Holds the set of all meaningful Result reasons produced by sub(nested) pipelines.
        /// This field is populated once the top-level pipeline calls the "IncludeSubPipelinesResultReason"
        /// method. Consumers of this result reason interface should always use all the entries until
        /// this field is populated.
        /// </summary>
        public NameValueCollection ResultDetails { get; internal set; } = new NameValueCollection();

        /// <summary>
        /// This constructor allows the EapDeviceSession to construct a
        /// ConfigItemResponse when a ConfigItemRequest is issued against a
        /// remote device.  It should be invoked only by internal classes related to the
        /// XForm processing (when reached internally with an EapConfiguration request).
        /// </summary>
        /// <param name="ciRequest">The request made before processing was
        /// requested and completed internally.</param>
        public ConfigItemResponse(ConfigItemRequest ciRequest)
        {
            configItemRequest = ciRequest;
        }

        /// <summary>
        /// Provides access to the configitem ID of the associated configItemRequest.
        /// </summary>
        public string ConfigItemId
        {
            get
            {
                return configItemRequest.ConfigItemId;
            }
            internal set
            {
                // This renames the request and the underlying ConfigItem as well, which changes
                // that item's equality and hash code.
                configItemRequest.ConfigItemId = value;
            }
        }
        /// <summary>
        /// Aggregated cookie value associated with the call.  This may change during the course of the call
        /// as mgmt protocols (like HTTP(s)) track their own session information.
        /// </summary>
        public string Cookie
        {
            get
            {
                return configItemRequest.ConfigItem.Cookie;
            }
        }
        /// <summary>
        /// This provides access to Metadata about the request, useful if knowing
        /// the input space is required.
        /// </summary>
        public ConfigItemMetadata Metadata
        {
            get
            {
                // Unlike ConfigItem.Metadata, this does not check ConfigItemType. Ids of
                // non-EapItem items are passed to the factory as well.
                return MetadataFactory.GetConfigItemMetadata(configItemRequest.ConfigItemId);
            }
        }
        /// <summary>
        /// This provides the overall result of performing the configitem operation.
        /// </summary>
        public McoResultCode Result { get; internal set; }

        /// <summary>
        /// This provides the reason for the result of the configitem operation.
        /// </summary>
        public McoResultReason ResultReason { get; internal set; }

        /// <summary>
        /// This indicates the result data type from the method performed
        /// against the device based on the metadata and XForm performed.
        /// </summary>
        public ValueTypeType ResponseType => ciBinding.ResponseType;

        /// <summary>
        /// This indicates the result data contents type from the method performed
        /// against the device based on the metadata and XForm performed.
        /// </summary>
        public ValueContentsType ResponseContents => ciBinding.ResponseContents;
        /// <summary>
        /// The value of response in string format.Value will be set to appropriate type in InternalApi
        /// </summary>
        public object Value { get; internal set; }

        /// <summary>
        /// This provides the value of the response in typed format
        /// </summary>
        public object TypedValue
        {
            get
            {
                //
                // Note: as per ConfigItem class, this logic follows that very closely...
                //

                // Null pointer check -- for indeterminate state
                if (Value == null)
                {
                    return Value;
                }


                // Non-string values are turned into text with ToString before parsing. For
                // example, a stored bool becomes "True" or "False".
                var valueString = Value.ToString();
                //
                // Simple value case - dispatch on ValueType
                //
                if (this.Metadata.ValueContents == ValueContentsType.Value)
                {
                    // Here the PFX password comes from the Pipeline parameters, not from
                    // ConfigItem.Parameters as in ConfigItem.TypedValue. A Set of a PFX item
                    // therefore needs a Pipeline attached.
                    if (this.Metadata.ValueType == ValueTypeType.X509CertificatePfx
                         && configItemRequest.XFormType == RequestOperationType.Set)
                    {
                        // the to-certificate conversion converts from internal representation
                        // to actual certificate and must have both the certificate data and
                        // password.
                        object pwd;
                        var hasPassword = configItemRequest.Pipeline.Parameters.TryGetValue("password", out pwd);
                        var password = (string)pwd;
                        if (!hasPassword)
                        {
                            throw new InvalidOperationException("Required password parameter is missing.");
                        }

                        // this will always be a string
                        return TypeConverter.StringValueToCertPfx(valueString, password);
                    }
                    return TypeConverter.StringValueToTypedValue(valueString, this.Metadata.ValueType);
                }
                //
                // List case
                //
                if (this.Metadata.ValueContents == ValueContentsType.List)
                {
                    return TypeConverter.StringListToTypedList(valueString, this.Metadata.ValueType);
                }
                //
                // Dictionary case
                //
                if (this.Metadata.ValueContents == ValueContentsType.Dictionary)
                {
                    return TypeConverter.StringDictionaryToTypedDictionary(valueString, this.Metadata.ValueType);
                }
                //
                // Unknown case.
                //
                return Value;
            }
        }

        /// <summary>
        /// Returns the operation type of the associated request.
        /// </summary>
        public RequestOperationType OperationType
        {
            get
            {
                return configItemRequest.XFormType;
            }
        }

        /// <summary>
        /// Provides access to the binding identifying the attributes of the response received.
        /// </summary>
        public DatBindResult Binding
        {
            get
            {
                return ciBinding;
            }
            set
            {
                ciBinding = value;
            }
        }

        /// <summary>
        /// Returns the fingerprint for the pipeline associated with the request/response
        /// </summary>
        public string PipelineFingerprint
        {
            get
            {
                // This returns an empty string when no pipeline is attached, so callers never see
                // null from this check.
                if (configItemRequest.Pipeline != null)
                {
                    return configItemRequest.Pipeline.FingerprintString;
                }
                return string.Empty;
            }
        }

        public string PipelineXFormId
        {
            get
            {
                if(configItemRequest.Pipeline != null)
                {
                    return configItemRequest.Pipeline.XFormId;
                }
                return string.Empty;
            }
        }
        
        /// <summary>
        /// Track the device response.
        /// </summary>
        internal DeviceResponse DeviceResponse
        {
            get { return deviceResponse; }
            set { deviceResponse = value; }
        }

        /// <summary>
        /// This returns true if there is a parent pipeline
        /// </summary>
        internal bool IsNested => configItemRequest.Pipeline.IsNestedItem;

        /// <summary>
        /// The request must have a Pipeline, or this throws.
        /// </summary>
        internal ConfigItemResponse ParentResponse => configItemRequest.Pipeline.ParentItemResponse;

        /// <summary>
        /// Walks up the ParentResponse chain until it reaches a response whose pipeline is not
        /// nested. Every level along the way needs a Pipeline attached.
        /// </summary>
        internal ConfigItemResponse RootItemResponse => IsNested ? ParentResponse.RootItemResponse : this;

        internal static ConfigItemResponse CreateCanceledConfigItemResponse(ConfigItem configItem)
        {
            // The new request has no Pipeline. PipelineFingerprint and PipelineXFormId return
            // empty strings, and IsNested throws.
            return new ConfigItemResponse(new ConfigItemRequest(configItem))
            {
                Result = McoResultCode.Canceled,
                ResultReason = McoResultReason.None
            };
        }

        internal static ConfigItemResponse CreateGeneralErrorConfigItemResponse(ConfigItem configItem)
        {
            ConfigItemResponse configItemResponse;

            if (configItem != null)
            {
                configItemResponse = new ConfigItemResponse(new ConfigItemRequest(configItem))
                {
                    Result = McoResultCode.Failed,
                    ResultReason = McoResultReason.None
                };
            }
            else
            {
                // A null item is replaced by a Get item with id "ERROR", so ConfigItemId and
                // Cookie still have something to read. Cookie defaults to string.Empty.
                configItemResponse = new ConfigItemResponse(new ConfigItemRequest(new ConfigItem("ERROR")))
                {
                    Result = McoResultCode.Failed,
                    ResultReason = McoResultReason.None
                };
            }

            return configItemResponse;
        }
    }
}
