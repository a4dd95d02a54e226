/*
 * Adds trace messages around the base item limiter's wait and release for device matchers,
 * identifying each call by the matcher's Identity string.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Common.Utility.Limiters;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading.Tasks;

    [ExcludeFromCodeCoverage]
    public class DeviceLimiter : ItemLimiter<DeviceIdentifierMatcher>
    {
        /// <summary>
        /// Traces under the DeviceManager category and type, so these messages appear alongside
        /// DeviceManager's.
        /// </summary>
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("DeviceManager", typeof(DeviceManager));

        public DeviceLimiter()
        {
        }

        public override async Task WaitItemAsync(DeviceIdentifierMatcher item)
        {
            // The null check runs before logging because Identity is read in the trace text.
            Guard.ArgumentNotNull(item, nameof(item));

            Tracer.InfoMsg($"DeviceLimiter entering WaitItemAsync on {item.Identity}");
            // The exit message is written only after the base wait completes; if the wait throws,
            // only the entry message appears.
            await base.WaitItemAsync(item);
            Tracer.InfoMsg($"DeviceLimiter exiting WaitItemAsync on {item.Identity}");
        }

        public override void Release(DeviceIdentifierMatcher item)
        {
            Guard.ArgumentNotNull(item, nameof(item));

            Tracer.InfoMsg($"DeviceLimiter entering Release on {item.Identity}");
            base.Release(item);
            Tracer.InfoMsg($"DeviceLimiter exiting Release on {item.Identity}");
        }
    }
}
