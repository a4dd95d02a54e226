/*
 * Holds an SNMP request timeout in milliseconds, always kept between 100 and 60000. Out-of-range
 * values are clamped rather than rejected. Instances come only from CreateWithMilliseconds, since
 * the constructor is private.
 */
namespace EapNetworkLib
{
    public class SnmpTimeout
    {
        public const int MinimumMillis = 100;
        public const int MaximumMillis = 60000;
        public const int DefaultMillis = 6000;

        private int timeoutMillis = DefaultMillis;

        private SnmpTimeout()
        {
        }

        public static SnmpTimeout CreateWithMilliseconds(int milliseconds = DefaultMillis)
        {
            return new SnmpTimeout
            {
                TimeoutMillis = milliseconds,
            };
        }

        public int TimeoutMillis
        {
            get => timeoutMillis;
            // Clamps instead of throwing: 50 is stored as 100 and 90000 as 60000.
            set
            {
                if (value < MinimumMillis)
                {
                    timeoutMillis = MinimumMillis;
                    return;
                }

                if (value > MaximumMillis)
                {
                    timeoutMillis = MaximumMillis;
                    return;
                }

                timeoutMillis = value;
            }
        }

        /// <summary>
        /// Compares the stored clamped values, so timeouts created from 20 and from 100 are equal.
        /// GetHashCode returns that same value to stay consistent with this.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as SnmpTimeout;
            return other != null && TimeoutMillis == other.TimeoutMillis;
        }

        public override int GetHashCode()
        {
            return timeoutMillis;
        }

        public override string ToString()
        {
            return timeoutMillis.ToString();
        }
    }
}
