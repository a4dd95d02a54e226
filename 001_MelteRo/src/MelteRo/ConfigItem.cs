using System;
using System.Security.Cryptography;
using System.Collections.Generic;

using MelteRo.Metadata;
using EapNetworkLib;

namespace MelteRo
{
    /// <summary>
    /// This class describes a sequence of device operations needed to make a the device 
    /// configuration have a specific configItemRequest item ID and value. 
    /// To use the class, one first populates a list of ConfigItemRequests to set, and then creates a
    /// XForm to determine the ordered sequence of DeviceOperations needed.  
    /// </summary>
    public class ConfigItem
    {
        /// <summary>
        /// This is the constructor for get requests. 
        /// Construct using the constructor and then Invoke the method.
        /// </summary>
        public ConfigItem(string id, ConfigItemType configType= ConfigItemType.EapItem)
            : this(id, null, RequestOperationType.Get, configType)
        {
        }

        /// <summary>
        /// This is the constructor for set requests. 
        /// Construct an instance of this class to reprsent the new value of a config item,
        /// and then use it to construct a ConfigItem instance.  
        /// </summary>
        /// <param name="id">Unique id of config item</param>
        ///  <param name="value">Target value to set</param>
        public ConfigItem(string id, object value, ConfigItemType configType= ConfigItemType.EapItem)
            : this(id, value, RequestOperationType.Set, configType)
        {
            // The private constructor has already run, so value must be non-null here. A
            // RequestOperationType passed as the value is rejected after the fields are assigned.
            if(value.GetType()==typeof(RequestOperationType))
            {
                throw new EapException("Target value for a set operation cannot be a ConfigItemOperation!");
            }
        }

        /// <summary>
        /// Both public constructors route here. Get requests pass a null value, and only the Set
        /// constructor checks the value.
        /// </summary>
        private ConfigItem(string id, object value, RequestOperationType type, ConfigItemType configType= ConfigItemType.EapItem)
        {
            this.uniqueId = id;
            this.xFormType = type;
            this.configItemType= configType;

            // Booleans are stored as their string form, "True" or "False". Everything else is
            // stored as given, even though TypedValue later casts it to string for the Value, List
            // and Dictionary cases.
            if (value is bool)
            {
                itemValue = value.ToString();
            }
            else
            {
                itemValue = value;
            }
        }

        /// <summary>
        /// Equality uses ConfigItemId alone. A Get and a Set for the same id compare equal and
        /// collide in a HashSet or as dictionary keys. Both Equals and GetHashCode need a non-null
        /// ConfigItemId.
        /// </summary>
        public override bool Equals(object obj)
        {
            //
            // From Microsoft docs - http://msdn.microsoft.com/en-us/library/ms173147(v=vs.80).aspx
            //
            // When overriding Equals, you must also override GetHashCode. 
            // This is required to ensure hash tables and other objects that use hashing algorithms work correctly.
            //

            // Verify objects being compared do not equal null
            if (obj == null)
            {
                return false;
            }

            // Verify objects are are of same type
            ConfigItem p = obj as ConfigItem;
            // The cast to object keeps this a reference comparison against null.
            if ((object)p == null)
            {
                return false;
            }

            // Verify object IDs are the same.
            return ConfigItemId.Equals(p.ConfigItemId);

        }

        /// <summary>
        /// This must stay consistent with Equals. Changing ConfigItemId after the item is in a
        /// hashed collection strands it under its old hash.
        /// </summary>
        public override int GetHashCode()
        {
            return ConfigItemId.GetHashCode();
        }

        /// <summary>
        /// Names use the dictionary's default case-sensitive comparison, so "password" and
        /// "Password" are separate entries. Adding a duplicate throws instead of overwriting, and a
        /// null name throws from the dictionary.
        /// </summary>
        public void AddParameter(string name, object value)
        {
            if (parmsDictionary.ContainsKey(name))
            {
                throw new EapException("Error -- a Config Item named " + name + " has already been added.");
            }

            parmsDictionary.Add(name, value);
        }

        private readonly Dictionary<string, object> parmsDictionary = new Dictionary<string, object>();

        /// <summary>
        /// This property supports the Long Pull ResultFilter processing.  It is used to access the XFormParameters if any have been 
        /// set by the user.
        /// </summary>
        internal Dictionary<string, object> Parameters => parmsDictionary;

        /// <summary>
        /// A unique ID identifying the configuration item for the device. This is typically an XML
        /// path identifying the config item (e.g. ProductConfigDyn.PrintAttributes.AutoContinue).
        /// A complete list of EAP-supported configuration items and value types is maintained in a 
        /// separate EAP configuration item library document. 
        /// </summary>
        public string ConfigItemId {
            get
            {
                return uniqueId;
            }
            set
            {
                uniqueId = value;
            }
        }
        private string uniqueId;
        
