// Stand-in for Schedule.ScheduleTimer (scheduled timer library): raises Elapsed at each time one of
// its scheduled items comes due, until stopped.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Schedule
{
    public class ScheduleTimer : IDisposable
    {
        private readonly List<IScheduledItem> jobs = new List<IScheduledItem>();
        private readonly object sync = new object();
        private Timer timer;
        private DateTime lastTime;
        private bool running;

        public event ScheduledEventHandler Elapsed;

        public void AddEvent(IScheduledItem item)
        {
            lock (sync)
            {
                jobs.Add(item);
                if (running)
                {
                    ScheduleNext();
                }
            }
        }

        public void ClearJobs()
        {
            lock (sync)
            {
                jobs.Clear();
                if (running)
                {
                    ScheduleNext();
                }
            }
        }

        public void Start()
        {
            lock (sync)
            {
                running = true;
                lastTime = DateTime.Now;
                ScheduleNext();
            }
        }

        public void Stop()
        {
            lock (sync)
            {
                running = false;
                timer?.Dispose();
                timer = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// The earliest time after <paramref name="time"/> at which any job fires, or
        /// DateTime.MaxValue when none will.
        /// </summary>
        public DateTime NextRunTime(DateTime time)
        {
            lock (sync)
            {
                DateTime next = DateTime.MaxValue;
                foreach (IScheduledItem job in jobs)
                {
                    DateTime jobTime = job.NextRunTime(time, false);
                    if (jobTime < next)
                    {
                        next = jobTime;
                    }
                }

                return next;
            }
        }

        private void ScheduleNext()
        {
            timer?.Dispose();
            timer = null;
            DateTime next = NextRunTime(lastTime);
            if (next == DateTime.MaxValue)
            {
                return;
            }

            // Timers take at most about 49 days in one step; a longer wait is taken in steps.
            double wait = Math.Max(0, (next - DateTime.Now).TotalMilliseconds);
            long dueTime = (long)Math.Min(wait, int.MaxValue - 1);
            timer = new Timer(Tick, next, dueTime, Timeout.Infinite);
        }

        private void Tick(object state)
        {
            DateTime due = (DateTime)state;
            lock (sync)
            {
                if (!running)
                {
                    return;
                }

                if (DateTime.Now < due)
                {
                    ScheduleNext();
                    return;
                }

                lastTime = due;
                ScheduleNext();
            }

            Elapsed?.Invoke(this, new ScheduledEventArgs(due));
        }
    }
}
