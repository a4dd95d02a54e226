using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.JamServices.Libraries.Wpp
{
    /// <summary>
    /// Keeps the entity addresses JamServices returned, per entity type and cloud id, until WppEntityCacheTimeout
    /// has passed. Only found addresses are kept, so a missing one is asked for again on the next call.
    /// </summary>
    internal class WppEntityCache : IWppEntityCache
    {
        private static readonly ITracer tracer = InstrumentationFactory.CreateTracer(typeof(WppEntityCache));

        private readonly IWppSettingsSource wppSettingsSource;
        private readonly IJamServicesClient jamServicesClient;

        private readonly ConcurrentDictionary<string, Tuple<Uri, DateTime>> entries = new ConcurrentDictionary<string, Tuple<Uri, DateTime>>();

        public WppEntityCache(IWppSettingsSource wppSettingsSource, IJamServicesClient jamServicesClient)
        {
            Guard.ArgumentNotNull(wppSettingsSource, nameof(wppSettingsSource));
            Guard.ArgumentNotNull(jamServicesClient, nameof(jamServicesClient));

            this.wppSettingsSource = wppSettingsSource;
            this.jamServicesClient = jamServicesClient;
        }

        public async Task<Uri> GetWppUriAsync(string entityType, string cloudId, WppRequestData requestData, IWppAuthSettings authSettings, CancellationToken cancellationToken)
        {
            var uri = Lookup(entityType, cloudId, requestData);

            if (uri == null)
            {
                uri = await jamServicesClient.GetEntityUriAsync(entityType, cloudId, authSettings, cancellationToken);

                Store(entityType, cloudId, uri);
            }

            return uri;
        }

        public async Task<EntityUriResponse> GetWppUriResponseAsync(string entityType, string cloudId, WppRequestData requestData, IWppAuthSettings authSettings, CancellationToken cancellationToken)
        {
            var uri = Lookup(entityType, cloudId, requestData);

            if (uri != null)
            {
                return new EntityUriResponse { Status = EntityUriResponseStatus.Found, EntityUri = uri };
            }

            var response = await jamServicesClient.GetEntityUriResponseAsync(entityType, cloudId, authSettings, cancellationToken);

            if (response?.Status == EntityUriResponseStatus.Found)
            {
                Store(entityType, cloudId, response.EntityUri);
            }

            return response;
        }

        private Uri Lookup(string entityType, string cloudId, WppRequestData requestData)
        {
            if (entries.TryGetValue(Key(entityType, cloudId), out var entry) && entry.Item2 > DateTime.UtcNow)
            {
                tracer.DebugMsg($"et=WPP4.1, msg=entity cache hit, entityType={entityType}, {requestData}");

                return entry.Item1;
            }

            tracer.DebugMsg($"et=WPP4.2, msg=entity cache miss, entityType={entityType}, {requestData}");

            return null;
        }

        private void Store(string entityType, string cloudId, Uri uri)
        {
            if (uri != null)
            {
                entries[Key(entityType, cloudId)] = Tuple.Create(uri, DateTime.UtcNow + wppSettingsSource.WppEntityCacheTimeout);
            }
        }

        private static string Key(string entityType, string cloudId)
        {
            return entityType + "/" + cloudId;
        }
    }
}
