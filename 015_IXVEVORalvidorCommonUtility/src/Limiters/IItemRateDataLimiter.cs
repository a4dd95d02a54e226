using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Common.Utility.Limiters
{
    /// <summary>
    /// Provides a Interface for the ItemRateDataLimiter
    /// </summary>
    /// <typeparam name="TItem"></typeparam>
    /// <typeparam name="TData"></typeparam>
    public interface IItemRateDataLimiter<TItem, TData>
    {
        /// <summary>
        /// Returns the data assocated with the key when conditions for the lock are met.
        /// By default waits of a key to be free.
        /// If the key is free, but a shared parent is busy, waits for parent to be free.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        Task<LimitedItemData<TItem, TData>> WaitItemRateAsync(TItem item);

        /// <summary>
        /// Provides a method to release the lock
        /// </summary>
        /// <param name="entity"></param>
        void Release(LimitedItemData<TItem, TData> entity);
    }
}
