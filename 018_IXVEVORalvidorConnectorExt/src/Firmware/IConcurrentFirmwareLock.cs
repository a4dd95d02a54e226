/*
 * An async firmware lock acquired with a cancellation token and released explicitly.
 */
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.Firmware
{
    public interface IConcurrentFirmwareLock
    {
        Task AcquireAsync(System.Threading.CancellationToken cancelToken);
        void Release();
    }
}
