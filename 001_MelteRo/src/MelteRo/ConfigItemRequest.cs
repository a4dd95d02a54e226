using MelteRo.Metadata;
using MelteRo.Pipes;

namespace MelteRo
{
    /// <summary>
    /// This class represents a ModelObject-level Config Item Request.   It is used to control access to a specific
    /// Config Item.
    /// </summary>
    public class ConfigItemRequest
    {
        private ConfigItem ci;
        private ConfigItemResponse ciResponse;

        /// <summary>
        /// Creates the request and its associated response for the given config item.
        /// </summary>
        /// <param name="item"></param>
        public ConfigItemRequest(ConfigItem item)
        {
            // The response is created here with a back-reference to this request. Since ciResponse
            // is assigned only here, Response is never null after construction.
            ci = item;
            ciResponse = new ConfigItemResponse(this);
        }
        /// <summary>
        /// Exposes the underlying non-API configuration request identifier for the Config Item.  Also
        /// supports InternalItemResult updating.
        /// </summary>
        public string ConfigItemId
        {
            get
            {
                return ci.ConfigItemId;
            }
            internal set
            {
                // This writes through to the shared ConfigItem. Its equality and hash code change,
                // and ConfigItemResponse.ConfigItemId sees the new id too.
                ci.ConfigItemId = value;
            }
        }
        public RequestOperationType XFormType
        {
            get
            {
                return ci.XFormType;
            }
        }
        /// <summary>
        /// The value to be associated with a ConfigItem in a Set operation.  This is the InternalValue of the 
        /// underlying ConfigItem.
        /// </summary>
        public object Value
        {
            get
            {
                return ci.Value;
            }
            internal set
            { // This access is permitted in order to support trapping and updating the ItemValue on LocalPull.
                // This sets the raw stored value and bypasses the typed conversion in
                // ConfigItem.TypedValue.
                ci.Value = value;
            }
        }
        /// <summary>
        /// The response associated with this Config Item.  Access to the ConfigItemResponse exposes it to callers in a form
        /// that differs from the Config Item directly.
        /// </summary>
        /// <remarks>
        /// Access to a null response (e.g. prior to the XForm/DeviceRunEnv being processed) is intended to be
        /// caught by the Response returned form the Config Item @ a higher-level of abstraction.
        /// </remarks>
        public ConfigItemResponse Response
        {
            get
            {
                return ciResponse;
            }
        }

        internal ConfigItem ConfigItem => ci;

        /// <summary>
        /// Pipeline stays null until it is assigned. The response's Pipeline* accessors, IsNested
        /// and PFX TypedValue all read through it.
        /// </summary>
        internal Pipeline Pipeline { get; set; }

        internal ConfigItemType ConfigItemType => ci.ConfigItemType;
    }
}
