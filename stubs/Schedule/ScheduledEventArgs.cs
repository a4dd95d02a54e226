// Stand-in for Schedule.ScheduledEventArgs (scheduled timer library): the time a schedule fired for.
using System;

namespace Schedule
{
    public class ScheduledEventArgs : EventArgs
    {
        public ScheduledEventArgs(DateTime eventTime)
        {
            EventTime = eventTime;
        }

        public DateTime EventTime { get; }
    }
}
