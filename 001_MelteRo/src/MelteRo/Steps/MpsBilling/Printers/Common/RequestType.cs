/*
 * Usage request protocol; None is 0 and the default.
 */
namespace MelteRo.Steps.MpsBilling.Printers.Common
{
    public enum RequestType
    {
        None,
        Snmp,
        Ledm,
        Ws
    }
}
