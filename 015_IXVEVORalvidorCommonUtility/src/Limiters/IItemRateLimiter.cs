/*
 * Implemented by ItemRateLimiter; pass the LimitedItem that WaitItemRateAsync returned to Release.
 */
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Common.Utility.Limiters
{
    public interface IItemRateLimiter<T>
    {
        Task<LimitedItem<T>> WaitItemRateAsync(T item);

        void Release(LimitedItem<T> item);
    }
}
