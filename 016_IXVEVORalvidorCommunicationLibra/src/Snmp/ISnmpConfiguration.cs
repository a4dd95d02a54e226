/*
 * Read-only timeout, retry and ping-timeout defaults that CompositeSnmpClient reads for its
 * default overload and its ping checks.
 */
namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    public interface ISnmpConfiguration
    {
        int DefaultTimeoutMilliseconds
        {
            get;
        }
        int DefaultNumberRetries
        {
            get;
        }
        int DefaultPingTimeoutMilliseconds
        {
            get;
        }
    }
}
