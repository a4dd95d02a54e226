// Stand-in for Schedule.IScheduledItem (scheduled timer library): something that can say when it next fires.
using System;

namespace Schedule
{
    public interface IScheduledItem
    {
        /// <summary>
        /// The first firing time after <paramref name="time"/> (or at it, when
        /// <paramref name="includeStartTime"/> is set); DateTime.MaxValue when it never fires again.
        /// </summary>
        DateTime NextRunTime(DateTime time, bool includeStartTime);
    }
}
