namespace IXVEVO.Ralvidor.Connector.Ext.Signaling
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Common.AvatarClient;
    using Common.AvatarClient.Clients;
    using Common.AvatarClient.RestEntities.Connectivity;
    using Common.AvatarClient.RestEntities.Signaling;
    using Common.Diagnostic;
    using Common.Utility;

    /// <summary>
    /// The cloud signal loop. It holds a connectivity configuration (the persisted one, or one got
    /// by posting the entity's profile), asks the configuration's "signal" link for signals every
    /// signal interval, and runs the service whose bit a signal sets. The position of a name in the
    /// configuration's services is its bit in the signal bitmap (most significant bit first). The
    /// application flag of the signals handled is acknowledged with the next request.
    /// </summary>
    public class SignalChecker : ISignalChecker
    {
        /// <summary>
        /// The relation of the configuration's own link.
        /// </summary>
        public const string SelfLink = "self";

        /// <summary>
        /// The relation of the signal endpoint's link.
        /// </summary>
        public const string SignalLink = "signal";

        private const string ProfileVersion = "1.0";

        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("SignalChecker", typeof(SignalChecker));

        private readonly ConcurrentDictionary<string, Func<Task>> serviceFuncs = new ConcurrentDictionary<string, Func<Task>>(StringComparer.OrdinalIgnoreCase);

        private long lastReplyTimestamp;

        private byte[] acks;

        /// <summary>
        /// Initializes a new instance of the <see cref="SignalChecker"/> class.
        /// </summary>
        public SignalChecker()
        {
            this.RetryInterval = TimeSpan.FromMinutes(1);
        }

        /// <summary>
        /// Gets or sets the wait after a failed round, and between rounds while the configuration names no interval.
        /// </summary>
        public TimeSpan RetryInterval { get; set; }

        /// <summary>
        /// Registers a named service task that the signal loop can run.
        /// </summary>
        public void AddServiceFunc(string serviceName, Func<Task> serviceFunc)
        {
            Guard.ArgumentNotNullOrEmpty(serviceName, nameof(serviceName));
            Guard.ArgumentNotNull(serviceFunc, nameof(serviceFunc));
            this.serviceFuncs[serviceName] = serviceFunc;
        }

        /// <summary>
        /// Forgets the last reply and the pending acknowledgement, so the next request asks for every signal anew.
        /// </summary>
        public void ResetSignals()
        {
            Interlocked.Exchange(ref this.lastReplyTimestamp, 0);
            this.acks = null;
        }

        /// <summary>
        /// Runs until the cancellation token is cancelled.
        /// </summary>
        public async Task CheckSignalLoopAsync(
                string cloudId,
                Uri configurationLocation,
                Action<ConnectivityConfig> persistConfigCallback,
                string entityKey,
                ISignalCheckerClientFactory clientFactory,
                ConnectivityConfig persistedConfig,
                CancellationToken cancellationToken)
        {
            Guard.ArgumentNotNullOrEmpty(cloudId, nameof(cloudId));
            Guard.ArgumentNotNull(configurationLocation, nameof(configurationLocation));
            Guard.ArgumentNotNull(persistConfigCallback, nameof(persistConfigCallback));
            Guard.ArgumentNotNullOrEmpty(entityKey, nameof(entityKey));
            Guard.ArgumentNotNull(clientFactory, nameof(clientFactory));

            string authHeaderValue = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(cloudId + ":" + entityKey));
            ConnectivityConfig config = persistedConfig;

            using (ISignalClient signalClient = clientFactory.CreateSignalClient())
            using (IConnectivityConfigClient configClient = clientFactory.CreateConnectivityConfigClient())
            {
                Tracer.InfoMsg("Signal loop started for {0}", null, cloudId);
                while (!cancellationToken.IsCancellationRequested)
                {
                    TimeSpan wait = this.RetryInterval;
                    try
                    {
                        if (config == null || config.GetLink(SignalLink) == null)
                        {
                            var profile = new ConnectivityProfile { Version = ProfileVersion, EntityId = cloudId, Services = this.serviceFuncs.Keys.ToList() };
                            config = await configClient.PostAsync(authHeaderValue, configurationLocation, profile);
                            this.ResetSignals();
                            persistConfigCallback(config);
                            Tracer.InfoMsg("Got connectivity configuration {0} from {1}", null, config.Descriptor, configurationLocation);
                        }

                        if (config.SignalInterval > 0)
                        {
                            wait = TimeSpan.FromSeconds(config.SignalInterval);
                        }

                        var request = new SignalRequest(config.CollectionId, cloudId, this.acks, config.Descriptor, Interlocked.Read(ref this.lastReplyTimestamp), entityKey);
                        SignalResponse response = await signalClient.PostSignalAsync(config.GetLink(SignalLink), request);
                        config = await this.HandleResponseAsync(response, config, configClient, authHeaderValue, persistConfigCallback);
                    }
                    catch (Exception ex) when (!cancellationToken.IsCancellationRequested)
                    {
                        Tracer.WarningMsg("Signal round failed; trying again in {0}", ex, wait);
                    }

                    try
                    {
                        await Task.Delay(wait, cancellationToken);
                    }
                    catch (TaskCanceledException)
                    {
                        break;
                    }
                }
            }

            Tracer.InfoMsg("Signal loop stopped.");
        }

        /// <summary>
        /// Nothing is held between loops.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Acts on a signal reply and returns the configuration to go on with (null: post the profile again).
        /// </summary>
        private async Task<ConnectivityConfig> HandleResponseAsync(
            SignalResponse response,
            ConnectivityConfig config,
            IConnectivityConfigClient configClient,
            string authHeaderValue,
            Action<ConnectivityConfig> persistConfigCallback)
        {
            SignalReturnCode code = response.ReturnCode ?? SignalReturnCode.Unknown;
            if (code == SignalReturnCode.Ok)
            {
                this.acks = null;
                foreach (KeyValuePair<int, byte[]> collection in response.CollectionBitmap)
                {
                    await this.RunSignaledServicesAsync(config, collection.Value);
                    this.acks = ToMinimalBytes(collection.Key);
                }

                Interlocked.Exchange(ref this.lastReplyTimestamp, response.ReplyTimestamp);
            }
            else if (code == SignalReturnCode.NoUpdate)
            {
                this.acks = null;
                if (response.ReplyTimestamp > 0)
                {
                    Interlocked.Exchange(ref this.lastReplyTimestamp, response.ReplyTimestamp);
                }
            }
            else if (code == SignalReturnCode.CollectionUnknown || code == SignalReturnCode.VersionUnsupported)
            {
                // The configuration held is out of date: fetch the current one at its own link.
                Uri self = config.GetLink(SelfLink);
                Tracer.InfoMsg("Signal reply {0}: getting the current configuration from {1}", null, code.Name, self);
                if (self == null)
                {
                    return null;
                }

                config = await configClient.GetAsync(authHeaderValue, self, config.Descriptor);
                this.ResetSignals();
                persistConfigCallback(config);
            }
            else if (code == SignalReturnCode.UnknownCpid)
            {
                Tracer.WarningMsg("The cloud does not know this entity's id; posting the profile again.");
                return null;
            }
            else
            {
                Tracer.WarningMsg("Signal reply {0} ({1})", null, code.Name, code.Value);
            }

            return config;
        }

        /// <summary>
        /// Runs, one after the other, the service of each bit the bitmap sets.
        /// </summary>
        private async Task RunSignaledServicesAsync(ConnectivityConfig config, byte[] bitmap)
        {
            IList<string> services = config.Services ?? new List<string>();
            for (int bit = 0; bit < bitmap.Length * 8; bit++)
            {
                if ((bitmap[bit / 8] & (0x80 >> (bit % 8))) == 0)
                {
                    continue;
                }

                Func<Task> serviceFunc;
                if (bit >= services.Count || !this.serviceFuncs.TryGetValue(services[bit], out serviceFunc))
                {
                    Tracer.WarningMsg("Signal bit {0} names no service of this entity", null, bit);
                    continue;
                }

                try
                {
                    Tracer.InfoMsg("Signaled: running service {0}", null, services[bit]);
                    await serviceFunc();
                }
                catch (Exception ex)
                {
                    Tracer.WarningMsg("Signaled service " + services[bit] + " failed", ex);
                }
            }
        }

        /// <summary>
        /// The big-endian bytes of a number without its leading zero bytes (at least one byte).
        /// </summary>
        private static byte[] ToMinimalBytes(int value)
        {
            byte[] bytes = SignalingUtilities.ToBigEndian(BitConverter.GetBytes(value));
            int skip = 0;
            while (skip < bytes.Length - 1 && bytes[skip] == 0)
            {
                skip++;
            }

            return bytes.Skip(skip).ToArray();
        }
    }
}
