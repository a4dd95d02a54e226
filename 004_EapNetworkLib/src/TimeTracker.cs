using System;

namespace EapNetworkLib
{
    /// <summary>
    ///  Track time since creation or reset.
    /// </summary>
    public class TimeTracker
    {
        /// <summary>
        ///  The start time.
        /// </summary>
        private DateTime start;

        /// <summary>
        ///  Construct a time tracker that starts timing from instantiation.
        /// </summary>
        public TimeTracker()
        {
            // Uses local time, so a clock change or daylight-saving shift during tracking alters
            // the elapsed value.
            this.start = DateTime.Now;
        }

        /// <summary>
        ///  Construct a time tracker that tracks time since the given time.
        /// </summary>
        /// <param name="time">The start time.</param>
        public TimeTracker(DateTime time)
        {
            this.start = time;
        }

        /// <summary>
        /// Restart the timer.
        /// </summary>
        public void Reset()
        {
            this.start = DateTime.Now;
        }

        /// <summary>
        /// Present the start time and current time.
        /// </summary>
        /// <returns>A string containing the time elapsed</returns>
        public override string ToString()
        {
            TimeSpan duration = DateTime.Now - this.start;

            // Shows minutes, seconds and milliseconds of the elapsed time. For example, 2.5
            // seconds prints "00:02.500 (h:mm:ss.fff) elapsed".
            return string.Format("{0:mm\\:ss\\.fff} (h:mm:ss.fff) elapsed", duration);
        }
    }
}
