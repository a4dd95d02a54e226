namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
    using System;

    /// <summary>
    /// EventFilter used for applying <B>equals</B> on a specified attribute 
    /// of an <see cref="Event">Event</see>.
    /// </summary>
    [Serializable]
    internal class EventEqualsFilter : EventFilter
    {
        private String name;
        private String val;

        public EventEqualsFilter(String name, String val)
        {
            this.name = name;
            this.val = val;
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
            // Name lookup ignores case because of the Event dictionary.
            String s = evt[name];
            if (s == null)
            {
                // A missing attribute matches only a null expected value.
                if (val == null)
                    return true;
                else
                    return false;
            }

            // The comparison ignores case through ToUpper using the current culture; a null val
            // with a present attribute does not match.
            return val != null && s.ToUpper().Equals(val.ToUpper());
        }
    }
}
