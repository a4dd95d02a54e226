// Stand-in for Microsoft.Practices.Prism.Events.CompositePresentationEvent<TPayload> (Prism 4):
// publish to subscribers whose filter accepts the payload, on the thread each asked for; subscribers
// are held weakly unless keepSubscriberReferenceAlive is set.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace Microsoft.Practices.Prism.Events
{
    public class CompositePresentationEvent<TPayload> : EventBase
    {
        private readonly List<Subscription> subscriptions = new List<Subscription>();
        private readonly SynchronizationContext uiContext = SynchronizationContext.Current;

        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return Subscribe(action, ThreadOption.PublisherThread, false, null);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return Subscribe(action, threadOption, false, null);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
        {
            return Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive, null);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            return Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);
        }

        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            var subscription = new Subscription(action, filter, threadOption, keepSubscriberReferenceAlive);
            lock (subscriptions)
            {
                subscriptions.Add(subscription);
            }

            return subscription.Token;
        }

        public virtual void Publish(TPayload payload)
        {
            List<Subscription> current;
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => !s.IsAlive);
                current = new List<Subscription>(subscriptions);
            }

            foreach (Subscription subscription in current)
            {
                Action<TPayload> action;
                Predicate<TPayload> filter;
                if (!subscription.TryGet(out action, out filter))
                {
                    continue;
                }

                if (filter != null && !filter(payload))
                {
                    continue;
                }

                switch (subscription.ThreadOption)
                {
                    case ThreadOption.BackgroundThread:
                        // As with a BackgroundWorker, a handler's exception ends that handler only.
                        ThreadPool.QueueUserWorkItem(_ =>
                        {
                            try
                            {
                                action(payload);
                            }
                            catch (Exception)
                            {
                            }
                        });
                        break;
                    case ThreadOption.UIThread:
                        if (uiContext != null)
                        {
                            uiContext.Post(_ => action(payload), null);
                        }
                        else
                        {
                            action(payload);
                        }

                        break;
                    default:
                        action(payload);
                        break;
                }
            }
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => s.Token.Equals(token));
            }
        }

        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (subscriptions)
            {
                int index = subscriptions.FindIndex(s => s.Matches(subscriber));
                if (index >= 0)
                {
                    subscriptions.RemoveAt(index);
                }
            }
        }

        public virtual bool Contains(SubscriptionToken token)
        {
            lock (subscriptions)
            {
                return subscriptions.Exists(s => s.Token.Equals(token) && s.IsAlive);
            }
        }

        /// <summary>
        /// One subscriber. A weak subscription keeps the target object weakly and the method by
        /// its MethodInfo, so the subscriber can be collected; a static method or an anonymous
        /// method's closure is then only held as long as something else holds it.
        /// </summary>
        private sealed class Subscription
        {
            private readonly Action<TPayload> strongAction;
            private readonly Predicate<TPayload> strongFilter;
            private readonly WeakDelegate weakAction;
            private readonly WeakDelegate weakFilter;

            public Subscription(Action<TPayload> action, Predicate<TPayload> filter, ThreadOption threadOption, bool keepAlive)
            {
                ThreadOption = threadOption;
                Token = new SubscriptionToken();
                if (keepAlive)
                {
                    strongAction = action;
                    strongFilter = filter;
                }
                else
                {
                    weakAction = new WeakDelegate(action);
                    weakFilter = filter == null ? null : new WeakDelegate(filter);
                }
            }

            public ThreadOption ThreadOption { get; }

            public SubscriptionToken Token { get; }

            public bool IsAlive
            {
                get
                {
                    return strongAction != null || (weakAction.IsAlive && (weakFilter == null || weakFilter.IsAlive));
                }
            }

            public bool TryGet(out Action<TPayload> action, out Predicate<TPayload> filter)
            {
                if (strongAction != null)
                {
                    action = strongAction;
                    filter = strongFilter;
                    return true;
                }

                action = (Action<TPayload>)weakAction.Get();
                filter = weakFilter == null ? null : (Predicate<TPayload>)weakFilter.Get();
                return action != null && (weakFilter == null || filter != null);
            }

            public bool Matches(Action<TPayload> subscriber)
            {
                Action<TPayload> action;
                Predicate<TPayload> filter;
                return TryGet(out action, out filter) && action == subscriber;
            }
        }

        private sealed class WeakDelegate
        {
            private readonly WeakReference target;
            private readonly MethodInfo method;
            private readonly Type delegateType;
            private readonly Delegate staticDelegate;

            public WeakDelegate(Delegate del)
            {
                delegateType = del.GetType();
                if (del.Target == null)
                {
                    staticDelegate = del;
                }
                else
                {
                    target = new WeakReference(del.Target);
                    method = del.Method;
                }
            }

            public bool IsAlive
            {
                get { return staticDelegate != null || target.IsAlive; }
            }

            public Delegate Get()
            {
                if (staticDelegate != null)
                {
                    return staticDelegate;
                }

                object instance = target.Target;
                return instance == null ? null : Delegate.CreateDelegate(delegateType, instance, method);
            }
        }
    }
}
