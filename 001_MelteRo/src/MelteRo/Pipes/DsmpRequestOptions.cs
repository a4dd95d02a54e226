using System;

namespace MelteRo.Pipes
{
    /// <summary>
    /// Options for the DSMP protocol.
    /// 
    /// This is mostly about setting.  For example, SNMP v1/v2 results can be hard to verify and set so needs this to 
    /// to keep the verify out of the way.
    /// </summary>
    public class DsmpRequestOptions
    {
        /// <summary>
        /// Optional Flags
        /// </summary>
        [Flags]
        public enum OptionFlags
        {
            /// <summary>
            /// No additional options.
            /// </summary>
            None = 0x00,
            /// <summary>
            /// Verify the set by issuing a normal get and comparing the results.
            /// </summary>
            VerifySet = 0x01,
            /// <summary>
            /// Keep trying the set until it succeeds.
            /// </summary>
            AlwaysSet = 0x02,
        }

        /// <summary>
        /// When Flags is not set it reads as None.
        /// </summary>
        public OptionFlags Flags { get; set; }

        /// <summary>
        /// Check a path explicitly for a single flag in the PathFlags enum.
        /// </summary>
        /// <param name="flag">CI option flag</param>
        /// <returns>True if the flag was set</returns>
        public static bool HasOptionFlag(DsmpRequestOptions options, OptionFlags flag)
        {
            // DsmpRequestOptions.Flags may not be specified.  Don't throw null exception
            if (options == null)
            {
                // A null options object means no flags are set.
                return false;
            }

            return options.Flags.HasFlag(flag);
        }
    }
}
