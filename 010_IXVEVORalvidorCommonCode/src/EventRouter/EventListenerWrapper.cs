using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Code.EventRouter
{
    /// <summary>
    /// Wraps a listener together with its queue of pending events.
    /// </summary>
    internal class EventListenerWrapper
    {
        /// <summary>
        /// Not synchronized, so callers must serialize access to it. Dequeue and Peek throw on an
        /// empty queue.
        /// </summary>
        private Queue<EventWrapper> events;

        public EventListenerWrapper(IEventListener listener)
        {
            this.InternalListener = listener;
            this.events = new Queue<EventWrapper>();
        }
                
        /// <summary>
        /// Gets or sets the wrapped listener
        /// </summary>
        public IEventListener InternalListener { get; set; }

        /// <summary>
        /// Enqueue an item.
        /// </summary>
        /// <param name="seqNumber">The sequence number of this event. </param>
        /// <param name="e">The event. </param>
        public void Enqueue(long seqNumber, RalvidorEvent e)
        {
            EventWrapper wrapper = new EventWrapper(seqNumber, e);
            this.events.Enqueue(wrapper);
        }

        /// <summary>
        /// Remove and return the object at the head of the queue.
        /// </summary>
        /// <returns>The object removed. </returns>
        public EventWrapper Dequeue()
        {
            // Throws InvalidOperationException when the queue is empty, so check Count first.
            return this.events.Dequeue();
        }

        /// <summary>
        /// Peek at the object at the head of the queue.
        /// </summary>
        /// <returns>The object at the head of the queue. </returns>
        public EventWrapper Peek()
        {
            // Throws InvalidOperationException when the queue is empty.
            return this.events.Peek();
        }

        /// <summary>
        /// Gets the number of objects currently in the queue.
        /// </summary>
        /// <returns>The number of objects in the queue . </returns>
        public int Count()
        {
            return this.events.Count;
        }
    }
}
