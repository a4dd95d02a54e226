using System.Threading;

namespace IXVEVO.JamServices.Libraries.Wpp
{
    /// <summary>
    /// Cloud ids the databridge has said do not exist, remembered for WppInvalidCloudIdCacheTimeout.
    /// </summary>
    internal interface IWppInvalidCloudIdCache
    {
        void AddToList(string cloudId, IWppAuthSettings authSettings, CancellationToken cancellationToken);

        bool IsOnList(string cloudId);
    }
}
