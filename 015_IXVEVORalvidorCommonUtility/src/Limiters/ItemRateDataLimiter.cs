namespace IXVEVO.Ralvidor.Common.Utility.Limiters {
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Limiting here uses the Processing and Waiting lists. The base constructor rejects a negative
    /// threshold, so a negative value can only come through the setter.
    /// </summary>
    public class ItemRateDataLimiter<TItem, TData> : SemaphoreSlim, IItemRateDataLimiter<TItem, TData> {
        private int _threshold;
        /// <summary>
        /// Zero or less means no cap on concurrent items; only entries for the same item still run
        /// one at a time.
        /// </summary>
        public virtual int Threshold {
            get { return _threshold; }
            set { _threshold = value; }
        }

        private List<LimitedItemData<TItem, TData>> Processing { get; set; }
        private List<LimitedItemData<TItem, TData>> Waiting { get; set; }

        //Functionally this makes this an item limiter with max concurrency, you will not always know that you have completed a process
        //you may enter a process twice and only want to timeout once even if both begin, this will ensure you are the last process
        //currently hydrating
        public ItemRateDataLimiter(int threshold) : base(threshold) {
            Processing = new List<LimitedItemData<TItem, TData>>();
            Waiting = new List<LimitedItemData<TItem, TData>>();
            _threshold = threshold;
        }

        public virtual async Task<LimitedItemData<TItem, TData>> WaitItemRateAsync(TItem item) {
            LimitedItemData<TItem, TData> entity = new LimitedItemData<TItem, TData>(item);
            bool processWaiting = false;
            // Both methods take the locks in the same order, Waiting then Processing; keeping that
            // order avoids deadlock.
            lock (Waiting) {
                lock (Processing) { 
                    //If already a item in processing or we are saturated
                    if (NeedsToWait(item)) {
                        // add to the list of waiting items
                        Waiting.Add(entity);
                        // An item already waiting also makes newcomers wait, so a later entry
                        // cannot overtake an earlier one for the same item.
                        processWaiting = true;
                    } else {
                        Processing.Add(entity);
                    }
                }
            }
            // The wait happens outside the locks. When woken, the entity has already been moved
            // into Processing by DequeueFromWaiting.
            if (processWaiting) await entity.WaitAsync();
            // The caller must pass this same entity to Release, because removal matches on Id.
            return entity;
        }

        public virtual void Release(LimitedItemData<TItem, TData> entity) {
            lock (Waiting) {
                lock (Processing) {
                    // Releasing an entity that is not in Processing is harmless; it still triggers
                    // dequeuing.
                    Processing.RemoveAll((i) => i.Id == entity.Id);
                    DequeueFromWaiting(entity);
                }
            }
        }

        private void DequeueFromWaiting(LimitedItemData<TItem, TData> entity) {
            // Waiters for the same item take the finishing entity's Data when it differs, so they
            // see the latest value. TData is compared with the default comparer, which accepts
            // null.
            List<LimitedItemData<TItem, TData>> matchingItems = Waiting.FindAll((i) => i.Item.Equals(entity.Item) && !EqualityComparer<TData>.Default.Equals(i.Data, entity.Data));
            foreach (LimitedItemData<TItem, TData> mi in matchingItems) {
                mi.Data = entity.Data;
            }
            // Fills free slots in list order, skipping items already processing. With Threshold 2,
            // Processing {X} and Waiting [X2, B, C]: X2 is skipped, B starts, and the loop stops
            // at 2.
            while (Waiting.Count() > 0 && (Threshold <= 0 || Processing.Count() < Threshold )) {
                LimitedItemData<TItem, TData> dequeued = Waiting.Where((w) => Processing.Where((p) => p.Item.Equals(w.Item)).Count() == 0).FirstOrDefault();
                //None of the lists match processing
                if (dequeued == null) break;
                Waiting.RemoveAll((i) => i.Id == dequeued.Id);
                Processing.Add(dequeued);
                // Release disposes the entity's semaphore, so each entity is woken at most once.
                dequeued.Release();
            }
        }

        /// <summary>
        /// Called with both locks held.
        /// </summary>
        private bool NeedsToWait(TItem item) {
            //At the limit, only when Threshold is a positive value
            return (Threshold > 0 && Processing.Count() >= Threshold)
                //Is already processing this item
                || Processing.Select(w => w.Item).Contains(item)
                //Or is already waiting for this item
                || Waiting.Select(w => w.Item).Contains(item);
        }
    }

    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class LimitedItemData<TItem, TData> {
        private SemaphoreSlim Waiter { get; set; }
        public TItem Item { get; set; }
        public TData Data { get; set; }
        public Guid Id { get; private set; }

        public LimitedItemData(TItem item) {
            // Count 0 with maximum 1: WaitAsync blocks until a single Release, which then disposes
            // the semaphore, so a second Release throws ObjectDisposedException.
            Waiter = new SemaphoreSlim(0, 1);
            Item = item;
            Id = Guid.NewGuid();
        }

        public async Task WaitAsync() {
            await Waiter.WaitAsync();
        }

        public void Release() {
            try {
                Waiter.Release();
            } finally {
                Waiter.Dispose();
            }
        }
    }

    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class LimitedItem<T> {
        private SemaphoreSlim Waiter { get; set; }
        public T Data { get; set; }
        public Guid Id { get; private set; }

        public LimitedItem(T data) {
            // Same single-use wait and release as LimitedItemData.
            Waiter = new SemaphoreSlim(0, 1);
            Data = data;
            Id = Guid.NewGuid();
        }

        public async Task WaitAsync() {
            await Waiter.WaitAsync();
        }

        public void Release() {
            try {
                Waiter.Release();
            } finally {
                Waiter.Dispose();
            }
        }
    }
}
