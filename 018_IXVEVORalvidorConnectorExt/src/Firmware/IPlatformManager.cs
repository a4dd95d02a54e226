/*
 * Exposes one boolean query, IsVirtual, for callers to check the platform.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.Firmware
{
    public interface IPlatformManager
    {
        bool IsVirtual();
    }
}
