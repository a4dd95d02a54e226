namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
    using System;
    
    /// <summary>
    /// EventFilter used for testing for existence of an attribute on an  
    /// <see cref="Event">Event</see>.
    /// </summary>
    [Serializable]
    internal class EventAttributeExistsFilter : EventFilter
    {
        private String name;

        public EventAttributeExistsFilter(String name)
        {
            this.name = name;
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
            // An attribute set to a non-string value, or to null, counts as absent.
            if (evt[name] != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
