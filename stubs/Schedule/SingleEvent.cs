// Stand-in for Schedule.SingleEvent (scheduled timer library): fires once, at a given time.
using System;

namespace Schedule
{
    public class SingleEvent : IScheduledItem
    {
        private readonly DateTime eventTime;

        public SingleEvent(DateTime eventTime)
        {
            this.eventTime = eventTime;
        }

        public DateTime NextRunTime(DateTime time, bool includeStartTime)
        {
            if (includeStartTime ? eventTime >= time : eventTime > time)
            {
                return eventTime;
            }

            return DateTime.MaxValue;
        }
    }
}
