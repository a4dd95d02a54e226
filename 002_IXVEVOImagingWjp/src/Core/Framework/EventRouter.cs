using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Core.Framework
{
    /// <summary>
    /// EventRouter is an implementation of the IEventRouter interface.
    /// It allows objects to subscribe to certain types of events, and then
    /// publish instances of events.  All objects subscribed to matching
    /// events will be notified of the published event.
    /// </summary>
    public class EventRouter : IEventRouter, IDisposable
    {
        /// <summary>
        /// Pending asynchronous events, one FIFO queue per listener. A listener stays in this map
        /// while its queue is non-empty or its head event is being delivered. It is removed once
        /// its queue drains.
        /// </summary>
        private Dictionary<IEventListener, EventListenerWrapper> Listeners = null;
        /// <summary>
        /// Ready listeners, keyed by the sequence number of their head event, so workers take the
        /// listener with the oldest pending event first. A listener appears here at most once and
        /// is taken out while a worker delivers to it. This keeps each listener's events in order
        /// and stops two workers from handling the same listener at once. lock(sd) also guards
        /// Listeners and nextSeqNumber.
        /// </summary>
        private SortedDictionary<long, IEventListener> sd = null;
        /// <summary>
        /// Only incremented under lock(sd), so every key added to sd is unique and increases in
        /// publish order.
        /// </summary>
        private long nextSeqNumber = 0;

        private static ITracer tracer = InstrumentationFactory.CreateTracer(typeof(EventRouter));

        /// <summary>
        /// Auto-reset, so each Set releases one waiting worker. A worker that takes an entry sets
        /// it again to pass the wake-up on to the next worker.
        /// </summary>
        private AutoResetEvent eventReady = null;

        /// <summary>
        /// Maximum number of seconds a given event handler may take to complete handling the event.
        /// </summary>
        private const int MAX_EVENT_DELIVERY_SECONDS = 1;

        /// <summary>
        /// Number of threads in the default event delivery threadpool.
        /// </summary>
        private const int NUM_EVENT_DELIVERY_THREADS = 10;

        /// <summary>The subscription tree.  We use a TypeTree objects to do
        /// hierarchical lookup of event subscribers.</summary>
        private TypeTree subscriptionTree = null;

        /// <summary>EventRouter maintains a pool of workers that handle event
        /// delivery.  This threadpool is used to efficiently deliver
        /// asynchronous events.</summary>
        private WorkerThreadPool threadPool = null;

        // This ThreadStaic construct must be setup so we can allow
        // each thread to register its own PublishingQueue
        [ThreadStatic]
        private static PublishedEventsCollection publishedEvents = null;

        /// <summary>
        /// Permits recording of event publication to support unit testing.
        /// </summary>
        public static PublishedEventsCollection PublishedEvents
        {
            get
            {
                // The value is per thread. Only events published on the thread that assigned it
                // are recorded, and other threads see null.
                return publishedEvents;
            }
            set
            {
                publishedEvents = value;
            }
        }

        /// <summary>
        /// Shared constructor setup.
        /// </summary>
        private void EventRouterSetup(int numThreads)
        {
            // Rooted at Event, so any event type can be subscribed. A subscription to a base type
            // is found for derived events through GetItemsForAncestors.
            subscriptionTree = new TypeTree(typeof(Event));
            eventReady = new AutoResetEvent(false);
            this.Listeners = new Dictionary<IEventListener, EventListenerWrapper>();
            this.sd = new SortedDictionary<long, IEventListener>();
            threadPool = new WorkerThreadPool(NUM_EVENT_DELIVERY_THREADS, "Event Router Thread Pool");
            // Each queued DeliverEvent call loops until shutdown or an exception, so numThreads
            // sets how many delivery loops compete for ready listeners.
            for (int i = 0; i < numThreads; i++)
            {

                // The second parameter is the argument to DeliverEvent
                threadPool.QueueUserWorkItem(new WaitCallback(DeliverEvent));
            }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public EventRouter()
        {
            EventRouterSetup(NUM_EVENT_DELIVERY_THREADS);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="numDeliveryThreads">Number of notification delivery threads.</param>
        public EventRouter(int numDeliveryThreads)
        {
            EventRouterSetup(numDeliveryThreads);
        }

        /// <summary>
        /// IEventRouter interface - Subscribes the given listener to event
        /// notiifications.
        /// </summary>
        /// <param name="listener">Listener to be notified when a matching
        /// event occurs.</param>
        /// <param name="eventType">Event type to match.</param>
        /// <returns>Subscription object created by the method.</returns>
        public IEventSubscription SubscribeEvent(IEventListener listener, Type eventType)
        {
            return (this.SubscribeEvent(listener, eventType, null));
        }

        /// <summary>
        /// IEventRouter interface - Subscribes the given listener to event
        /// notiifications.
        /// </summary>
        /// <param name="listener">Listener to be notified when a matching
        /// event occurs.</param>
        /// <param name="eventType">Event type to match.</param>
        /// <param name="filter">Optionally refines the subscription to just events
        /// matching the filter.</param>
        /// <returns>Subscription object created by the method.</returns>
        public IEventSubscription SubscribeEvent(IEventListener listener, Type eventType, EventFilter filter)
        {
            // Duplicates are not checked. Subscribing the same listener twice adds two
            // subscriptions, but PublishEvent still notifies it once per event.
            EventSubscription sub = new EventSubscription(listener, eventType, filter);
            this.subscriptionTree.Add(eventType, sub);
            return (sub);
        }

        /// <summary>
        /// IEventRouter interface - removes the previously created
        /// event subscription.
        /// </summary>
        /// <param name="iSubscription">Subscription to remove.</param>
        public void UnsubscribeEvent(IEventSubscription iSubscription)
        {
            // Subscriptions not created as EventSubscription are ignored without error.
            EventSubscription esubscription = iSubscription as EventSubscription;
            if(esubscription != null)
                this.subscriptionTree.Remove(esubscription.EventType, esubscription);
        }

        /// <summary>
        /// IEventRouter interface - removes the previously created
        /// event subscription.
        /// </summary>
        /// <param name="listener">Listener whose subscription is being
        /// removed.</param>
        /// <param name="eventType">Event type of subscription being
        /// removed.</param>
        public void UnsubscribeEvent(IEventListener listener, Type eventType)
        {
            this.UnsubscribeEvent(listener, eventType, null);
        }

        /// <summary>
        /// IEventRouter interface - removes the previously created
        /// event subscription.
        /// </summary>
        /// <param name="listener">Listener whose subscription is being
        /// removed.</param>
        /// <param name="eventType">Event type of subscription being
        /// removed.</param>
        /// <param name="filter">Filter of subscription being removed.</param>
        public void UnsubscribeEvent(IEventListener listener, Type eventType, EventFilter filter)
        {
            // Removes only subscriptions registered under exactly eventType with the same listener
            // and a filter equal by ==. A null filter matches only subscriptions made without one.
            System.Collections.ICollection subTable = this.subscriptionTree.GetItems(eventType);
            foreach (EventSubscription sub in subTable)
            {
                if (sub.EventType.Equals(eventType) &&
                    sub.Filter == filter &&
                    sub.Listener == listener)
                    this.subscriptionTree.Remove(eventType, sub);
            }
        }


        /// <summary>
        /// IEventRouter interface.  Publishes the event and arranges for
        /// delivery.  If the event is synchronous, the call will block until
        /// all subscribers to the event type have handled the event.  If the
        /// event is asynchronous, a threadpool will be used for delivery.
        /// </summary>
        /// <param name="evt">Event to publish.</param>
        public void PublishEvent(Event evt)
        {
            PublishEvent(evt, false);
        }
        
        /// <summary>
        /// IEventRouter interface.  Publishes the event and arranges for
        /// delivery.  If the event is synchronous, the call will block until
        /// all subscribers to the event type have handled the event.  If the
        /// event is asynchronous, a threadpool will be used for delivery.
        /// </summary>
        /// <param name="evt">Event to publish.</param>
        /// <param name="isSynchronous">Indicates whether or not the delivery
        /// should be synchronous.</param>
        public void PublishEvent(Event evt, bool isSynchronous)
        {
            // evt must be non-null, because evt.GetType() is used throughout.
            tracer.Debug("PublishEvent() - event={0}, synchronous={1}", evt.GetType(), isSynchronous);

            // While paused, asynchronous events are still queued and wait for Resume. Only
            // synchronous delivery is refused.
            if (isPaused == true)
            {
                if (isSynchronous == true)
                {
                    throw new EventRouterPausedException("PublishEvent() - Synchronous event delivery not permitted when the event router is paused");
                }
            }

            if (PublishedEvents != null)
            {
                PublishedEvents.Add(evt);
            }

            // Includes subscriptions to evt's base types. Matches then checks the type and filter
            // of each subscription.
            System.Collections.IList subTable = this.subscriptionTree.GetItemsForAncestors(evt.GetType());

            // Keep track of which listeners we've seen.  An event subscriber
            // might contain more than one subscription that may match the
            // event.  The listener should only receive one notification though.
            Dictionary<IEventListener, bool> dict = new Dictionary<IEventListener, bool>();

            foreach (EventSubscription sub in subTable)
            {
                if(sub.Matches(evt) && !dict.ContainsKey(sub.Listener))
                {
                    // Synchronous delivery runs handlers one after another on the publishing
                    // thread, in subscription-table order.
                    if (isSynchronous)
                    {
                        // Handle synchronous event notifications
                        try
                        {
                            if(tracer.IsDebugEnabled)
                            {
                                tracer.Debug("PublishEvent() - SynchronousEvent(Begin): listener={0}, event={1}",
                                sub.Listener.GetType().Name, evt.GetType().Name);
                            }

                            sub.Listener.OnEvent(evt);

                            if (tracer.IsDebugEnabled)
                            {
                                tracer.Debug("PublishEvent() - SynchronousEvent(End): listener={0}, event={1}", 
                                    sub.Listener.GetType().Name, evt.GetType().Name);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failing handler is logged and skipped, so the remaining listeners
                            // still get the event.
                            tracer.Warning("PublishEvent() - OnEvent handler threw exception: listener={0}, event={1}",
                                sub.Listener.GetType().Name, evt.GetType().Name, ex);
                        }
                    }
                    else
                    {
                        lock (this.sd)
                        {
                            // The sequence number is taken inside the lock, so queue order and sd
                            // key order agree with publish order across threads.
                            nextSeqNumber++;
                            EventListenerWrapper c;

                            if (!Listeners.TryGetValue(sub.Listener, out c))
                            {
                                c = new EventListenerWrapper(sub.Listener);
                                Listeners.Add(sub.Listener, c);
                            }
                            c.Enqueue(nextSeqNumber, evt);
                            tracer.Debug("PublishEvent() - Adding Listener {0}, Event {1}, Seq {2}", sub.Listener, evt, nextSeqNumber);
                            // A count of 1 means the listener was idle: not in sd and not being
                            // delivered to. With a longer queue the listener is already in sd or
                            // held by a worker that re-adds it after dequeuing. Adding it here as
                            // well would let two workers deliver to it at once.
                            if (c.Count() == 1)
                            {
                                tracer.Debug("PublishEvent() - Queuing Listener {0}, Starting with Seq {1}", sub.Listener, nextSeqNumber);
                                sd.Add(nextSeqNumber, sub.Listener);
                                // Wakes one worker for the newly ready listener.
                                eventReady.Set();

                            }
                        }
                    }

                    // Insert into dictionary to avoid sending duplicate
                    // notifications.
                    dict.Add(sub.Listener, true);
                }
            }
            tracer.Debug("PublishEvent() - running={0}, queued={1}", 
                threadPool.NumWorkItemsRunning,
                threadPool.NumWorkItemsInQueue);
        }

        private bool isPaused = false;
        /// <summary>
        /// Stops asynchronous delivery after any handler already running finishes. Events published
        /// meanwhile stay queued.
        /// </summary>
        public void Pause()
        {
            lock (this)
            {
                isPaused = true;
            }
        }
        public void Resume()
        {
            lock (this)
            {
                isPaused = false;
                // Paused workers used up their wake-ups without taking anything, so one Set is
                // needed to restart delivery. That worker passes the signal on after taking an
                // entry.
                eventReady.Set();
            }
        }
        public bool IsPaused
        {
            get
            {
                return isPaused;
            }
        }

        /// <summary>
        /// Delegate method that delivers asynchronous events
        /// asynchronously.
        /// </summary>
        /// <param name="stateInfo">The state information.</param>
        private void DeliverEvent(object stateInfo)
        {
            // DeliverEvent may be invoked as a user worker thread method or a method serviced on an Operating System thread pool.
            // Set the current thread to be a background thread. If running on the OS thread pool method will exit and return the thread.
            // If running as a user worker thread this method will run for the lifetime of the process.
            Thread.CurrentThread.IsBackground = true;

            try
            {
                // runningCount counts live delivery loops, and Dispose waits for it to reach zero.
                Interlocked.Increment(ref runningCount);

                // isShuttingDown is checked after each wake-up, so it must be set before
                // signalling or a woken worker goes back to waiting.
                while (eventReady.WaitOne() && !isShuttingDown)
                {
                    // A paused worker goes back to waiting without touching sd, leaving queued
                    // events for Resume.
                    if (isPaused == true)
                    {
                        tracer.Debug("DeliverEvent() - Router is paused.  Suspending DeliverEvent");
                        continue;
                    }

                    IEventListener l = null;
                    EventListenerWrapper c = null;

                    lock (this.sd) 
                    { 
                        if (sd.Count == 0)
                        {
                            // Don't need event ready since sd is empty and can only be populated within the lock
                            continue;
                        }
                        // The first entry has the smallest sequence number, which belongs to the
                        // listener whose pending event is oldest.
                        IEnumerator<KeyValuePair<long, IEventListener>> e = sd.GetEnumerator();
                        if (e.MoveNext())
                        {
                            l = e.Current.Value;
                            sd.Remove(e.Current.Key);
                            // Pass the wake-up on so another worker can take the next ready
                            // listener while this one delivers.
                            eventReady.Set();
                            if (!Listeners.TryGetValue(l, out c))
                            {
                                tracer.Critical("DeliverEvent() - Expected to find {0} in Listeners.", l.GetType().Name);
                            }
                            if (c == null)
                            {
                                tracer.Critical("DeliverEvent() - Unexpected null listenerWrapper for {0}.", l.GetType().Name);
                            }
                                                
                        }
                    }
                    // The failed lookup was already logged. Without a wrapper there is nothing to
                    // deliver.
                    if (c == null)
                    {
                        continue;
                    }
                    // Peek, not Dequeue. The event stays queued during delivery so Count stays at
                    // least 1 and PublishEvent does not re-add this listener to sd meanwhile.
                    EventWrapper ew = c.Peek();
                    DateTime start = DateTime.Now;
                    try
                    {
                        tracer.Debug("DeliverEvent() - [{0}]: event={1}, listener={2}", ew.SeqNumber, ew.InternalEvent.GetType(), c.InternalListener.GetType());
                        if (c.InternalListener != null)
                            c.InternalListener.OnEvent(ew.InternalEvent);
                    }
                    catch (Exception thrown)
                    {
                        tracer.Warning("DeliverEvent() - OnEvent handler threw exception: listener={0}, event={1}",
                            c.InternalListener.GetType(), ew.InternalEvent.GetType(), thrown);
                    }
                    DateTime end = DateTime.Now;
                    TimeSpan interval = end.Subtract(start);
                    // Slow handlers are only logged, never interrupted. A handler taking 1.5 s
                    // logs a warning against the 1-second limit, while exactly 1.0 s does not.
                    if (interval.TotalSeconds > MAX_EVENT_DELIVERY_SECONDS)
                    {
                        tracer.Warning("DeliverEvent() - Event delivery took {0} seconds which is longer than the {1} second threshold; event={2}, listener={3}",
                            interval.TotalSeconds, MAX_EVENT_DELIVERY_SECONDS, ew.InternalEvent.GetType(), c.InternalListener.GetType());
                    }
                    lock (this.sd)
                    {
                        // If more events are pending, the listener goes back into sd, keyed by its
                        // next event's sequence number. Otherwise its wrapper is dropped, so the
                        // next publish starts it again with Count 1.
                        c.Dequeue();
                        if (c.Count() > 0)
                        {
                            sd.Add(c.Peek().SeqNumber, c.InternalListener);
                            eventReady.Set();
                        }
                        else
                        {
                            Listeners.Remove(l);
                        }
                    }
                }
            }
            catch (Exception thrown)
            {
                // An exception escaping the loop ends this delivery loop, and nothing here
                // restarts it.
                tracer.Debug("Caught exception in DeliverEvent thread", thrown);
            }
            finally
            {
                Interlocked.Decrement(ref runningCount);
                tracer.Debug("DeliverEvent shutdown");
            }
            return;
        }

        /// <summary>
        /// IDisposable interface - Clean up.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// IDisposable interface - Clean up.  Reserve finalizer to clean up if Dispose is not called.
        /// </summary>
        ~EventRouter()
        {
            Dispose(false);
        }
        private bool isShuttingDown = false;
        private int runningCount=0;

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Set before signalling so each woken worker leaves its loop.
                this.isShuttingDown = true;
                if (threadPool != null)
                {
                    tracer.Debug("Shutting down EventRouter threads.");
                    // Each Set releases one waiting worker, which sees isShuttingDown, exits and
                    // decrements runningCount. Repeats until every loop has ended.
                    while (runningCount > 0)
                    {
                        eventReady.Set();
                    }
                    threadPool.Dispose();
                    threadPool = null;
                    tracer.Debug("Shutting down threadpool, done");

                }
                if (eventReady != null)
                {
                    // Disposed only after all delivery loops have exited, since they wait on it.
                    eventReady.Dispose();
                    eventReady = null;
                }
            }
        }
    }

    /// <summary>
    /// Immutable listener, type and filter triple stored in the subscription tree.
    /// </summary>
    internal class EventSubscription : IEventSubscription
    {
        private IEventListener listener = null;
        private Type eventType = null;
        private EventFilter filter = null;

        public EventSubscription(IEventListener listener, Type eventType, EventFilter filter)
        {
            this.listener = listener;
            this.eventType = eventType;
            this.filter = filter;
        }

        public IEventListener Listener
        {
            get
            {
                return (this.listener);
            }
        }

        public Type EventType
        {
            get
            {
                return (this.eventType);
            }
        }

        public EventFilter Filter
        {
            get
            {
                return (this.filter);
            }
        }

        /// <summary>
        /// IsInstanceOfType lets a subscription to a base type match derived events, and a null
        /// filter accepts every event of the type.
        /// </summary>
        public bool Matches(Event evt)
        {
            if (eventType.IsInstanceOfType(evt))
            {
                if (filter == null || filter.Matches(evt))
                {
                    return (true);
                }
            }
            return (false);
        }

    }

    /// <summary>
    /// Pairs an event with the sequence number it got at publish time. That number becomes the
    /// listener's sd key once the event reaches the head of the queue.
    /// </summary>
    internal class EventWrapper
    {
        private long _seqNumber;
        private Event _event;

        public EventWrapper(long s, Event e)
        {
            _seqNumber = s;
            _event = e;
        }

        public long SeqNumber
        {
            get
            {
                return _seqNumber;
            }
        }

        public Event InternalEvent
        {
            get
            {
                return _event;
            }
        }
    }

    /// <summary>
    /// Per-listener FIFO, used only under lock(sd), so its sequence numbers increase from head to
    /// tail. Peek and Dequeue throw InvalidOperationException when it is empty.
    /// </summary>
    internal class EventListenerWrapper
    {
        private IEventListener _listener;
        private Queue<EventWrapper> events;

        public EventListenerWrapper(IEventListener listener)
        {
            _listener = listener;
            events = new Queue<EventWrapper>();
        }

        public IEventListener InternalListener
        {
            get
            {
                return _listener;
            }
        }

        public void Enqueue(long seqNumber, Event e)
        {
            EventWrapper i = new EventWrapper(seqNumber, e);
            events.Enqueue(i);
        }

        public EventWrapper Dequeue()
        {
            return events.Dequeue();
        }

        public EventWrapper Peek()
        {
            return events.Peek();
        }

        public int Count()
        {
            return events.Count;
        }
    }
}
