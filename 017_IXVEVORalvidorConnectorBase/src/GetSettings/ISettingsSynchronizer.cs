/*
 * Synchronizes settings asynchronously against an address and reports the outcome as a bool.
 */
namespace IXVEVO.Ralvidor.Connector.Base.GetSettings
{
    using System.Threading.Tasks;

    public interface ISettingsSynchronizer
    {
        Task<bool> SyncSettingsAsync(string address);
    }
}
