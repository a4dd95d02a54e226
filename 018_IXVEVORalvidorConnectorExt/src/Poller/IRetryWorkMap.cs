using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Api.Proxy.AssessAndRemediate;

namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    /// <summary>
    /// Determines whether a response requires the work to be retried.
    /// </summary>
    public interface IRetryWorkMap
    {
        /// <summary>
        /// One overload for each response type; the choice is made from the response alone.
        /// </summary>
        bool ShouldRetryWork(DeviceResponse response);
        
        bool ShouldRetryWork(MVDeviceResponse response);
        
        bool ShouldRetryWork(ARResponse response);
    }
}
