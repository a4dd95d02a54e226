namespace IXVEVO.IndependentDiscovery
{
    using Imaging.Wjp.Sdk.Core.Framework;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// This class provide queuing multiple discovery/cancelation requests. 
    /// It can be used under multithreading environment since all methods are thread safe.
    /// This class implemented with singleton pattern, so that only one queue exists in this process.
    /// </summary>
    internal class MultipleRequestsThreadSafe
    {
        /// <summary>
        /// All queue state is static and shared across the process; every public member takes
        /// _thisLockObject before touching it.
        /// </summary>
        private static Queue<IDiscoveryBase> _queue = new Queue<IDiscoveryBase>();
        private static Object _thisLockObject = new Object();

        /// <summary>
        /// The "_list" argument for stackOverflow here: http://stackoverflow.com/questions/2516802/how-to-check-all-items-in-queuet-for-a-certain-property-without-actually-remov
        /// will hold a copy of all the GUIDS in the queue, for easier and faster access.         
        /// </summary>
        private static List<Guid> _list = new List<Guid>();

        /// <summary>
        /// Written only by Peek; Guid.Empty means the queue was empty at the last Peek.
        /// </summary>
        private static Guid _currentGuid = Guid.Empty;
        private static IDiscoveryBase _currentItem = null;
        private static readonly ITracer _tracer = InstrumentationFactory.CreateTracer(typeof(MultipleRequestsThreadSafe));

        /// <summary>
        /// Enqueue
        /// </summary>
        public static void Enqueue(Guid id, IDiscoveryBase obj)
        {
            lock (_thisLockObject)
            {
                // A GUID still in _list is rejected. A GUID removed by cancellation can be
                // enqueued again while its old request is still in _queue.
                if (_list.Contains(id))
                {
                    throw new EAPDiscoveryException($"Enqueue() - There is already a request with the same GUID: {id.ToString()}");
                }

                // When the queue is empty, any GUIDs left in _list are dropped together with it.
                if (_queue.Count == 0)
                {
                    _queue = null;
                    _list = null;
                    _queue = new Queue<IDiscoveryBase>();
                    _list = new List<Guid>();
                }

                // A null request is ignored without error, so its GUID is never recorded.
                if (obj != null)
                {
                    _tracer.Debug("Enqueue() - enqueue the request and add it to the list");
                    // Queue and list grow together, so a GUID can be found without walking the
                    // queue.
                    _queue.Enqueue(obj);
                    _list.Add(id);
                }
            }
        }

        /// <summary>
        /// Peek
        /// </summary>
        public static IDiscoveryBase Peek()
        {
            lock (_thisLockObject)
            {
                // Peek also records the head as the current item, so IsCurrent and
                // GetCurrentQueueItem reflect the last Peek.
                if (_queue.Count > 0)
                {
                    var itemAtFront = _queue.Peek();
                    _currentGuid = itemAtFront.DiscoveryId;
                    _currentItem = itemAtFront;
                    return itemAtFront;
                }
                else
                {
                    _currentGuid = Guid.Empty;
                    _currentItem = null;
                    return null;
                }
            }
        }

        /// <summary>
        /// RemoveFromList
        /// </summary>
        public static bool RemoveFromList(Guid id)
        {
            // Removing a GUID marks that request as canceled. It stays in _queue until OnComplete
            // reaches it and skips it. Returns false if the GUID was not listed.
            lock (_thisLockObject)
            {
                return _list.Remove(id);
            }
        }

        /// <summary>
        /// RemoveAllFromList
        /// </summary>
        public static void RemoveAllFromList()
        {
            lock (_thisLockObject)
            {
                // Clears only the GUIDs, so OnComplete treats every request waiting behind the
                // head as canceled.
                _list.Clear();
            }
        }

        /// <summary>
        /// Get current queue head
        /// </summary>
        public static IDiscoveryBase GetCurrentQueueItem()
        {
            lock (_thisLockObject)
            {
                // Returns what the last Peek recorded, or null if the queue was empty at that
                // time.
                return _currentItem;
            }
        }

        /// <summary>
        /// Get number of items in queue
        /// </summary>
        public static int Count()
        {
            lock (_thisLockObject)
            {
                return _queue.Count;
            }
        }

        /// <summary>
        /// Called after each discovery is completed
        /// </summary>
        public static void OnComplete(Guid id)
        {
            // The head is dequeued whatever id is passed, so this assumes the finished request is
            // at the front. On an empty queue, Dequeue throws InvalidOperationException.
            lock (_thisLockObject)
            {
                _list.Remove(id);
                _queue.Dequeue();

                // Peek takes the same lock again on this thread. C# locks are reentrant, so this
                // does not deadlock.
                IDiscoveryBase next = Peek();

                // Heads whose GUID is no longer in _list were canceled while waiting. Each gets a
                // Stopped completion and is dropped until a live request or an empty queue is
                // reached.
                while (next != null && !_list.Contains(next.DiscoveryId))
                {
                    _tracer.Debug("OnComplete() - request was canceled while in queue. Do cleanup and remove from queue: " + next.DiscoveryId.ToString());

                    next.Agent.SendDiscoveryComplete(next.DiscoveryId, DiscoveryResult.Stopped, 0);  //To send a "cancell" event
                    _queue.Dequeue();
                    next = Peek();
                }

                // Only the new head is started; requests behind it wait for their own OnComplete.
                if (next != null)
                {
                    _tracer.Debug("OnComplete() - Start the next item in queue");

                    // The next discovery is started asynchronously; its results are not awaited here.
                    ThreadUtil.FireAndForget(new DiscoveryFacade.StartStopDiscoveryDelegate(next.Discover), null);
                }
                else
                {
                    _tracer.Debug("OnComplete() - Queue is empty");
                }
            }
        }

        /// <summary>
        /// Check if the GUID passed in is the GUID of the request that is the front of the queue.
        /// If there is any other Guid passed in this method will return false.
        /// This method is gets the current item that is in queue.
        /// </summary>
        /// <param name="id">Id of the agent that is trying to do discovery, and if the agent is the one next in the queue, this method should return true.</param>
        public static bool IsCurrent(Guid id)
        {
            lock (_thisLockObject)
            {
                // True only for the head's GUID as of the last Peek. Guid.Empty matches when the
                // queue was empty then.
                return id.Equals(_currentGuid);
            }
        }
    }
}
