using System;
using System.Threading;
using System.Collections.Generic;
using System.Security.Permissions;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Common.Code.EventRouter
{
    /// <summary>
    /// Provides in-process routing of client typed events to listeners. Multi-thread safe.
    /// </summary>
    public class LocalEventRouter : ILocalEventRouter, IDisposable
    {
        #region fields
        /// <summary>
        /// Tracer used for diagnostic output.
        /// </summary>
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(LocalEventRouter));
        /// <summary>
        /// List of listeners
        /// </summary>
        Dictionary<IEventListener, EventListenerWrapper> listeners;
        /// <summary>
        /// List of event listeners sorted by the time they subscribed.
        /// </summary>
        SortedDictionary<long, IEventListener> sortedEventListeners;
        /// <summary>
        /// An incrementing counter to track the time a listener subscribed.
        /// </summary>
        long nextSeqNumber;
        /// <summary>
        /// Semaphore to signal when an event has added to one of the listener event queues.
        /// </summary>
        AutoResetEvent eventReady;
        /// <summary>
        /// Maximum time allowed to delivery an event to all listeners.
        /// </summary>
        private const int MaxEventDeliverySeconds = 1;
        /// <summary>
        /// Number of threads to use for event delivery.
        /// </summary>
        private const int EventDeliveryThreadsCount = 10;
        /// <summary>
        /// Sets up the Subscription types and Event delivery threads.
        /// </summary>
        /// <param name="threadCount">Maximum number of event delivery threads</param>
        private void EventRouterSetup(int threadCount)
        {
            // Subscriptions are indexed by event type under RalvidorEvent. Publishing collects them
            // with GetItemsForAncestors on the concrete event type.
            subscriptionTree = new TypeTree(typeof(RalvidorEvent));
            // An AutoResetEvent releases a single waiting worker per Set. So every place that
            // makes work available calls Set, and a worker that takes work sets it again to pass
            // the wakeup on.
            eventReady = new AutoResetEvent(false);
            listeners = new Dictionary<IEventListener, EventListenerWrapper>();
            sortedEventListeners = new SortedDictionary<long, IEventListener>();
            threadPool = new WorkerThreadPool(threadCount, "Event Router Thread Pool");
            // Each work item is the long-running DeliverEvent loop, so queuing threadCount items
            // occupies every pool thread for the router's lifetime.
            for (int i = 0;
                 i < threadCount;
                 i++)
            {
                threadPool.QueueUserWorkItem(this.DeliverEvent);
            }
        }

        /// <summary>
        /// Type-based tree of event subscriptions.
        /// </summary>
        TypeTree subscriptionTree;    
        /// <summary>
        /// Thread pool to delivery events.
        /// </summary>
        WorkerThreadPool threadPool;

        #endregion

        #region constructor

        /// <summary>
        /// Constructs a new instance of the LocalEventRouter class.
        /// </summary>
        public LocalEventRouter() : this(EventDeliveryThreadsCount) {}

        /// <summary>
        /// Constructs a new instance of the LocalEventRouter class.
        /// </summary>
        /// <param name="deliveryThreadCount">Maximum number of event delivery threads</param>
        public LocalEventRouter(int deliveryThreadCount)
        {
            EventRouterSetup (deliveryThreadCount);
        }
        #endregion

        #region ILocalEventRouter Members

        /// <summary>
        /// Returns a subscription to an event type for a client.
        /// </summary>
        /// <param name="listener">Client to recieve events.</param>
        /// <param name="eventType">Type of event to deliver.</param>
        /// <returns>Object to manage event subscription.</returns>
        public IEventSubscription SubscribeEvent(IEventListener listener, Type eventType)
        {
            return SubscribeEvent(listener, eventType, null);
        }
        /// <summary>
        /// Returns a subscription to an event type for a client.
        /// </summary>
        /// <param name="listener">Client to recieve events.</param>
        /// <param name="eventType">Type of event to deliver.</param>
        /// <param name="filter">Predicate to filter event subscription.</param>
        /// <returns>Object to manage event subscription.</returns>
        public IEventSubscription SubscribeEvent(IEventListener listener, Type eventType, EventFilter filter)
        {
            // create and add subscription
            EventSubscription sub = new EventSubscription(listener, eventType, filter);
            subscriptionTree.Add(eventType, sub);
            return sub;
        }

        /// <summary>
        /// Stops event delivery of an event subscription.
        /// </summary>
        /// <param name="subscription">Object to manage event subscription.</param>
        public void UnsubscribeEvent(IEventSubscription subscription)
        {
            // Subscriptions of any other IEventSubscription type, and null, are ignored.
            EventSubscription sub = subscription as EventSubscription;
            if (sub != null)
            {
                subscriptionTree.Remove(sub.EventType, sub);
            }
        }

        /// <summary>
        /// Stops event delivery of an event subscription.
        /// </summary>
        /// <param name="listener">Client to recieve events.</param>
        /// <param name="eventType">Type of event to deliver.</param>
        public void UnsubscribeEvent(IEventListener listener, Type eventType)
        {
            UnsubscribeEvent(listener, eventType, null);
        }
        /// <summary>
        /// Stops event delivery of an event subscription.
        /// </summary>
        /// <param name="listener">Client to recieve events</param>
        /// <param name="eventType">Type of event to deliver</param>
        /// <param name="filter">Predicate to filter event subscription</param>
        public void UnsubscribeEvent(IEventListener listener, Type eventType, EventFilter filter)
        {
            // simply walk all subscriptions
            foreach (EventSubscription sub in subscriptionTree.GetItems(eventType))
            {
                // if it matches, remove it
                if (sub.EventType.Equals(eventType) && (sub.Filter == filter) && (sub.Listener == listener))
                {
                    // Only an exact event type with the same filter and listener is removed. A
                    // null filter matches subscriptions made without one.
                    subscriptionTree.Remove(eventType, sub);
                }
            }
        }

        /// <summary>
        /// Publish an event to all event subscribers.
        /// 
        /// Note this is an asynchronous event since PublishEvent will immediately 
        /// return immediately though the event will not be delivered until threads 
        /// become available.
        /// </summary>
        /// <param name="ralvidorEvent">Event to pass to subscribers.</param>
        public void PublishEvent(RalvidorEvent ralvidorEvent)
        {
            PublishEvent(ralvidorEvent, false);
        }

        /// <summary>
        /// Publish an event to all event subscribers.
        /// 
        /// Note this is an asynchronous event since PublishEvent will immediately 
        /// return immediately though the event will not be delivered until threads 
        /// become available.
        /// </summary>
        public System.Threading.Tasks.Task PublishEventAsync(RalvidorEvent ralvidorEvent)
        {
            // The event is only queued, so the returned task is already complete and does not wait
            // for delivery.
            PublishEvent(ralvidorEvent);
            return System.Threading.Tasks.Task.FromResult<object>(null);
        }

        /// <summary>
        /// Publish an event to delivery semantic.
        /// </summary>
        /// <param name="ralvidorEvent">Event to pass to subscribers.</param>
        /// <param name="isSynchronous">True if event is to publish syncronously</param>
        private void PublishEvent(RalvidorEvent ralvidorEvent, bool isSynchronous)
        {
            // validate
            Guard.ArgumentNotNull(ralvidorEvent, "ralvidorEvent");
            if (isSynchronous)
            {
                // The public overloads always pass false, so this is reached only if a caller
                // inside this class passes true.
                throw new InvalidOperationException("Event router does not support synchronous publishing");
            }
            
            // trace
            Tracer.VerboseMsg("Publishing event; event={0}, synchronous={1}", null, ralvidorEvent.GetType(), isSynchronous);

            // create a list of listeners who want to receive the event
            var subscriptions = subscriptionTree.GetItemsForAncestors(ralvidorEvent.GetType());

            // A listener with several matching subscriptions still receives this event only once.
            Dictionary<IEventListener, bool> listenersSelected = new Dictionary<IEventListener,bool>();

            // determine all subscribet handlers to the event
            foreach (EventSubscription sub in subscriptions)
            {
                // must match the filter
                if (sub.Matches(ralvidorEvent) && !listenersSelected.ContainsKey(sub.Listener))
                {
                    // This lock guards nextSeqNumber, listeners, every wrapper's queue and
                    // sortedEventListeners together. Workers take the same lock, so scheduling and
                    // requeueing never interleave.
                    lock (sortedEventListeners)
                    {
                        // Every enqueued copy gets its own number. For example, an event going to
                        // three listeners takes 5, 6 and 7. This keeps keys in
                        // sortedEventListeners unique and orders listeners by their oldest pending
                        // event.
                        nextSeqNumber++;
                        EventListenerWrapper listenerWrapper;
                        if (!listeners.TryGetValue(sub.Listener, out listenerWrapper))
                        {
                            listenerWrapper = new EventListenerWrapper(sub.Listener);
                            listeners.Add(sub.Listener, listenerWrapper);
                        }
                        listenerWrapper.Enqueue(nextSeqNumber, ralvidorEvent);
                        Tracer.DebugMsg("Adding Listener {0}, Event {1}, Seq {2}", null, sub.Listener, ralvidorEvent, nextSeqNumber);

                        // A count of 1 means the queue was empty, so the listener is neither
                        // scheduled nor being delivered to. A higher count means a worker will
                        // requeue it after the current delivery.
                        if (listenerWrapper.Count() == 1)
                        {
                            Tracer.DebugMsg("Queuing Listener {0}, Starting with Seq {1}", null, sub.Listener, nextSeqNumber);
                            sortedEventListeners.Add(nextSeqNumber, sub.Listener);
                            eventReady.Set();
                        }
                    }
                    listenersSelected.Add(sub.Listener, true);
                }
            }
            Tracer.DebugMsg("OnEvent handlers: running={0}, queued={1}", null, threadPool.WorkItemsRunningCount, threadPool.WorkItemsInQueueCount);
        }
        /// <summary>
        /// Pause event deliver acitiviites performed as a background thread.
        /// </summary>
        public void Pause()
        {
            lock (this)
            {
                isPaused = true;
            }
        }
        /// <summary>
        /// Resume event deliver acitiviites performed as a background thread.
        /// </summary>
        public void Resume()
        {
            lock (this)
            {
                isPaused = false;
                // A worker that woke while paused consumed the signal without taking work. This
                // Set restarts delivery of events queued during the pause.
                eventReady.Set();
            }
        }
        /// <summary>
        /// Returns an indicator if event delivery is currently paused.
        /// </summary>
        public bool IsPaused { get { return isPaused; } }
        #endregion

        #region DeliverEvent Worker Thread function

        /// <summary>
        /// Indicator if shutting down.
        /// </summary>
        bool isShuttingDown;
        /// <summary>
        /// Is event delivery thread paused
        /// </summary>
        bool isPaused;
        /// <summary>
        /// Count of threads current waiting for processing
        /// </summary>
        int runningCount;

        /// <summary>
        /// Worker thread function that delivers queued events to their listeners.
        /// </summary>
        private void DeliverEvent(Object stateInfo)
        {
            // Background threads blocked in WaitOne do not keep the process alive.
            Thread.CurrentThread.IsBackground = true;
            try
            {
                // count this thread as running
                Interlocked.Increment(ref runningCount);
                
                // wait for event available or shutdown
                while (eventReady.WaitOne() && !isShuttingDown)
                {
                    // skip delivery while paused
                    if (isPaused)
                    {
                        // The wakeup is spent without taking work. Delivery restarts only when
                        // Resume or a new publish sets the event again.
                        Tracer.DebugMsg("Router is paused.  Suspending DeliverEvent");
                        continue;
                    }
                    
                    IEventListener listener = null;
                    EventListenerWrapper listenerWrapper = null;
                    // atomically determine an event listener to deliver an event
                    lock (sortedEventListeners)
                    {
                        if (sortedEventListeners.Count > 0)
                        {
                            // The first entry has the smallest sequence number, so the listener
                            // whose head event was queued earliest is served first.
                            var enumerator = sortedEventListeners.GetEnumerator();

                            if (enumerator.MoveNext())
                            {
                                var keyValue = enumerator.Current;
                                listener = keyValue.Value;
                                sortedEventListeners.Remove(keyValue.Key);
                                // Set releases only one worker, so others are woken here in case
                                // more listeners are scheduled.
                                eventReady.Set();   // wake someone up, there may be more queued
                                if (!listeners.TryGetValue(listener, out listenerWrapper))
                                {
                                    Tracer.CriticalMsg("Expected to find {0} in Listeners.", null, listener.GetType().Name);
                                }
                                if (listenerWrapper == null)
                                {
                                    Tracer.CriticalMsg("Unexpected null listenerWrapper for {0}.", null, listener.GetType().Name);
                                }
                            }
                        }
                    }
                    if (listenerWrapper != null)
                    {
                        // The head event stays queued during delivery, so Count stays above zero.
                        // PublishEvent then cannot schedule this listener on a second worker
                        // meanwhile.
                        EventWrapper eventWrapper = listenerWrapper.Peek();
                        var startEventDeliver = DateTime.Now;
                        // deliver our event to the subscribing listener
                        try
                        {
                            Tracer.VerboseMsg("Delivering event[{0}]: event={1}, listener={2}", null, eventWrapper.SeqNumber, eventWrapper.InternalEvent.GetType(), listenerWrapper.InternalListener.GetType());
                            if (listenerWrapper.InternalListener != null)
                            {
                                listenerWrapper.InternalListener.OnEvent(eventWrapper.InternalEvent);
                            }
                        }
                        catch (Exception internalException)
                        {
                            // Handler exceptions are logged and swallowed, so the worker keeps
                            // running and the listener's later events are still delivered.
                            Tracer.WarningMsg(
                                "OnEvent handler threw exception: listener={0}, event={1}",
                                internalException,
                                listenerWrapper.InternalListener.GetType(),
                                eventWrapper.InternalEvent.GetType());
                        }

                        var finishEventDeliveryTime = DateTime.Now;
                        var deliveryTimeElapsed = finishEventDeliveryTime.Subtract(startEventDeliver);
                        // if it took longer than threshold, output warning
                        if (deliveryTimeElapsed.TotalSeconds > MaxEventDeliverySeconds)
                        {
                            Tracer.WarningMsg("Event delivery took {0} seconds which is longer than the {1} second threshold; event={2}, listener={3}",
                                                  null,
                                                  deliveryTimeElapsed.TotalSeconds,
                                                  MaxEventDeliverySeconds,
                                                  eventWrapper.InternalEvent.GetType(),
                                                  listenerWrapper.InternalListener.GetType());
                        }

                        // signal done, requeue the listener if it has more events
                        lock (sortedEventListeners)
                        {
                            // The delivered event is removed only now, after the handler returned.
                            listenerWrapper.Dequeue();
                            if (listenerWrapper.Count() > 0)
                            {
                                // Rescheduling under the new head's own sequence number keeps this
                                // listener's place relative to events published to others.
                                sortedEventListeners.Add(listenerWrapper.Peek().SeqNumber, listenerWrapper.InternalListener);
                                eventReady.Set();   // signal event event queued for processing
                            }
                            else
                            {
                                // remove if no more events for this listener.
                                listeners.Remove(listener);
                            }
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // The runtime rethrows ThreadAbortException after this block, but finally still
                // decrements runningCount.
                Tracer.DebugMsg("DeliverEvent thread aborted.");
                return;
            }
            catch (Exception e)
            {
                // Any other exception ends this worker's loop. The decrement in finally keeps
                // Dispose from waiting on it.
                Tracer.DebugMsg("Caught exception in DeliverEvent thread", e);
            }
            finally
            {
                // Dispose keeps signalling until this count reaches zero.
                Interlocked.Decrement(ref runningCount);
                Tracer.DebugMsg("DeliverEvent shutdown");
            }
        }
        /// <summary>
        /// Standard disposable design pattern.
        /// </summary>
        ~LocalEventRouter()
        {
            // Nothing is released when disposing is false, because the referenced objects may
            // already have been finalized.
            Dispose(false);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Standard dispose pattern.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Standard dispose pattern.
        /// </summary>
        /// <param name="disposing">This value is "false" if Disponse is called from the finalizer and "true" if called from IDispose.Dispose.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Tracer.DebugMsg("Dispose");
                // This flag is set before signalling, so each woken worker leaves its loop instead
                // of delivering.
                isShuttingDown = true;
                // wait until delivery threads are no longer processing
                if (threadPool != null)
                {
                    // Burn through the event queue.  If there are any threads that are currently deliverying
                    // events, we'll signal and wait until they are done.
                    while (runningCount > 0)
                    {
                        // Each Set releases one worker, so signalling repeats until every worker,
                        // including one finishing a delivery, has left.
                        eventReady.Set();
                    }
                    // The pool is disposed only after all workers have exited DeliverEvent.
                    threadPool.Dispose();
                    threadPool = null;
                }
                if (eventReady != null)
                {
                    eventReady.Dispose();
                    eventReady = null;
                }
            }
        }

        #endregion
    }
}
