namespace IXVEVO.Ralvidor.Connector.Base.CheckDns
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using Common.Api.Proxy;
    using Common.Diagnostic;
    using System.Threading;
    using System.Threading.Tasks;
    using Common.Utility;

    /// <summary>
    /// This Work handler is used to handle FQDN lookup.
    /// </summary>
    public class CheckDnsWorkHandler : WorkHandler<CheckDnsRequest, CheckDnsResponse>
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(CheckDnsWorkHandler));

        private readonly IDomainNameResolution domainNameResolution;

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckDnsWorkHandler" /> class.
        /// </summary>
        /// <param name="responder">A responder used to post a result</param>
        /// <param name="domainNameResolution">domainNameResolution class</param>
        public CheckDnsWorkHandler(IWorkResultResponder responder, IDomainNameResolution domainNameResolution)
            : base(responder)
        {
            Guard.ArgumentNotNull(domainNameResolution, "domainNameResolution");
            this.domainNameResolution = domainNameResolution;
        }

        /// <summary>
        /// Gets the work type to handle
        /// </summary>
        public override WorkType WorkType
        {
            get
            {
                return WorkType.CheckDns;
            }
        }

        /// <summary>
        /// Handle the work.
        /// </summary>
        /// <param name="correlationData">the data used to tie responses</param>
        /// <param name="request">The request to handle</param>
        /// <param name="cancelToken">the cancellation token</param>
        /// <returns>a task to await</returns>
        protected override async Task HandleAsync(IDictionary<string, string> correlationData, CheckDnsRequest request, CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(request, "request");

            var response = new CheckDnsResponse();

            Tracer.DebugMsg("CheckDnsWorkHandler. Retrieved IP from well known DNS");

            // retrieve PingIp address.
            var dnsIps = await this.RetrieveIpAddressesAsync("hp-print-mgmt");

            // case 1: wellknown url ping failed
            if (dnsIps == null)
            {
                response.DnsResultType = DnsResultType.CannotDetermineFqdn;
            }
            else
            {
                // GetFqdn returns an empty string on failure, and resolving that is passed to the
                // resolver as it stands.
                string fqdn = GetFqdn();
                var connectorIps = await this.RetrieveIpAddressesAsync(fqdn);
                Tracer.DebugMsg("CheckDnsWorkHandler. Retrieved IP from JAMC");

                // case 2: connector url ping succeeded and comparison succeeded
                if (connectorIps != null && dnsIps.Intersect(connectorIps).Any())
                {
                    response.DnsResultType = DnsResultType.Determined;
                }
                else
                {
                    // case 3: wellknown url sucessful and connector url not successful and 4) ping succeeded but comparison failed
                    response.DnsResultType = DnsResultType.Mismatch;
                }
            }

            // correlation id is added for tracing purpose
            string correlationId = string.Empty;
            if (correlationData.ContainsKey("CorrelationId"))
            {
                correlationId = correlationData["CorrelationId"];
            }

            // The state reports that the check ran; the DNS outcome itself is carried in
            // DnsResultType.
            response.State = new State { Result = "Success", Reason = "Success" };
            Tracer.InfoMsg("CheckDnsWorkHandler. Post Result {0} for cid={1}", null, response.DnsResultType, correlationId);

            this.PostResult(correlationData, response);
        }

        /// <summary>
        /// Returns null instead of throwing for any socket error, so callers can tell a failed
        /// lookup from a resolved one. Other exception types are not caught.
        /// </summary>
        private async Task<IPAddress[]> RetrieveIpAddressesAsync(string hostName)
        {
            try
            {
                IPAddress[] ipAddresses = await this.domainNameResolution.RetrieveIPAddressesAsync(hostName);
                return ipAddresses;
            }
            catch (SocketException socketException)
            {
                if (socketException.SocketErrorCode == SocketError.NoData || socketException.SocketErrorCode == SocketError.HostNotFound)
                {
                    Tracer.InfoMsg("CheckDnsWorkHandler.RetrieveIpAddressesAsync host={0} was not found in DNS. ", null, hostName);
                }
                else
                {
                    Tracer.InfoMsg("CheckDnsWorkHandler.RetrieveIpAddressesAsync SocketException message={0}, host={1} ", null, socketException.Message, hostName);
                }

                // return null value to handle network ping failure
                return null;
            }
        }

        /// <summary>
        /// Appends the machine's DNS domain to the host name unless it already ends with it. For
        /// example, "pc1" with domain "corp.local" gives "pc1.corp.local", while "pc1.corp.local"
        /// stays unchanged. With an empty domain the suffix is ".", so "pc1" becomes "pc1.".
        /// </summary>
        private static string GetFqdn()
        {
            string fqdn;
            try
            {
                string domainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
                fqdn = Dns.GetHostName();
                domainName = "." + domainName;
                // The comparison ignores case because DNS names are case-insensitive; without
                // this, the domain could be appended twice.
                if (!fqdn.EndsWith(domainName, StringComparison.OrdinalIgnoreCase)) // if hostname does not already include domain name
                {
                    fqdn += domainName;
                }
            }
            catch (SocketException)
            {
                // Either failure yields an empty name, not an exception, so the handler still
                // posts a result.
                fqdn = string.Empty;
            }
            catch (NetworkInformationException)
            {
                fqdn = string.Empty;
            }

            return fqdn;
        }
    }
}
