/*
 * Declares a lookup of a printer identifier for a given device address.
 */
namespace EapNetworkLib
{
    public interface IIppClient
    {
        string GetPrinterId(DeviceAddress device);
    }
}
