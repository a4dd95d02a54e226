/*
 * Whether a firmware cancel is not needed, needed, or too late.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.Firmware
{
    public enum CancelState
    {
        NotNeeded,
        Needed,
        TooLate
    }
}
