/*
 * Records published events for inspection and offers lookups that match by type.
 * PublishedEventsQueue registers itself in EventRouter.PublishedEvents, a thread-static slot, so
 * PublishEvent calls made on the same thread append to it until Dispose clears the slot.
 */
using System;
using System.Collections.Generic;
using IXVEVO.Imaging.Wjp.Core.Framework;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Core.Framework
{
    public class PublishedEventsCollection : List<Event>
    {
        public PublishedEventsCollection(): base()
        {
        }

        /// <summary>
        /// Matching uses IsInstanceOfType, so events of derived types also count in every lookup
        /// here.
        /// </summary>
        public bool ContainsEvent(Type eventType)
        {
            foreach(Event evt in this)
            {
                if (eventType.IsInstanceOfType(evt))
                {
                    return true;
                }
            }
            return false;
        }

        public int GetEventCount(Type eventType)
        {
            int count=0;
            foreach(Event evt in this)
            {
                if (eventType.IsInstanceOfType(evt))
                {
                    count++;
                }
            }
            return count;
        }

        public Event GetEvent(Type eventType)
        {
            return GetEvent(eventType, 0);
        }

        /// <summary>
        /// index is zero-based and counts matching events only: in [A, B, C] where C derives from
        /// A, GetEvent(typeof(A), 1) returns C, and fewer matches than index + 1 returns null.
        /// </summary>
        public Event GetEvent(Type eventType, int index)
        {
            int count=0;
            foreach(Event evt in this)
            {
                if (eventType.IsInstanceOfType(evt))
                {
                    if (count == index)
                    {
                        return evt;
                    }
                    count++;
                }
            }
            return null;
        }
    }
 
    /// <summary>
    /// This is a thread-specific class designed to record published events.  It could be implemented as a queue, or a list.
    /// </summary>
    public class PublishedEventsQueue : PublishedEventsCollection, IDisposable
    {
        public PublishedEventsQueue()
            : base()
        {
            // Replaces any queue already registered on this thread.
            EventRouter.PublishedEvents = this;
        }

        /// <summary>
        /// IDisposable interface - Clean up.  Reserve finalizer to clean up if Dispose is not called.
        /// </summary>
        ~PublishedEventsQueue()
        {
            // Passes false, so the finalizer leaves the thread-static slot as it is.
            Dispose(false);
        }

		/// <summary>
        /// IDisposable interface - Clean up.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clears the slot only for the calling thread, even if another queue has replaced
                // this one there.
                EventRouter.PublishedEvents = null;
            }
        }

    }
}
