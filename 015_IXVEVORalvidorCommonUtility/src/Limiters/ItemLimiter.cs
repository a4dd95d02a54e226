namespace IXVEVO.Ralvidor.Common.Utility.Limiters {
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class ItemLimiter<T> : IItemLimiter<T> {
        private List<LimitedItem<T>> Waiting { get; set; }

        public ItemLimiter() {
            Waiting = new List<LimitedItem<T>>();
        }

        /// <summary>
        /// Every item is recorded in the waiting list; a caller waits only when an equal item was
        /// already there, and the first one returns at once and holds the item.
        /// </summary>
        public virtual async Task WaitItemAsync(T item) {
            LimitedItem<T> entity;
            bool duplicate;
            lock (Waiting) {
                duplicate = DuplicateInProcessing(item);
                entity = new LimitedItem<T>(item);
                Waiting.Add(entity);
            }
            if (duplicate) {
                await entity.WaitAsync();
            }
        }

        public virtual void Release(T item) {
            lock (Waiting) {
                // Removes the holder, the first entry whose item matches, and wakes the next
                // matching waiter, which then holds the item; with no match, nothing happens.
                var entity = Waiting.Where(w => w.Data.Equals(item)).FirstOrDefault();

                if (entity != null) {
                    Waiting.Remove(entity);
                    Waiting.Where(w => w.Data.Equals(item)).FirstOrDefault()?.Release();
                }
            }
        }

        private bool DuplicateInProcessing(T item) {
            lock (Waiting) {
                // Item equality uses the default Equals for T.
                return Waiting.Select(w => w.Data).Contains(item);
            }
        }
    }
}
