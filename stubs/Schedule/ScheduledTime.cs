// Stand-in for Schedule.ScheduledTime (scheduled timer library): a repeating time given as a base
// ("Daily", "Weekly") and an offset: "6:00 AM" for Daily, "<day>,<time>" for Weekly, where day 0 is
// Sunday (as DayOfWeek) and the time is anything DateTime parses ("09:30", "2:00 PM").
using System;
using System.Globalization;

namespace Schedule
{
    public class ScheduledTime : IScheduledItem
    {
        private readonly string timeBase;
        private readonly TimeSpan offset;
        private readonly int day;

        public ScheduledTime(string timeBase, string offset)
        {
            if (offset == null)
            {
                throw new ArgumentNullException(nameof(offset));
            }

            this.timeBase = (timeBase ?? string.Empty).Trim().ToUpperInvariant();
            string timeText = offset.Trim();
            switch (this.timeBase)
            {
                case "DAILY":
                    break;
                case "WEEKLY":
                    int comma = timeText.IndexOf(',');
                    if (comma < 0)
                    {
                        throw new ArgumentException("A weekly offset is \"<day>,<time>\": " + offset, nameof(offset));
                    }

                    day = int.Parse(timeText.Substring(0, comma).Trim(), CultureInfo.InvariantCulture);
                    if (day < 0 || day > 6)
                    {
                        throw new ArgumentException("The day of a weekly offset is 0 (Sunday) to 6: " + offset, nameof(offset));
                    }

                    timeText = timeText.Substring(comma + 1).Trim();
                    break;
                default:
                    throw new ArgumentException("Unknown schedule base: " + timeBase, nameof(timeBase));
            }

            this.offset = DateTime.Parse(timeText, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault).TimeOfDay;
        }

        public DateTime NextRunTime(DateTime time, bool includeStartTime)
        {
            DateTime candidate = time.Date + offset;
            if (timeBase == "WEEKLY")
            {
                candidate = candidate.AddDays((day - (int)time.DayOfWeek + 7) % 7);
            }

            int period = timeBase == "WEEKLY" ? 7 : 1;
            if (includeStartTime ? candidate < time : candidate <= time)
            {
                candidate = candidate.AddDays(period);
            }

            return candidate;
        }
    }
}
