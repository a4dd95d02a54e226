// Stand-in for SharpBits.Base.JobNotificationEventArgs and JobErrorNotificationEventArgs.
using System;

namespace SharpBits.Base
{
    public class JobNotificationEventArgs : EventArgs
    {
    }

    public class JobErrorNotificationEventArgs : JobNotificationEventArgs
    {
        public JobErrorNotificationEventArgs(BitsError error)
        {
            Error = error;
        }

        public BitsError Error { get; }
    }
}
