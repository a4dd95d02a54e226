namespace IXVEVO.Ralvidor.Common.Utility
{
    using System;

    /// <summary>
    /// Implements an exponential BackOff with Client Backoff concept
    /// </summary>
    public class BackOff
    {
        /// <summary>
        /// Shared by every instance, so delays drawn by different BackOff objects come from one
        /// sequence.
        /// </summary>
        private static Random random = new Random();

        private TimeSpan initial;
        private TimeSpan maximum;
        private TimeSpan delay;

        public BackOff()
            : this(TimeSpan.FromSeconds(1), TimeSpan.FromMinutes(1))
        {
        }

        public BackOff(int initialBackOffMin, int maxBackOffMin)
            : this(TimeSpan.FromMinutes(initialBackOffMin), TimeSpan.FromMinutes(maxBackOffMin))
        {
        }

        /// <summary>
        /// Delay starts at the initial value; Count starts at zero.
        /// </summary>
        public BackOff(TimeSpan initialBackOff, TimeSpan maxBackOff)
        {
            this.initial = initialBackOff;
            this.maximum = maxBackOff;
            Reset();
        }

        public Int32 Count { get; private set; }

        public TimeSpan InitialBackOff
        {
            get
            {
                return this.initial;
            }

            set
            {
                this.initial = value;
                // Changing the initial delay restarts the sequence so the next sleep uses the new
                // value.
                Reset();
            }
        }

        public TimeSpan MaxBackOff
        {
            get
            {
                return this.maximum;
            }

            set
            {
                this.maximum = value;
                // Changing the ceiling also restarts the sequence, dropping any growth reached so
                // far.
                Reset();
            }
        }

        public TimeSpan Delay
        {
            get
            {
                return this.delay;
            }

            private set
            {
                this.delay = value;
                // Clamps every stored delay into range: above the maximum becomes the maximum,
                // zero or negative falls back to the initial value.
                if (this.delay > this.maximum)
                {
                    this.delay = this.maximum;
                }
                else if (this.delay.TotalSeconds <= 0)
                {
                    this.delay = this.initial;
                }
            }
        }

        /// <summary>
        /// Starts backoff over from first delay
        /// </summary>
        public void Reset()
        {
            Count = 0;
            this.Delay = this.initial;
        }

        /// <summary>
        /// Delay and invoke backoff until the supplied sleepRoutine returns a non-continue
        /// </summary>
        /// <param name="sleepRoutine">expected to sleep until solution detects condition.  Returns false if solution should continue, true if back off is required.</param>
        /// <remarks>WARNING: If the backoff max is set to a very large time YOU WILL HANG the calling thread for a significant time!</remarks>
        public void Sleep(SleepMethod sleepRoutine)
        {
            Guard.ArgumentNotNull(sleepRoutine, "sleepRoutine");

            if (sleepRoutine != null)
            {
                // Next excludes its upper bound, so this yields 50 to 99, never a full 100
                // percent.
                double randomPercentDecimal = random.Next(50, 100); /* between 50 and 100 */
                // For a 4 minute Delay and a draw of 75 the wait passed to sleepRoutine is 3
                // minutes.
                TimeSpan randomizedDelay = TimeSpan.FromMinutes(this.Delay.TotalMinutes * (randomPercentDecimal / 100)); /* between 50% and 100% of Delay */

                // Counts attempts whatever the outcome; only Reset sets it back to zero.
                this.Count++;

                if (sleepRoutine(randomizedDelay))
                {
                    /* Algo: 1,2,4,8,16,32,60,60,60 min... */
                    this.Delay = TimeSpan.FromMinutes(this.Delay.TotalMinutes * 2);
                }
                else
                {
                    // A false return means the condition cleared, so the next call starts again
                    // from the initial delay.
                    Reset();
                }
            }
        }
    }
}
