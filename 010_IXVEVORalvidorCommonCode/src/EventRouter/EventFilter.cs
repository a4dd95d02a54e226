using System;

namespace IXVEVO.Ralvidor.Common.Code.EventRouter
{
    /// <summary>
    /// A class representing an event filter.
    /// </summary>
    [Serializable]
    public abstract class EventFilter
    {
        /// <summary>
        /// Initializes a new instance of the EventFilter class.
        /// </summary>
        protected EventFilter()
        {
        }

        /// <summary>
        /// Returns a value indicating if the event matches the filter.
        /// </summary>
        public abstract bool Matches(RalvidorEvent ralvidorEvent);

        /// <summary>
        /// Creates an event filter that compares a given attribute against a value.
        /// </summary>
        public static EventFilter Equals(string name, string value)
        {
            return new EventEqualsFilter(name, value);
        }

        /// <summary>
        /// Creates an event filter that matches events if a given attribute exists.
        /// </summary>
        public static EventFilter AttributeExists(string name)
        {
            return new EventAttributeExistsFilter(name);
        }

        /// <summary>
        /// Creates an event filter that is the "and" of two other filters.
        /// </summary>
        public static EventFilter And(EventFilter filter1, EventFilter filter2)
        {
            return new EventAndFilter(filter1, filter2);
        }

        /// <summary>
        /// Creates an event filter that is the "or" of two other filters.
        /// </summary>
        public static EventFilter Or(EventFilter filter1, EventFilter filter2)
        {
            return new EventOrFilter(filter1, filter2);
        }

        /// <summary>
        /// Creates an event filter that is the "not" of another filter.
        /// </summary>
        public static EventFilter Not(EventFilter filter)
        {
            return new EventNotFilter(filter);
        }
    }

    [Serializable]
    internal class EventAndFilter : EventFilter
    {
        private EventFilter filter1;
        private EventFilter filter2;

        public EventAndFilter(EventFilter filter1, EventFilter filter2)
        {
            this.filter1 = filter1;
            this.filter2 = filter2;
        }

        public override bool Matches(RalvidorEvent ralvidorEvent)
        {
            // Short-circuits, so filter2 is not evaluated once filter1 rejects the event. A null
            // child filter throws here, not at construction.
            return filter1.Matches(ralvidorEvent) && filter2.Matches(ralvidorEvent);
        }
    }

    [Serializable]
    internal class EventOrFilter : EventFilter
    {
        private EventFilter filter1;
        private EventFilter filter2;

        public EventOrFilter(EventFilter filter1, EventFilter filter2)
        {
            this.filter1 = filter1;
            this.filter2 = filter2;
        }

        public override bool Matches(RalvidorEvent ralvidorEvent)
        {
            // Short-circuits on the first match, so filter2 runs only when filter1 rejects the
            // event.
            return filter1.Matches(ralvidorEvent) || filter2.Matches(ralvidorEvent);
        }
    }

    [Serializable]
    internal class EventEqualsFilter : EventFilter
    {
        private readonly string name;
        private readonly string value;

        public EventEqualsFilter(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        /// <summary>
        /// Null is a real value on both sides. A missing attribute matches only a null value, and a
        /// null value matches only a missing attribute.
        /// </summary>
        public override bool Matches(RalvidorEvent ralvidorEvent)
        {
            Utility.Guard.ArgumentNotNull(ralvidorEvent, "ralvidorEvent");

            string nameValue = ralvidorEvent[name];
            if (nameValue == null)
            {
                return (value == null);
            }
            else
            {
                // Comparison is case-insensitive through invariant upper-casing, so "abc" matches
                // "ABC" whatever the current culture is.
                return value != null && nameValue.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals(value.ToUpper(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
    }

    [Serializable]
    internal class EventAttributeExistsFilter : EventFilter
    {
        private readonly string name;

        public EventAttributeExistsFilter(string name)
        {
            this.name = name;
        }

        public override bool Matches(RalvidorEvent ralvidorEvent)
        {
            Utility.Guard.ArgumentNotNull(ralvidorEvent, "ralvidorEvent");
            // A key stored with a null value, or with a non-string value, reads back as null and
            // so counts as absent.
            return (ralvidorEvent[name] != null);
        }
    }

    [Serializable]
    internal class EventNotFilter : EventFilter
    {
        private readonly EventFilter filter;

        public EventNotFilter(EventFilter filter)
        {
            this.filter = filter;
        }

        public override bool Matches(RalvidorEvent ralvidorEvent)
        {
            // A missing attribute makes Not(Equals(name, "x")) true, because the inner filter
            // returns false for absent attributes.
            return (!filter.Matches(ralvidorEvent));
        }
    }
}
