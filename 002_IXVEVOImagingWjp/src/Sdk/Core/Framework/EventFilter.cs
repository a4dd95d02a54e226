namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
    using System;

    /// <summary>
    /// Event filter that filters events based on a given criteria.
    /// </summary>
    [Serializable]
    abstract public class EventFilter
    {
        /// <summary>
        /// This method determines whether an <see cref="Event"/> should be sent to the  
        /// handler that holds this filter. This method will be called when an 
        /// event is dispatched via the EventRouter.
        /// If this method returns true, the event will be given to the handler's 
        /// HandleEvent routine. Otherwise, the event will not be given to the handler's 
        /// HandleEvent routine.
        /// </summary>
        /// <param name="evt">Event to test</param>
        /// <returns>true if the event passed the filter</returns>
        /// <seealso cref="EventRouter">EventRouter</seealso>
        abstract public bool Matches(IXVEVO.Imaging.Wjp.Sdk.Core.Framework.Event evt);

        /// <summary>
        /// Create a filter that will match only when the named attribute has the given value.
        /// </summary>
        /// <param name="name">Name of attribute to check</param>
        /// <param name="val">Value to test for equality</param>
        /// <returns>Filter object</returns>
        static public EventFilter Equals(String name, String val)
        {
            // Hides object.Equals(object, object) for two-string calls; this returns a filter, not
            // a bool.
            return new EventEqualsFilter(name, val);
        }

        /// <summary>
        /// Create a filter that will match only when the named attribute exists.
        /// </summary>
        /// <param name="name">Name to test for existence</param>
        /// <returns>Filter object</returns>
        static public EventFilter AttributeExists(String name)
        {
            return new EventAttributeExistsFilter(name);
        }

        /// <summary>
        /// Create a filter that will return the logical AND of two supplied filters.
        /// </summary>
        /// <param name="filter1">First filter to AND</param>
        /// <param name="filter2">Second filter to AND</param>
        /// <returns>Filter object</returns>
        static public EventFilter And(EventFilter filter1, EventFilter filter2)
        {
            // Both filters are held by reference; a null filter throws only when Matches runs.
            return new EventAndFilter(filter1, filter2);
        }

        /// <summary>
        /// Create a filter that will return the logical OR of two supplied filters.
        /// </summary>
        /// <param name="filter1">First filter to OR</param>
        /// <param name="filter2">Second filter to OR</param>
        /// <returns>Filter object</returns>
        static public EventFilter Or(EventFilter filter1, EventFilter filter2)
        {
            return new EventOrFilter(filter1, filter2);
        }

        /// <summary>
        /// Create a filter that will return the logical NOT of a supplied filter.
        /// </summary>
        /// <param name="filter">Filter to NOT</param>
        /// <returns>Filter object</returns>
        static public EventFilter Not(EventFilter filter)
        {
            return new EventNotFilter(filter);
        }
    }
}
