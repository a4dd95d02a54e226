using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using IXVEVO.Ralvidor.Common.Api.Proxy;
namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    [ExcludeFromCodeCoverage]
    public class SubscriptionDetailsRequest
    {

        /// <summary>
        /// The list starts empty rather than null, so callers can add to it straight away and
        /// reading it never meets null.
        /// </summary>
        public SubscriptionDetailsRequest()
        {
            SubscriptionDetails = new List<SubscriptionDetails>();
        }
        public IList<SubscriptionDetails> SubscriptionDetails { get; }

    }
}
