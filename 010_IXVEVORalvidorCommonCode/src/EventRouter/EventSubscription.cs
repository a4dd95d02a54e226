/*
 * Pairs a listener with the event type it subscribes to and an optional filter, and decides for
 * each event whether that listener should receive it.
 */
using System;

namespace IXVEVO.Ralvidor.Common.Code.EventRouter
{
    internal class EventSubscription : IEventSubscription
    {
        private readonly IEventListener listener;
        private readonly Type eventType;
        private readonly EventFilter filter;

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
                return this.listener;
            }
        }

        public Type EventType
        {
            get
            {
                return this.eventType;
            }
        }

        public EventFilter Filter
        {
            get
            {
                return this.filter;
            }
        }

        public bool Matches(RalvidorEvent evt)
        {
            // An event matches only if it is an instance of eventType or a subclass of it, so a
            // null event never matches; a null filter accepts every event of the right type.
            return (this.eventType.IsInstanceOfType(evt) && (this.filter == null || this.filter.Matches(evt)));
        }
    }
}
