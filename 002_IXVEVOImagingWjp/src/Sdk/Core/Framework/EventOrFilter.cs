namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
    using System;
    
    /// <summary>
    /// EventFilter used for applying <B>Or</B> style filtering just to an  
    /// <see cref="Event">Event</see>.
    /// </summary>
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
            // Short-circuits, so filter2 is not evaluated when filter1 matches.
            return filter1.Matches(evt) || filter2.Matches(evt);
        }
    }
}