        /// <summary>
        /// eAP-level cookie for the config item provided to the request.  Certain operations may use this
        /// cookie for tracking purposes in processing.  The cookie has no meaning to the eAP core processing and
        /// will not be processed by it. 
        /// </summary>
        private string cookie = string.Empty;
        public string Cookie
        {
            get
            {
                return cookie;
            }
            set
            {
                cookie = value;
            }
        }

        /// <summary>
        /// A ConfigItemMetadata class instance providing information about the
        /// ConfigItem.
        /// </summary>
        public ConfigItemMetadata Metadata
        {
            get
            {
                // Non-EapItem items have no metadata. TypedValue reads Metadata without a null
                // check, so its getter and setter only work for EapItem items. Metadata is looked
                // up on every access.
                if (configItemType != ConfigItemType.EapItem)
                {
                    return null;
                }
                return MetadataFactory.GetConfigItemMetadata(ConfigItemId);
            }
        }

        /// <summary>
        /// Value stored internally as a putative string.  This may be converted into a
        /// native type to gain greater runtime type safety.
        /// </summary>
        public object Value
        {
            get
            {
                return itemValue;
            }
            set
            {
                itemValue = value;
            }
        }
        private object itemValue;

        /// <summary>
        /// A typed value of the config item value.  This property will return the value 
        /// rendered as the type indicated by the Metadata ValueType and ValueContents members.
        /// </summary>
        public object TypedValue
        {
            // For the Value, List and Dictionary cases, itemValue must be a string or null,
            // because each branch casts it to string.
            get
            {
                //
                // Simple value case - dispatch on ValueType
                //
                if (this.Metadata.ValueContents == Binding.ValueContentsType.Value)
                {
                    // The password-protected PFX conversion applies only to Set requests. A Get of
                    // the same item goes through the generic string conversion.
                    if (this.Metadata.ValueType == Binding.ValueTypeType.X509CertificatePfx
                         && xFormType == RequestOperationType.Set)
                    {
                        // the to-certificate conversion converts from internal representation
                        // to actual certificate and must have both the certificate data and
                        // password.
                        object pwd;
                        // When the key is missing, pwd stays null and the cast below succeeds. The
                        // explicit hasPassword check is what reports the missing parameter.
                        var hasPassword = this.Parameters.TryGetValue("password", out pwd);
                        var password = (string)pwd;
                        if (!hasPassword)
                        {
                            throw new InvalidOperationException("Required password parameter is missing.");
                        }

                        return TypeConverter.StringValueToCertPfx((string)itemValue, password);
                    }
                    return TypeConverter.StringValueToTypedValue((string)itemValue, this.Metadata.ValueType);
                }
                //
                // List case
                //
                if (this.Metadata.ValueContents == Binding.ValueContentsType.List)
                {
                    return TypeConverter.StringListToTypedList((string)itemValue, this.Metadata.ValueType);
                }
                //
                // Dictionary case
                //
                if (this.Metadata.ValueContents == Binding.ValueContentsType.Dictionary)
                {
                    return TypeConverter.StringDictionaryToTypedDictionary((string)itemValue, this.Metadata.ValueType);
                }
                //
                // Unknown case.
                //
                return itemValue;
            }
            // Converts a typed value into the stored string form. Each branch returns, so only the
            // last case stores the value unchanged.
            set
            {
                //
                // Simple value case - dispatch on ValueType
                //
                if (this.Metadata.ValueContents == Binding.ValueContentsType.Value)
                {
                    if (this.Metadata.ValueType == Binding.ValueTypeType.X509CertificatePfx
                         && xFormType == RequestOperationType.Set)
                    {
                        // the to-certificate conversion converts from internal representation
                        // to actual certificate and must have both the certificate data and
                        // password.
                        object pwd;
                        var hasPassword = this.Parameters.TryGetValue("password", out pwd);
                        var password = (string)pwd;
                        if (!hasPassword)
                        {
                            // The getter throws InvalidOperationException for the same
                            // missing-password condition, but this setter throws EapException.
                            throw new EapException("Required password parameter is missing.");
                        }

                        itemValue = TypeConverter.CertPfxToStringValue(value, password);
                    }
                    else
                    {
                        // The general case.
                        itemValue = TypeConverter.TypedValueToStringValue(value, this.Metadata.ValueType);
                    }
                    return;
                }
                //
                // List case - non-list values are split into a List<object> first.  
                //
                if (this.Metadata.ValueContents == Binding.ValueContentsType.List)
                {
                    // Only an exact List<object> counts as a list. Any other collection, such as
                    // List<string>, goes through ToString and is split as text. Example: "a|b|c"
                    // becomes three entries, "a", "b" and "c". A null value throws at ToString.
                    if (!(value is List<object>))
                    {
                        List<object> typedList = null;
                        string[] stringValues = value.ToString().Split(Constants.StringListItemSeparator);
                        // Array covariance lets the string[] fill a List<object> directly.
                        typedList=new List<object>(stringValues);
                        value = typedList;
                    }
                    itemValue = TypeConverter.TypedListToStringList((List<object>)value, this.Metadata.ValueType);
                    return;
                }
                //
                // Dictionary case - only converts Dictionary<string, object> typed
                // objects.
                //
                if (this.Metadata.ValueContents == Binding.ValueContentsType.Dictionary)
                {
                    // Only Dictionary<string, object> is accepted. Any other dictionary type fails
                    // this cast with InvalidCastException.
                    itemValue = TypeConverter.TypedDictionaryToStringDictionary(
                                                            (Dictionary<string, object>)value,
                                                            this.Metadata.ValueType);
                    return;
                }
                //
                // Unknown case - stored as is
                //
                itemValue = value;
            }
        }

