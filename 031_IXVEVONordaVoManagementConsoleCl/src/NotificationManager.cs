/*
 * Wraps a single Prism event aggregator behind a lazily created, process-wide instance, so any
 * part of the client can publish and subscribe to events keyed purely by payload type. Every
 * public call resolves the matching CompositePresentationEvent through GetEvent and forwards to
 * it, so a publisher and its subscribers meet only when they use the same TEvent. Subscribe
 * returns a token that Unsubscribe takes back to remove the handler. Each method logs entry and
 * exit, and on failure logs an error and rethrows the original exception.
 */
using Microsoft.Practices.Prism.Events;

using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;

namespace IXVEVO.NordaVo.ManagementConsole.Client.NotificationManager
{
    public sealed class NotificationManager
    {
        /// <summary>
        /// Volatile so that a thread reading it outside the lock sees either null or a fully
        /// constructed instance, which the double-checked read in NotificationManagerInstance
        /// relies on.
        /// </summary>
        private static volatile NotificationManager instance;
        /// <summary>
        /// Created once with the instance, and only one instance is ever built, so every event in
        /// the client goes through this one aggregator.
        /// </summary>
        private volatile IEventAggregator currentEventAggregator = new EventAggregator();

        /// <summary>
        /// Guards only the creation of the instance; once it exists, reads take no lock.
        /// </summary>
        private static object syncRootForNotificationManagerInstance = new object();

        /// <summary>
        /// Private, so the property below is the only way to obtain an instance.
        /// </summary>
        private NotificationManager()
        {
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.functionEntryExit, "Begin::NotificationManager:NotificationManager()");
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.functionEntryExit, "End::NotificationManager:NotificationManager()");
        }

        public static NotificationManager NotificationManagerInstance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRootForNotificationManagerInstance)
                    {
                        // Checked again inside the lock because two threads can both see null at
                        // the outer check. Without this check, the second thread to enter would
                        // build a second instance with its own aggregator, splitting its
                        // subscribers from its publishers.
                        if (instance == null)
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.debug, "NotificationManager:NotificationManagerInstance:Creating Notification Manager Instance");
                            instance = new NotificationManager();
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.debug, "NotificationManager:NotificationManagerInstance:Created Notification Manager Instance");
                        }
                    }
                }

                return instance;
            }
        }

        public void Publish<TEvent>()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.functionEntryExit, "Begin::NotificationManager:Publish<TEvent>()");
                // Publishes the default payload, so subscribers receive null for a reference type
                // and zero or an all-default struct for a value type; handlers and filters must
                // accept that value.
                Publish(default(TEvent));
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.functionEntryExit, "End::NotificationManager:Publish<TEvent>()");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.error, "Error::NotificationManager:Publish<TEvent>()");
                // A bare throw rethrows after logging and keeps the original stack trace; every
                // method here follows this pattern.
                throw;
            }
        }

        public void Publish<TEvent>(TEvent @event)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.functionEntryExit, "Begin::NotificationManager:Publish<TEvent>(TEvent @event)");
                // Handlers run according to the ThreadOption each chose when subscribing, so with
                // the BackgroundThread default this call can return before they finish.
                GetEvent<TEvent>().Publish(@event);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.functionEntryExit, "End::NotificationManager:Publish<TEvent>(TEvent @event)");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.error, "Error::NotificationManager:Publish<TEvent>(TEvent @event)");
                throw;
            }
        }

        /// <summary>
        /// Adapts a parameterless handler by wrapping it in a closure that ignores the payload.
        /// Since the subscribed delegate is the closure and not action, passing action to
        /// Unsubscribe finds nothing; only the returned token removes it.
        /// </summary>
        public SubscriptionToken Subscribe<TEvent>(System.Action action, ThreadOption threadOption = ThreadOption.BackgroundThread, bool keepSubscriberReferenceAlive = false)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.functionEntryExit, "Begin::NotificationManager:Subscribe<TEvent>(Action action, ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false)");
                // The closure is a new delegate that only the aggregator refers to. Prism would
                // hold it weakly, so it could be garbage collected and the handler would then stop
                // firing without any error; it is therefore always held strongly. Remove it with
                // the returned token.
                SubscriptionToken subscriptionToken = Subscribe<TEvent>((e) =>
                {
                    action();
                },
            threadOption,
            true);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.functionEntryExit, "End::NotificationManager:Subscribe<TEvent>(Action action, ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false)");

                return subscriptionToken;
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.error, "Error::NotificationManager:Subscribe<TEvent>(Action action, ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false)");
                throw;
            }
        }

        public SubscriptionToken Subscribe<TEvent>(System.Action<TEvent> action, ThreadOption threadOption = ThreadOption.BackgroundThread, bool keepSubscriberReferenceAlive = false, System.Predicate<TEvent> filter = null)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.functionEntryExit, "Begin::NotificationManager:Subscribe<TEvent>(Action<TEvent> action, ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false, Predicate<TEvent> filter = null)");
                // With keepSubscriberReferenceAlive false, Prism keeps only a weak reference to
                // action, so a lambda that nothing else holds may be collected and silently stop
                // receiving. The optional filter decides per payload whether action is called.
                SubscriptionToken subscriptionToken = GetEvent<TEvent>().Subscribe(action, threadOption, keepSubscriberReferenceAlive, filter);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.functionEntryExit, "End::NotificationManager:Subscribe<TEvent>(Action<TEvent> action, ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false, Predicate<TEvent> filter = null)");

                return subscriptionToken;
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.error, "Error::NotificationManager:Subscribe<TEvent>(Action<TEvent> action, ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false, Predicate<TEvent> filter = null)");
                throw;
            }
        }

        public void Unsubscribe<TEvent>(SubscriptionToken token)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.functionEntryExit, "Begin::NotificationManager:Unsubscribe<TEvent>(SubscriptionToken token)");
                // The token must come from a Subscribe call with the same TEvent, because the
                // lookup goes only to that type's event.
                GetEvent<TEvent>().Unsubscribe(token);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.functionEntryExit, "End::NotificationManager:Unsubscribe<TEvent>(SubscriptionToken token)");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.error, "Error::NotificationManager:Unsubscribe<TEvent>(SubscriptionToken token)");
                throw;
            }
        }

        public void Unsubscribe<TEvent>(System.Action<TEvent> subscriber)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.functionEntryExit, "Begin::NotificationManager:Unsubscribe<TEvent>(Action<TEvent> subscriber)");
                // Matches the subscription by delegate, so it only removes handlers subscribed
                // through the Action<TEvent> overload with that same delegate.
                GetEvent<TEvent>().Unsubscribe(subscriber);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.functionEntryExit, "End::NotificationManager:Unsubscribe<TEvent>(Action<TEvent> subscriber)");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.error, "Error::NotificationManager:Unsubscribe<TEvent>(Action<TEvent> subscriber)");
                throw;
            }
        }

        private CompositePresentationEvent<TEvent> GetEvent<TEvent>()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.functionEntryExit, "Begin::NotificationManager:CompositePresentationEvent<TEvent> GetEvent<TEvent>()");
                // The aggregator hands back one event object per event type, creating it on first
                // request, so repeated calls with the same TEvent all reach the same subscriber
                // list.
                CompositePresentationEvent<TEvent> presentationEvent = currentEventAggregator.GetEvent<CompositePresentationEvent<TEvent>>();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.functionEntryExit, "End::NotificationManager:CompositePresentationEvent<TEvent> GetEvent<TEvent>()");

                return presentationEvent;
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.error, "Error::NotificationManager:CompositePresentationEvent<TEvent> GetEvent<TEvent>()");
                throw;
            }
        }
    }
}
