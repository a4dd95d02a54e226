using McoTranslation.Message;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace McoTranslation.RequestHandler
{
    /// <summary>
    /// IMcoDeviceRequestHandler allows clients to get a device response by calling either the asynchronous (GetResponseAsync) or synchronous (GetResponse) method
    /// of this interface. It also provides a synchronous method for clients to retrieve device responses from any request in its collection given
    /// the unique id of the McoDeviceRequest that specified it.
    /// 
    /// Lastly, clients may subscribe to the McoDeviceRequestCompleted event in classes that implement this interface.
    /// </summary>
    public interface IMcoDeviceRequestHandler : IMcoRequestHandler
    {
        /// <summary>
        /// Raised once each device request completes.
        /// </summary>
        event EventHandler<McoDeviceRequestCompletedEventArgs> McoDeviceRequestCompleted;
        Task GetResponseAsync(CancellationToken cancellationToken);
        /// <summary>
        /// Looks a response up by the Id of the McoDeviceRequest that asked for it.
        /// </summary>
        McoDeviceResponse GetRequestedMcoDeviceResponse(Guid mcoDeviceRequestId);
    }
}
