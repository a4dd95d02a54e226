using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Common.Utility.Limiters
{
    /// <summary>
    /// This class implements a thread-safe on a per item basis.
    /// Meaining, items in Waiting and Processing are considered different
    /// if they don't reference and Equals to the same element
    /// e.g.   
    ///         Processing               Waiting
    ///     new string("A")           new string("A") -- Waits since one with same value is being processed
    ///     new string("B")           new string("C") -- No waiting, since the A processing instance is different
    /// </summary>
    /// <typeparam name="T">Type of element that is going to be limited.</typeparam>
    public class ItemRateLimiter<T> : SemaphoreSlim, IItemRateLimiter<T>
    {
        /// <summary>
        /// Items admitted to run; at most Threshold entries, and no two with equal Data, since
        /// NeedsToWait blocks both cases.
        /// </summary>
        private List<LimitedItem<T>> Processing { get; set; }
        /// <summary>
        /// Items blocked, kept in arrival order so DequeueFromWaiting starts the oldest eligible
        /// one first.
        /// </summary>
        private List<LimitedItem<T>> Waiting { get; set; }
        
        private int _threshold;
        public virtual int Threshold
        {
            get {return _threshold; }
            set
            {
                // Only changes the count checks in this class; the SemaphoreSlim base count set in
                // the constructor stays as it was.
                _threshold = value;
            }
        }

        /// <summary>
        /// Initialize an instance of <see cref="ItemRateLimiter{T}"/>
        /// </summary>
        /// <param name="threshold">
        /// Number of Waiters allowed to be released.
        /// Must be set as is the maximum number of concurent threads
        /// allowed to the resource being constrained.
        /// </param>
        public ItemRateLimiter(int threshold) : base(threshold)
        {
            Processing = new List<LimitedItem<T>>();
            Waiting = new List<LimitedItem<T>>();
            this._threshold = threshold;
        }

        /// <summary>
        /// Puts thread in a waiting state for a rate limited item.
        /// Not all threads put in a waiting state have LIFO order.
        /// For all items in a process waiter, in the
        /// same order they were processed.
        /// For all items in a non-process waiter, the
        /// order is not guaranteed.
        /// </summary>
        /// <param name="item">Type of element that will be waited for. used as a key.</param>
        /// <returns>Task that waits for this item to reach it's release state.</returns>
        public virtual async Task<LimitedItem<T>> WaitItemRateAsync(T item)
        {
            LimitedItem<T> queued = new LimitedItem<T>(item);
            bool waitOnRelease = false;
            // Both methods take Waiting then Processing in the same order, so they cannot deadlock
            // against each other.
            lock (Waiting)
            {
                lock (Processing)
                {
                    // An item also waits when an equal item is only waiting, so a newcomer never
                    // overtakes an earlier equal item.
                    if (NeedsToWait(item))
                    {
                        Waiting.Add(queued);
                        waitOnRelease = true;
                    }
                    else
                    {
                        Processing.Add(queued);
                    }
                }
            }
            //NOTE: This done to minimize potential context switches.
            //      When workload is very light, and throughput is very sporadic
            //      when we `await queued.WaitAsync()` while still under the lock
            //      could result in a deadlock since the WaitAsync could resume
            //      on Waiting or Processing and the next call on those
            if (waitOnRelease)
            {
                // Awaited outside the locks; a continuation that resumes here and calls Release
                // would otherwise need locks this thread still holds.
                await queued.WaitAsync();
            }
            return queued;
        }

        /// <summary>
        /// Removed the element from Processing and dequeues in order all Waiting items until 
        /// the limit is reached or the first element that is being Processed.
        /// If we allow the Waiting to release items whose key is currently being processed,
        /// the API could lead to limiting the order in which elements are being processed
        /// since the first passing, will have priority to be processed before the second
        /// in waiting that was stalled because the first one was being processed.
        /// To allow advancing the processing order for the items in waiting, semaphore
        /// waiting needed to be released, so the subsecuent calls advance in Waiting and
        /// possibly timeout.
        /// </summary>
        /// <param name="item"></param>
        public virtual void Release(LimitedItem<T> item)
        {
            lock (Waiting)
            {
                lock (Processing)
                {
                    // Removing an item not in Processing does nothing, and the dequeue pass still
                    // runs.
                    Processing.Remove(item);
                    //NOTE: This must be released in order to prevent deadlocks when
                    //      A calls with "KeyA then KeyB, while B calls KeyB then KeyA"
                    DequeueFromWaiting();
                }
            }
        }

        private void DequeueFromWaiting()
        {
            // Example: Threshold 2, Processing [A], Waiting [A, B, C]. The second A is skipped and
            // B starts; C stays because Processing is full.
            while (Waiting.Count() > 0 && Processing.Count() < Threshold)
            {
                // Takes the first waiting item whose Data equals nothing in Processing; later
                // items may pass earlier ones that have an equal key running.
                var dequeued = Waiting.Where(w => Processing.Where(p => p.Data.Equals(w.Data)).Count() == 0).FirstOrDefault();
                if (dequeued == null)
                {
                    // Every waiting item has an equal item running, so none can start until
                    // another Release.
                    break;
                }
                Waiting.Remove(dequeued);
                Processing.Add(dequeued);
                // Added to Processing before its waiter is released, so the waiter's slot is
                // already counted.
                dequeued.Release();
            }
        }
        
        private bool NeedsToWait(T item)
        {
            if(Processing.Count() >= Threshold 
                || Processing.Select(w => w.Data).Contains(item)
                || Waiting.Select(w => w.Data).Contains(item)
                )
            {
                return true;
            }

            return false;
        }
    }
}
