namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
    using System;

    /// <summary>
    /// EventFilter used for applying <B>not</B> style filtering just to an  
    /// <see cref="Event">Event</see>.
    /// </summary>
    [Serializable]
    internal class EventNotFilter : EventFilter
    {
        private EventFilter filter;

        /// <summary>
        /// Constructor for <see cref="EventNotFilter"/> class.
        /// </summary>
        /// <param name="filter">Filter to NOT</param>
        public EventNotFilter(EventFilter filter)
        {
            this.filter = filter;
        }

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
        override public bool Matches(Event evt)
        {
            // Also matches events that the inner filter rejects because an attribute is absent.
            return !filter.Matches(evt);
        }
    }
}