        public RequestOperationType XFormType
        {
            get
            {
                return xFormType;
            }
        }

        private readonly RequestOperationType xFormType;

        public void AddParameters(Dictionary<string, string> parameters)
        {
            foreach (var kvp in parameters)
            {
                AddParameter(kvp.Key, kvp.Value);
            }
        }

        public ConfigItemType ConfigItemType => configItemType;

        private readonly ConfigItemType configItemType;

        public object ObfuscatePjlValue(object value)
        {
            object newValue = value;

            try
            {
                if (IsPasswordType())
                {
                    var text = (string)value;
                    var pjlAtPassword = "@PJL JOB PASSWORD = ";

                    // Contains is case-sensitive while the IndexOf calls below ignore case. The
                    // marker must therefore appear in exactly this case to be masked.
                    if (text.Contains(pjlAtPassword))
                    {
                        var startIndex = text.IndexOf(pjlAtPassword, StringComparison.InvariantCultureIgnoreCase);
                        var searchString = "\r\n@PJL DEFAULT TIMEOUT";
                        var endIndex = text.IndexOf(searchString, StringComparison.InvariantCultureIgnoreCase);
                        // Example: for "@PJL JOB PASSWORD = 1234\r\n@PJL DEFAULT TIMEOUT",
                        // startIndex is 0 and the marker length is 20. The password therefore
                        // starts at 20, endIndex is 24, and the length is 4, so "1234" becomes
                        // "*****".
                        var startOfPasswordIndex = startIndex + pjlAtPassword.Length;
                        if (endIndex < startOfPasswordIndex)
                        {
                            endIndex = text.Length;
                        }
                        var lengthOfPassword = endIndex - startOfPasswordIndex;
                        // Replace masks every occurrence of the password text anywhere in the
                        // string, not just the one between the markers.
                        newValue = text.Replace(text.Substring(startOfPasswordIndex, lengthOfPassword), PasswordConstant);
                    }
                }
            }
            catch (Exception) {}

            return newValue;
        }

        /// <summary>
        /// For listed ids, the whole value is replaced by the mask whatever its type. A null value
        /// stays null, so logs still show that no value was given.
        /// </summary>
        public object ObfuscateLogValue(object value)
        {
            object newValue = value;
            if(value != null && passwordConfigItemList.Contains(ConfigItemId))
            {
                newValue = PasswordConstant;
            }

            return newValue;

        }
        /// <summary>
        /// The same mask is used for log values and for the PJL password text.
        /// </summary>
        private const string PasswordConstant = "*****";


        public bool IsPasswordType()
        {
            var isPassword = false;
            if (passwordConfigItemList.Contains(ConfigItemId))
            {
                isPassword = true;
            }

            return isPassword;
        }

