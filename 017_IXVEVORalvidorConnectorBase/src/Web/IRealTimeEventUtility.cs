/*
 * Builds one Work from a sequence of real-time events for one device id.
 */
namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    using System.Collections.Generic;

    public interface IRealTimeEventUtility
    {
        Common.Api.Proxy.Work BuildWork(IEnumerable<Common.Api.Proxy.Event> realTimeEvents, long deviceId);
    }
}
