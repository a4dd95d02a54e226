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
        /// A caller waits only when an equal item is already in the waiting list; otherwise this
        /// returns at once without recording the item.
        /// </summary>
        public virtual async Task WaitItemAsync(T item) {
            if (DuplicateInProcessing(item)) {
                LimitedItem<T> entity;
                lock (Waiting) {
                    entity = new LimitedItem<T>(item);
                    Waiting.Add(entity);
                }
                await entity.WaitAsync();
            }
        }

        public virtual void Release(T item) {
            lock (Waiting) {
                // Wakes only the first waiter whose item matches; with no match, nothing happens.
                var entity = Waiting.Where(w => w.Data.Equals(item)).FirstOrDefault();

                if (entity != null) {
                    Waiting.Remove(entity);
                    entity.Release();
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