        /// <summary>
        /// Entries match ConfigItemId exactly and case-sensitively. Entries ending in " (nested
        /// pipeline)" match only ids that carry that exact suffix. Repeated entries make no
        /// difference to Contains. Each ConfigItem instance builds its own copy of this list.
        /// </summary>
        readonly List<string> passwordConfigItemList = new List<string>
        {
            "PjlPassword",
            "AdminPassword",
            "BootloaderPassword",
            "RemoteConfigPassword",
            "GetCommunityName",
            "SetCommunityName",
            "FileSystemPassword",
            "SecureDiskPassword",
            "SnmpV3Credentials",
            "VerifyAdminUsingRequestCredential",
            "VerifyWindowsUsingRequestCredential",
            "VerifySnmpV1V2ReadUsingRequestCredential",
            "VerifySnmpV1V2ReadWriteUsingRequestCredential",
            "VerifySnmpV3UsingRequestCredential",
            "VerifyAdmin",
            "VerifyCredentialsHttps (nested pipeline)",
            "VerifyCredentialsHttp (nested pipeline)",
            "VerifyCredentialsJedi (nested pipeline)",
            "VerifyCredentialsCdm (nested pipeline)",
            "VerifyCredentialsHttps2 (nested pipeline)",
            "VerifyCredentialsHttps3 (nested pipeline)",
            "VerifyCredentialsHttps4 (nested pipeline)",
            "VerifyCredentialsHttp (nested pipeline)",
            "VerifyCredentialsHttp2 (nested pipeline)",
            "VerifyCredentialsHttp3 (nested pipeline)",
            "VerifyCredentialsHttp4 (nested pipeline)",
            "VerifyCredentialsHttp5 (nested pipeline)",
            "VerifyCredentialsHttp6 (nested pipeline)",
            "VerifyCredentialsSamsung (nested pipeline)",
            "VerifyCredentialsHttpCanon (nested pipeline)",
            "CheckAdminPasswordSnmpHpsm (nested pipeline)",
            "CheckAdminPasswordSnmp (nested pipeline)",
            "CheckAdminPasswordComplexityCdm (nested pipeline)",
            "GetAdminPasswordSnmp (nested pipeline)",
            "SetAdminPasswordSnmp (nested pipeline)",
            "SetReadCommunityNameSnmp (nested pipeline)",
            "SetPjlPasswordNewHttp (nested pipeline)",
            "SetPjlPasswordVerifyHttp (nested pipeline)",
            "VerifyOldPjlPassword (nested pipeline)",
            "SetFsaPasswordSnmp (nested pipeline)",
            "SetOldPjlPasswordJedi (nested pipeline)",
            "SetPjlPasswordOldHttp (nested pipeline)",
            "SetSnmpV3EnabledHttp (nested pipeline)",
            "SetSnmpV3CredentialsHttp2 (nested pipeline)",
            "SetSnmpV3UsernameHttp (nested pipeline)",
            "SetSnmpV3AuthPasswordHttp (nested pipeline)",
            "SetSnmpV3PrivacyPasswordHttp (nested pipeline)",
            "SetSnmpV3AuthenticationProtocolHttp (nested pipeline)",
            "SetSnmpV3PrivacyProtocolHttp (nested pipeline)",
            "SetSnmpV3CredentialsDjaHttp2 (nested pipeline)",
            "SetSnmpV3EnableChkHttp (nested pipeline)",
            "ChangeSnmpV3CredentialsHttp (nested pipeline)",
            "SnmpV3DeterminePassKey (nested pipeline)",
            "GetSnmpV3EnableChkHttp (nested pipeline)",
            "ChangeSnmpV3CredentialsDjaHttp (nested pipeline)",
            "SnmpV3DeterminePassKeyDja (nested pipeline)",
            "SetSnmpV3UserNameLegacySnmp (nested pipeline)",
            "SetSnmpV3AuthenticationPasswordLegacySnmp (nested pipeline)",
            "SetSnmpV3PrivacyPasswordLegacySnmp (nested pipeline)",
            "JediAutosendCacheAndSetBlankCred (nested pipeline)",
            "JediAutosendRestoreCred (nested pipeline)",
            "SetOldAdminPasswordJedi (nested pipeline)",
            "SetOldRemoteConfigPasswordJedi (nested pipeline)",
            "SetOldBootloaderPasswordJedi (nested pipeline)",
            "SetBootloaderPasswordJedi1 (nested pipeline)",
            "SetFsaPasswordSnmpDJA (nested pipeline)",
            "VerifyFsaPasswordChangeSnmp (nested pipeline)",
            "VerifyFsaPasswordChangeSnmpDJA (nested pipeline)",
            "ResetFileSystemPasswordSnmpDJA (nested pipeline)",
            "VerifyFsaPasswordAuthSnmpDJA (nested pipeline)",
            "ResetFileSystemPasswordSnmp (nested pipeline)",
            "VerifyFsaPasswordAuthSnmp (nested pipeline)",
            "SetReadWriteCommunityNameSnmp (nested pipeline)",
            "SetSnmpV3CredentialsLegacyLedm (nested pipeline)",
            "SetSnmpV3CredentialsNewLedm (nested pipeline)",
            "SetSnmpV3UserNameLedm (nested pipeline)",
            "SetSnmpV3AuthenticationPasswordLedm (nested pipeline)",
            "SetSnmpV3PrivacyPasswordLedm (nested pipeline)",
            "SetSnmpV3CredentialsJedi (nested pipeline)",
            "SetSnmpV3EnabledSamsungSnmp (nested pipeline)",
            "SetSNMPV3AuthPasswordSamsungSnmp (nested pipeline)",
            "SetSNMPV3PrivacyPasswordSamsungSnmp (nested pipeline)",
            "SetParamsSnmpV3PasswordTypeJedi (nested pipeline)"
        };
    }
}
