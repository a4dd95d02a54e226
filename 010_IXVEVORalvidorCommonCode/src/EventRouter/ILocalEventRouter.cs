using System;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Common.Code.EventRouter
{
    public interface ILocalEventRouter
    {
        /// <summary>
        /// Events are matched by Type, so one listener needs a separate subscription per event
        /// type.
        /// </summary>
        IEventSubscription SubscribeEvent(IEventListener listener, Type eventType);
        IEventSubscription SubscribeEvent(IEventListener listener, Type eventType, EventFilter filter);
        void UnsubscribeEvent(IEventSubscription subscription);
        void UnsubscribeEvent(IEventListener listener, Type eventType);
        /// <summary>
        /// Removes only the subscription whose listener, type and filter all match.
        /// </summary>
        void UnsubscribeEvent(IEventListener listener, Type eventType, EventFilter filter);
        /// <summary>
        /// Delivers to matching listeners; what happens when one throws is governed by
        /// ThreadExceptionBehavior.
        /// </summary>
        void PublishEvent(RalvidorEvent ralvidorEvent);

        /// <summary>
        /// Fires and forgets an event to run on a background thread.
        /// </summary>
        /// <param name="ralvidorEvent">The event to fire.</param>
        /// <returns>Task that allows the caller to wait until the event has been delivered.</returns>
        Task PublishEventAsync(RalvidorEvent ralvidorEvent);
    }
}
