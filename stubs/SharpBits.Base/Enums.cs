// Stand-in for the SharpBits.Base enums the client reads (BITS job owner, type, state, proxy use,
// authentication and notifications).
using System;

namespace SharpBits.Base
{
    public enum JobOwner
    {
        CurrentUser = 0,
        AllUsers = 1
    }

    public enum JobType
    {
        Download = 0,
        Upload = 1,
        UploadReply = 2
    }

    public enum JobState
    {
        Queued = 0,
        Connecting = 1,
        Transferring = 2,
        Suspended = 3,
        Error = 4,
        TransientError = 5,
        Transferred = 6,
        Acknowledged = 7,
        Cancelled = 8
    }

    public enum ProxyUsage
    {
        Preconfig = 0,
        NoProxy = 1,
        Override = 2,
        AutoDetect = 3
    }

    public enum AuthenticationScheme
    {
        Basic = 1,
        Digest = 2,
        NTLM = 3,
        Negotiate = 4,
        Passport = 5
    }

    public enum AuthenticationTarget
    {
        Server = 1,
        Proxy = 2
    }

    [Flags]
    public enum NotificationFlags
    {
        JobTransferred = 1,
        JobErrorOccured = 2,
        NotificationDisabled = 4,
        JobModified = 8
    }
}
