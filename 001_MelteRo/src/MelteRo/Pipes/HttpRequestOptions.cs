using System;

namespace MelteRo.Pipes
{
    /// <summary>
    /// Fine grained control over the HTTP client.
    /// 
    /// This tightly matches the old SIRM/EAS DSMP transport option
    /// since the Device Modeling team seems to be taking care of controlling HTTP retransmit and timeout.
    /// </summary>
    public class HttpRequestOptions
    {
        /// <summary>
        /// Maximum amount of time in millisecond that a get or set is allowed to stay in transit before timeout.
        /// </summary>
        public int RequestTimeout { get; set; }

        /// <summary>
        /// Millisecond delay before and after a HTTP GET request.
        /// </summary>
        public int GetDelay { get; set; }

        /// <summary>
        /// Millisecond delay before and after a HTTP SET request.
        /// </summary>
        public int SetDelay { get; set; }

        /// <summary>
        /// Optional Flags
        /// </summary>
        public OptionFlags Flags { get; set; }

        /// <summary>
        /// Optional HTTP features
        /// </summary>
        [Flags]
        public enum OptionFlags
        {
#pragma warning disable 1591
            /// <summary>
            /// These are bit values so they can be combined; HasOptionFlag checks one bit at a
            /// time.
            /// </summary>
            None                = 0x00,
            AlwaysSet           = 0x01,
            DisableSetVerify    = 0x02,
            VerifySetGet        = 0x04,
            IgnoreExceptions    = 0x08,
            ObfuscatePasswords  = 0x10,
            IgnoreMissingFields = 0x20,
            ReturnSelectOptionsList = 0x40,
#pragma warning restore 1591
        }

        /// <summary>
        /// Check a path explicitly for a single flag in the PathFlags enum.
        /// </summary>
        /// <param name="flag">CI option flag</param>
        /// <returns>True if the flag was set</returns>
        public static bool HasOptionFlag(HttpRequestOptions options, OptionFlags flag)
        {
            // HttpRequestOptions.Flags may not be specified.  Don't throw null exception
            if (options == null)
            {
                // A missing options object reads as every flag being clear.
                return false;
            }

            // HasFlag with None is always true, so asking for None never tells you anything.
            return options.Flags.HasFlag(flag);
        }
    }
}
