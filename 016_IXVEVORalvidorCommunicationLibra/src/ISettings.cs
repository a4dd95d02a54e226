/*
 * Declares three read-write defaults: a request timeout and a ping timeout in milliseconds, and a
 * retry count.
 */
namespace IXVEVO.Ralvidor.CommunicationLibrary
{
    public interface ISettings
    {
        int DefaultTimeoutMilliseconds
        {
            get;
            set;
        }
        int DefaultNumberRetries
        {
            get;
            set;
        }
        int DefaultPingTimeoutMilliseconds
        {
            get;
            set;
        }
    }
}
