using System;

namespace McoTranslation.RequestHandler
{
    /// <summary>
    /// Raised when the response of an MCO device request is ready.
    /// </summary>
    public class McoDeviceRequestCompletedEventArgs : EventArgs
    {
        public McoDeviceRequestCompletedEventArgs(Guid mcoDeviceRequestId)
        {
            McoDeviceRequestId = mcoDeviceRequestId;
        }

        /// <summary>
        /// The id of the completed MCO device request.
        /// </summary>
        public Guid McoDeviceRequestId { get; private set; }
    }
}
