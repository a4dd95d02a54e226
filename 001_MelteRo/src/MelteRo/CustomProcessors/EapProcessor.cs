/*
 * Base for processors that work on one config item request for one device. The constructor stores
 * the device instance, access and request, and each subclass puts its logic in Process, which
 * returns whether processing succeeded. Subclasses may reassign the request, access and instance,
 * but Options is fixed once the constructor has set it.
 */
using MelteRo.Binding;
using EapNetworkLib;
using static EapNetworkLib.EapLog;
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;

namespace MelteRo.CustomProcessors
{
    public abstract class EapProcessor : IEapProcessor, IProcessor
    {
        protected EapProcessor(
            DeviceInstance deviceInstance,
            DeviceAccess deviceAccess,
            ConfigItemRequest configItemRequest,
            RequestOptions options)
        {
            this.DeviceInstance = deviceInstance;
            this.DeviceAccess = deviceAccess;
            this.ConfigItemRequest = configItemRequest;
            this.Options = new RequestOptions(options);
        }

        public ConfigItemRequest ConfigItemRequest
        {
            get;
            protected set;
        }

        public DeviceAccess DeviceAccess
        {
            get;
            protected set;
        }

        public DeviceInstance DeviceInstance
        {
            get;
            protected set;
        }

        public RequestOptions Options
        { get; }

        public abstract bool Process(string mcoName);
    }
}
