/*
 * Throttles device requests through the generic item rate limiter keyed by a device matcher,
 * adding an info trace before and after each wait and each release. The limited item returned by
 * WaitItemRateAsync is the same type that Release takes back.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Common.Utility.Limiters;
using IXVEVO.Ralvidor.Connector.Base;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    [ExcludeFromCodeCoverage]
    public class DeviceRateLimiter : ItemRateLimiter<DeviceIdentifierMatcher>
    {
        /// <summary>
        /// Read from the config on every access, so a changed threshold shows here, while the base
        /// constructor received only the value present at construction time.
        /// </summary>
        public override int Threshold => _config.ThrottleDeviceRequestThreshold;

        public DeviceRateLimiter(ICloudProxyData config) : base(config.ThrottleDeviceRequestThreshold)
        {
            Guard.ArgumentNotNull(config, nameof(config));
            _config = config;
        }

        public override async Task<LimitedItem<DeviceIdentifierMatcher>> WaitItemRateAsync(DeviceIdentifierMatcher item)
        {
            Guard.ArgumentNotNull(item, nameof(item));

            var log = $"DeviceRateLimiter entering WaitItemRateAsync on {item.Identity}";
            Tracer.InfoMsg(log);

            var resultTask = await base.WaitItemRateAsync(item);
            log = $"DeviceRateLimiter exiting WaitItemRateAsync on {item.Identity}";
            Tracer.InfoMsg(log);
            return resultTask;
        }

        public override void Release(LimitedItem<DeviceIdentifierMatcher> item)
        {
            Guard.ArgumentNotNull(item, nameof(item));

            var log = $"DeviceRateLimiter entering Release on {item.Data.Identity}";
            Tracer.InfoMsg(log);
            base.Release(item);
            log = $"DeviceRateLimiter exiting Release on {item.Data.Identity}";
            Tracer.InfoMsg(log);
        }

        /// <summary>
        /// Log lines from this limiter are written under the DeviceManager tracer name, not this
        /// class's.
        /// </summary>
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(nameof(DeviceManager), typeof(DeviceManager));

        private readonly ICloudProxyData _config;
    }
}
