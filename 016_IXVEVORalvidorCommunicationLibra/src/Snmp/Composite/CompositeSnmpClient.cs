/*
 * Runs SNMP gets and table walks against one device. It picks a v3 or v2c protocol manager from
 * the credentials and falls back to an SNMPv1 manager when v2c times out. Each public overload
 * validates its arguments and passes explicit or configured timeout and retry values to
 * SnmpGetAsync or, once per table, to WalkTableAsync. Both loops double the timeout on each new
 * attempt and count timeouts against the retry limit. On the last allowed attempt a ping decides
 * between SnmpCredentialException, when the device answers, and rethrowing the timeout. A too-big
 * error on a get switches to batched gets of half the request size.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.CommunicationLibrary.Icmp;
using IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter;
using IXVEVO.Ralvidor.CommunicationLibrary.Utility;
namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.Composite
{
    public class CompositeSnmpClient : ICompositeSnmp
    {
        static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(CompositeSnmpClient));
        /// <summary>
        /// Upper bound checked by ValidateRetries; retry counts from 0 to 5 inclusive are accepted.
        /// </summary>
        static int MaxAllowedRetries = 5;
        readonly INtwManagerFactory factory;
        readonly ISnmpConfiguration configuration;
        readonly IIcmp icmpClient;
        /// <summary>
        /// Community used for the v2c and v1 managers when credentials are null.
        /// </summary>
        private const string DefaultSnmpCommunity = "public";
        /// <summary>
        /// Builds its own manager factory and ICMP client; only the configuration is supplied.
        /// </summary>
        public CompositeSnmpClient(ISnmpConfiguration configuration)
        {
            Guard.ArgumentNotNull(configuration, "configuration");
            factory = new NtwManagerFactory();
            this.configuration = configuration;
            icmpClient = new IcmpClient();
        }
        /// <summary>
        /// Takes a factory and an ICMP client from the caller; configuration and factory are
        /// checked for null.
        /// </summary>
        internal CompositeSnmpClient(ISnmpConfiguration configuration, INtwManagerFactory factory, IIcmp icmp)
        {
            Guard.ArgumentNotNull(configuration, "configuration");
            Guard.ArgumentNotNull(factory, "factory");
            this.configuration = configuration;
            this.factory = factory;
            icmpClient = icmp;
        }
        public async Task<IEnumerable<SnmpGetResponse>> GetVariableBindingValuesAsync(
            DeviceAddress device, 
            SnmpCredentials credentials, 
            IEnumerable<SnmpGetRequest> snmpGetRequests)
        {
            Guard.ArgumentNotNull(device, "device");
            Guard.ArgumentListNotNullOrEmpty(snmpGetRequests, "snmpGetRequests");
            // Uses the configured timeout and retry count without running ValidateTimeout or
            // ValidateRetries on them.
            return await SnmpGetAsync(device, credentials, snmpGetRequests, DefaultTimeoutMilliseconds, DefaultRetryCount);
        }
        public async Task<IEnumerable<SnmpGetResponse>> GetVariableBindingValuesAsync(
            DeviceAddress device, 
            SnmpCredentials credentials, 
            IEnumerable<SnmpGetRequest> snmpGetRequests, 
            int timeout)
        {
            Guard.ArgumentNotNull(device, "device");
            Guard.ArgumentListNotNullOrEmpty(snmpGetRequests, "snmpGetRequests");
            // Rejects zero or negative timeouts; the retry count then falls back to the configured
            // default.
            ValidateTimeout(timeout);
            return await SnmpGetAsync(device, credentials, snmpGetRequests, timeout, DefaultRetryCount);
        }
        public async Task<IEnumerable<SnmpGetResponse>> GetVariableBindingValuesAsync(
            DeviceAddress device, 
            SnmpCredentials credentials, 
            IEnumerable<SnmpGetRequest> snmpGetRequests, 
            int timeout, 
            int retryCount)
        {
            Guard.ArgumentNotNull(device, "device");
            Guard.ArgumentListNotNullOrEmpty(snmpGetRequests, "snmpGetRequests");
            ValidateTimeout(timeout);
            ValidateRetries(retryCount);
            return await SnmpGetAsync(device, credentials, snmpGetRequests, timeout, retryCount);
        }
        public async Task<IEnumerable<SnmpTableGetResponse>> GetTableValuesAsync(
            DeviceAddress device, 
            SnmpCredentials credentials, 
            IEnumerable<SnmpTableGetRequest> requests, 
            int timeout, 
            int maximumRetries)
        {
            Guard.ArgumentNotNull(device, "device");
            Guard.ArgumentListNotNullOrEmpty(requests, "requests");
            ValidateTimeout(timeout);
            ValidateRetries(maximumRetries);
            // Tables are walked one after another in request order. A failure on any table ends
            // the call without returning the tables already read.
            var responses = new List<SnmpTableGetResponse>();
            foreach(var request in requests)
            {
                var response = await WalkTableAsync(device, credentials, request, timeout, maximumRetries);
                responses.Add(response);
            }
            return responses;
        }
        /// <summary>
        /// Walks one table with repeated get-next calls. A retry goes on from the last row already
        /// collected, so no row is added twice.
        /// </summary>
        private async Task<SnmpTableGetResponse> WalkTableAsync(DeviceAddress device,
            SnmpCredentials credentials, 
            SnmpTableGetRequest tableGetRequest, 
            int timeout, 
            int maximumRetries)
        {
            // Computed once, so the main manager and any v1 fallback manager get the same local
            // endpoint.
            IPEndPoint localEndPoint = DeviceAddressExtensions.GetLocalEndpoint(device);
            // One manager serves the whole walk and is disposed when the walk ends or throws.
            using(var manager = GetManager(credentials, localEndPoint))
            {
                var tableObjectId = new TableObjectIdentifier(tableGetRequest.TableObjectId);
                var tableResponse = new SnmpTableGetResponse{ TableObjectId = tableObjectId };
                // retryCount is never reset after a success, so maximumRetries caps the timeouts
                // of the whole table walk, not of each row.
                int retryCount = 0;
                bool done = false;
                // Every attempt goes on from the last oid read, the first from the table root.
                var objectId = tableGetRequest.TableObjectId;
                // The outer loop ends only through done, because the retry checks below throw
                // before retryCount could pass maximumRetries.
                while (!done && retryCount <= maximumRetries) 
                {
                    // The inner loop asks for one row per get-next until the walk reports done or
                    // a timeout breaks out.
                    do
                    {
                        try
                        {
                            var walkResult = await GetTableWalkResultAsync(device, timeout, manager, tableObjectId, tableResponse, objectId);
                            done = walkResult.Item1;
                            objectId = walkResult.Item2;
                        }
                        catch (DeviceTimeoutException)
                        {
                            // Records whether the v1 fallback read this row, so the retry logic
                            // below is skipped.
                            bool walkedWithV1 = false;
                            // Only a v2c manager falls back to v1; any other manager goes straight
                            // to the retry logic.
                            if (manager.VersionType == SnmpVersion.Version2C)
                            {
                                try
                                {
                                    // A v1 manager is opened for this single get-next and disposed
                                    // right after; the next row goes back to the v2c manager.
                                    using(var managerV1 = factory.GetVersion1Manager(credentials == null ? DefaultSnmpCommunity : credentials.Community, localEndPoint))
                                    {
                                        var walkResult = await GetTableWalkResultAsync(device, timeout, managerV1, tableObjectId, tableResponse, objectId);
                                        done = walkResult.Item1;
                                        objectId = walkResult.Item2;
                                        walkedWithV1 = true;
                                    }
                                }
                                catch (DeviceTimeoutException)
                                {
                                    // On the last allowed attempt, a ping separates an unreachable
                                    // device from one that answers ping but not SNMP; the latter
                                    // becomes SnmpCredentialException.
                                    if (retryCount == maximumRetries)
                                    {
                                        if (DeviceIsPingable(device))
                                            throw new SnmpCredentialException();
                                    }
                                    // Past the limit, or on the last attempt with no ping answer,
                                    // the v1 timeout is rethrown.
                                    if (retryCount >= maximumRetries)
                                        throw;
                                    retryCount++;
                                    // Leaves the inner walk so the outer loop starts a fresh
                                    // attempt from the last oid read.
                                    break;
                                }
                            }
                            // walkedWithV1 is false here only for non-v2c managers, since a v1
                            // timeout has already thrown or broken out.
                            if (!walkedWithV1)
                            {
                                // Example with maximumRetries 2: timeouts at retryCount 0 and 1
                                // are counted and retried; the third triggers the ping check and a
                                // throw.
                                if (retryCount == maximumRetries)
                                {
                                    if (DeviceIsPingable(device))
                                        throw new SnmpCredentialException();
                                }
                                if (retryCount >= maximumRetries)
                                    throw;
                                retryCount++;
                                // Same exit as the v1 branch; objectId still holds the last row
                                // read.
                                break;
                            }
                        }
                    } while (!done);
                    // Doubles once per attempt, as the get does; for example 1000, 2000, 4000 ms
                    // across three attempts.
                    timeout = timeout*2;
                    Tracer.DebugMsg("timeout=" + timeout);
                }
                // Holds every row added by GetTableWalkResultAsync across all attempts and
                // managers.
                return tableResponse;
            }
        }
        /// <summary>
        /// Performs one get-next from objectId and returns done together with the oid to resume
        /// from. A row is added to tableResponse only when IsInTable accepts the returned oid and
        /// its type is not EndOfMibView; objectId then moves to that row. Otherwise done is true
        /// and objectId comes back unchanged.
        /// </summary>
        private static async Task<Tuple<bool, string>> GetTableWalkResultAsync(DeviceAddress device, 
            int timeout, 
            ISnmpProtocolManager manager, 
            TableObjectIdentifier tableObjectId,
            SnmpTableGetResponse tableResponse, 
            string objectId)
        {
            var snmpVariable = await manager.SnmpGetNextAsync(device, objectId, timeout);
            if(tableObjectId.IsInTable(snmpVariable.ObjectIdentifier))
            {
                if(snmpVariable.SnmpOidType != SnmpOidType.EndOfMibViewException)
                {
                    var snmpGetResponse = ConvertTo(snmpVariable);
                    tableResponse.Add(snmpGetResponse);
                    objectId = snmpGetResponse.SnmpVariable.ObjectIdentifier;
                }
                else
                {
                    // no more rows
                    return new Tuple<bool, string>(true, objectId);
                }
            }
            else
            {
                // we have walked past the end of the table
                return new Tuple<bool, string>(true, objectId);
            }
            return new Tuple<bool, string>(false, objectId);
        }
        /// <summary>
        /// Core get with retries, sending all oids in one request per pass. A success returns at
        /// once. A v2c timeout tries v1 once with the same timeout. When nothing comes back, the
        /// timeout doubles and retryCount grows. Example: timeout 1000 and maximumRetries 2 give
        /// attempts at 1000, 2000 and 4000 ms.
        /// </summary>
        private async Task<IEnumerable<SnmpGetResponse>> SnmpGetAsync(
            DeviceAddress device, 
            SnmpCredentials credentials, 
            IEnumerable<SnmpGetRequest> snmpGetRequests, 
            int timeout, 
            int maximumRetries)
        {
            Tracer.DebugMsg("timeout=" + timeout);
            Tracer.DebugMsg("maximumRetries=" + maximumRetries);
            var localEndPoint = DeviceAddressExtensions.GetLocalEndpoint(device);
            // retryTimeout grows with each attempt, while timeout keeps the caller's value for the
            // no-such-name and too-big paths.
            int retryTimeout = timeout;
            using(var manager = GetManager(credentials, localEndPoint))
            {
                int retryCount = 0;
                while(retryCount <= maximumRetries)
                {
                    try
                    {
                        // Select is deferred, so ConvertTo runs only when the caller enumerates
                        // the result.
                        return (await manager.SnmpGetAsync(device, snmpGetRequests.Select(s => s.ObjectIdentifier), retryTimeout)).Select(ConvertTo);
                    }
                    catch (DeviceTimeoutException)
                    {
                        // A v3 timeout skips the v1 attempt and reaches the retry check below
                        // directly.
                        if (manager.VersionType == SnmpVersion.Version2C)
                        {
                            try
                            {
                                var response = await SnmpGetWithSnmpV1Async(device, credentials == null ? DefaultSnmpCommunity : credentials.Community, snmpGetRequests, retryTimeout);
                                // A null v1 result is treated like no answer and falls through to
                                // the retry check.
                                if (response != null)
                                    return response.Select(ConvertTo);
                            }
                            catch (DeviceTimeoutException)
                            {
                                // Pings once on the last attempt; if the device answers,
                                // SnmpCredentialException replaces the v1 timeout.
                                if (retryCount == maximumRetries)
                                {
                                    if (DeviceIsPingable(device))
                                        throw new SnmpCredentialException();
                                }
                                // Before the last attempt the v1 timeout is swallowed, and the
                                // shared check below passes without throwing.
                                if (retryCount >= maximumRetries)
                                    throw;
                            }
                        }
                        // Shared check for v3 timeouts and null v1 results.
                        if (retryCount == maximumRetries)
                        {
                            if (DeviceIsPingable(device))
                                throw new SnmpCredentialException();
                        }
                        if (retryCount >= maximumRetries)
                            throw;
                    }
                    catch (SnmpNoSuchNameException)
                    {
                        // SNMP v2c may not throw the correct error so be sure to look for v1 errors possibly.
                        var response = await SnmpGetWithSnmpV1Async(device, credentials == null ? DefaultSnmpCommunity : credentials.Community, snmpGetRequests, timeout);
                        // If the v1 call above throws, the exception leaves the method, because
                        // sibling catch blocks do not catch it; a null result goes on to the next
                        // attempt.
                        if (response != null)
                            return response.Select(ConvertTo);
                    }
                    catch (SnmpTooBigErrorException)
                    {
                        // No retries apply here; the partitioned gets reuse the current manager
                        // with the caller's original timeout.
                        return await HandleSnmpTooBigAsync(manager, device, snmpGetRequests, timeout);
                    }
                    retryTimeout = retryTimeout*2;
                    Tracer.DebugMsg("timeout=" + retryTimeout);    
                    retryCount++;
                }
                // Reached only when the last attempt ended in a no-such-name error with a null v1
                // result, or when maximumRetries is negative.
                throw new InvalidOperationException();
            }
        }
        static async Task<IEnumerable<SnmpGetResponse>> HandleSnmpTooBigAsync(
            ISnmpProtocolManager manager, 
            DeviceAddress device, 
            IEnumerable<SnmpGetRequest> snmpGetRequests, 
            int timeout)
        {
            /* It was decided to try a partitioned get as a first attempt. One safe assumption
             * we can use is a partition of size 1 will always work. Using this assumption, a good
             * size for a partition is the size of half of the request since doing so
             * has a good chance of working.
            */
            var count = snmpGetRequests.Count() / 2;
            // Example: 7 requests give a batch size of 3 and batches of 3, 3 and 1. A single
            // request gives 0, which PartitionRequests rejects with ArgumentException once
            // enumeration starts.
            Tracer.InfoMsg("Calling PartitionGet due to snmp too big error");
            return (await PartitionGetAsync(manager, device, snmpGetRequests, count, timeout)).Select(ConvertTo);
        }
        /// <summary>
        /// Sends the batches one by one on the same manager and joins the results in request order.
        /// A further too-big error on any batch is logged and rethrown, and the batches already
        /// read are dropped.
        /// </summary>
        static async Task<IEnumerable<ISnmpVariable>> PartitionGetAsync(
            ISnmpProtocolManager manager, 
            DeviceAddress device, 
            IEnumerable<SnmpGetRequest> snmpGetRequests, 
            int batchSize, 
            int timeout)
        {
            var allSnmpVariables = new List<ISnmpVariable>();
            var partitionedRequests = PartitionRequests(snmpGetRequests, batchSize);
            foreach(var request in partitionedRequests)
            {
                try
                {
                    var variables = await manager.SnmpGetAsync(device, request.Select(s => s.ObjectIdentifier), timeout);
                    allSnmpVariables.AddRange(variables);
                }
                catch(SnmpTooBigErrorException ex)
                {
                    Tracer.InfoMsg("PartitionGet throwing SnmpTooBigError", ex);
                    throw;
                }
            }
            return allSnmpVariables;
        }
        /// <summary>
        /// Lazy iterator: the null and size checks run when enumeration begins, not at the call.
        /// Each yielded batch is a new list, the last one holds the remainder, and an empty input
        /// yields no batch.
        /// </summary>
        static IEnumerable<IEnumerable<SnmpGetRequest>> PartitionRequests(IEnumerable<SnmpGetRequest> requests, int batchSize)
        {
            Guard.ArgumentNotNull(requests, "requests");
            if (batchSize <= 0)
            {
                throw new ArgumentException("Batch size must be greater than 0.");
            }
            List<SnmpGetRequest> batch = new List<SnmpGetRequest>(batchSize);
            foreach(var request in requests)
            {
                batch.Add(request);
                if(batch.Count == batchSize)
                {
                    yield return batch;
                    // A fresh list is needed because the consumer still holds the one just
                    // yielded.
                    batch = new List<SnmpGetRequest>(batchSize);
                }
            }
            if(batch.Count > 0)
            {
                yield return batch;
            }
        }
        /// <summary>
        /// v3 credentials take precedence; otherwise v2c is used with the given community, or
        /// "public" when credentials are null.
        /// </summary>
        ISnmpProtocolManager GetManager(SnmpCredentials credentials, IPEndPoint localEndPoint)
        {
            if(credentials != null && credentials.V3Credential != null)
            {
                return factory.GetVersion3Manager(credentials.V3Credential, localEndPoint);
            }
            return factory.GetVersion2CManager(credentials == null ? DefaultSnmpCommunity : credentials.Community, localEndPoint);
        }
        /// <summary>
        /// Uses the configured ping timeout rather than the SNMP timeout.
        /// </summary>
        bool DeviceIsPingable(DeviceAddress device)
        {
            return icmpClient.Ping(device.HostAddress, configuration.DefaultPingTimeoutMilliseconds);
        }
        int DefaultTimeoutMilliseconds
        { 
            get { return configuration.DefaultTimeoutMilliseconds; } 
        }
        int DefaultRetryCount
        { 
            get { return configuration.DefaultNumberRetries; } 
        }
        /// <summary>
        /// Opens a one-shot v1 manager for the whole oid list and disposes it once the get
        /// completes.
        /// </summary>
        async Task<IEnumerable<ISnmpVariable>> SnmpGetWithSnmpV1Async(DeviceAddress device, 
            string community, 
            IEnumerable<SnmpGetRequest> snmpGetRequests, int timeout)
        {
            var localEndPoint = DeviceAddressExtensions.GetLocalEndpoint(device);
            using(var manager = factory.GetVersion1Manager(community, localEndPoint))
            {
                var oids = snmpGetRequests.Select(s => s.ObjectIdentifier);
                return await manager.SnmpGetAsync(device, oids, timeout);
            }
        }
        static void ValidateRetries(int retryCount)
        {
            if (retryCount < 0 || retryCount > MaxAllowedRetries)
                throw new ArgumentOutOfRangeException("retryCount", "Number of retries must be greater than or equal to 0 and less than or equal to " +
                    MaxAllowedRetries.ToString(CultureInfo.InvariantCulture));
        }
        static void ValidateTimeout(int timeout)
        {
            // Zero is rejected as well as negatives; there is no upper limit.
            if (timeout <= 0)
                throw new ArgumentOutOfRangeException("timeout", "The timeout value must be greater than 0");
        }
        /// <summary>
        /// Wraps the variable and copies its SnmpOidType into ObjectIdentifierType.
        /// </summary>
        static SnmpGetResponse ConvertTo(ISnmpVariable ISnmpVariable)
        {
            return new SnmpGetResponse
            {
                ObjectIdentifierType = ISnmpVariable.SnmpOidType,
                SnmpVariable = ISnmpVariable
            };
        }
    }
}
