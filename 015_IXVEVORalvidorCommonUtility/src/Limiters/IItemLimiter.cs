/*
 * Declares per-item limiting: wait for an item, later release it.
 */
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Common.Utility.Limiters
{
    public interface IItemLimiter<T>
    {
        Task WaitItemAsync(T item);

        void Release(T item);
    }
}
