using System;
using Schedule;
using Xunit;

namespace Tests
{
    /// <summary>
    /// When the schedules 032 sets up next fire: TaskChecker's weekly slots ("DayId,HH:mm",
    /// DayId numbered as DayOfWeek, the numbering EverydayScheduler compares with) and its change
    /// window start, EverydayScheduler's "Daily" times, WeeklyScheduler's weekly time.
    /// </summary>
    public class SchedulerTests
    {
        // A Wednesday.
        private static readonly DateTime Now = new DateTime(2026, 12, 16, 10, 0, 0);

        private static DateTime Next(params IScheduledItem[] items)
        {
            var timer = new ScheduleTimer();
            foreach (IScheduledItem item in items)
            {
                timer.AddEvent(item);
            }

            return timer.NextRunTime(Now);
        }

        [Fact]
        public void EachScheduleFiresAtItsNextSlotAfterNow()
        {
            // Weekly slot later this week, and the same weekday earlier today: one week on.
            Assert.Equal(new DateTime(2026, 12, 18, 9, 30, 0), Next(new ScheduledTime("Weekly", "5,09:30")));
            Assert.Equal(new DateTime(2026, 12, 23, 9, 30, 0), Next(new ScheduledTime("Weekly", "3,09:30")));
            // Sunday is day 0.
            Assert.Equal(new DateTime(2026, 12, 20, 14, 5, 0), Next(new ScheduledTime("Weekly", "0,14:05")));
            // Daily times as DailyScheduleTime gives them ("6:00 AM" has passed today, "8:45 PM" not).
            Assert.Equal(new DateTime(2026, 12, 16, 20, 45, 0), Next(new ScheduledTime("Daily", "6:00 AM"), new ScheduledTime("Daily", "8:45 PM")));
            Assert.Equal(new DateTime(2026, 12, 17, 6, 0, 0), Next(new ScheduledTime("Daily", "6:00 AM")));
            // A change window start fires once, and never when it lies in the past.
            Assert.Equal(new DateTime(2026, 12, 31, 23, 0, 0), Next(new SingleEvent(new DateTime(2026, 12, 31, 23, 0, 0))));
            Assert.Equal(DateTime.MaxValue, Next(new SingleEvent(new DateTime(2026, 12, 1, 23, 0, 0))));
        }

        [Fact]
        public void TimerRaisesElapsedWhenTheEventComesDue()
        {
            using (var timer = new ScheduleTimer())
            using (var fired = new System.Threading.ManualResetEventSlim())
            {
                DateTime due = DateTime.Now.AddMilliseconds(300);
                DateTime eventTime = DateTime.MinValue;
                timer.Elapsed += (s, e) => { eventTime = e.EventTime; fired.Set(); };
                timer.AddEvent(new SingleEvent(due));
                timer.Start();

                Assert.True(fired.Wait(5000));
                Assert.Equal(due, eventTime);
            }
        }
    }
}
