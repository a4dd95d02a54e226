namespace IXVEVO.Ralvidor.Common.Utility {
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Linq;

    /// <summary>
    /// Class to check if we are on a Unix based platform
    /// </summary>
    public static class OSPlatform {
        /// <summary>
        /// Get the Windows time elapsed since the system booted up.
        /// </summary>
        /// <returns>milliseconds from the boot</returns>
        [DllImport("kernel32")]
        [SuppressMessage("Microsoft.Globalization", "CA2101:Specify marshaling for P/Invoke string arguments",
            Justification = "Is not a string arguement")]
        private static extern ulong GetTickCount64();

        /// <summary>
        /// Besides 4 and 6 from the list below, 128 is also treated as Unix. Any failure is
        /// rethrown as InvalidOperationException that keeps only the message.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public static bool IsUnix() {
            try {
                int platformId = (int)Environment.OSVersion.Platform;

                // Platform constants for 2.0:
                //    Win32S = 0;
                //    Win32Windows = 1;
                //    Win32NT = 2;
                //    WinCE = 3;
                // Starting from 4.0
                //    Unix = 4;
                //    Xbox = 5;
                //    MacOSX = 6;
                return platformId == 4 || platformId == 6 || platformId == 128;
            } catch (Exception ex) {
                throw new InvalidOperationException("OS Platform error: " + ex.Message);
            }
        }

        [ExcludeFromCodeCoverage]
        public static bool IsDocker() {
            var dockerTag = Environment.GetEnvironmentVariable("DOCKER_ENV");

            if (!String.IsNullOrEmpty(dockerTag)) {
                bool val = false;
                if (bool.TryParse(dockerTag, out val)) {
                    return val;
                }
            }
            return false;
        }

        [ExcludeFromCodeCoverage]
        public static bool IsVJamc() {
            var type = Environment.GetEnvironmentVariable("JAMC_TYPE");

            // Exact, case-sensitive match, so "virtualjamc" does not count.
            if (!string.IsNullOrEmpty(type) && string.CompareOrdinal(type, "VirtualJamc") == 0) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks whether we are running on the Mono runtime.
        /// </summary>
        /// <returns>Whether or not the Mono runtime is in use</returns>
        [ExcludeFromCodeCoverage]
        public static bool IsMono() {
            // Detected by the presence of the Mono.Runtime type, which only exists under Mono.
            if (Type.GetType("Mono.Runtime") != null) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get the uptime for the OS.
        /// </summary>
        /// <returns>Timespan of the uptime of the os</returns>
        [ExcludeFromCodeCoverage]
        public static TimeSpan GetSystemUptime() {
            TimeSpan retVal = TimeSpan.Zero;
            // Unix reads /proc/uptime; otherwise GetTickCount64 from kernel32 is called, which
            // exists only on Windows.
            if (IsUnix()) {
                retVal = GetUnixUptime("/proc/uptime");
            } else /*Windows*/ {
                retVal = TimeSpan.FromMilliseconds(GetTickCount64());
            }
            return retVal;
        }

        /// <summary>
        /// Get the system up time on Unix-like operating systems. Returns TimeSpan.Zero if if we fail to get the system up time.
        /// </summary>
        /// <param name="path">Path to the uptime file. Usually /proc/uptime. Used mainly for testing</param>
        /// <returns>Timespan of the uptime of the os</returns>
        public static TimeSpan GetUnixUptime(string path) {
            var retVal = TimeSpan.Zero;
            if (File.Exists(path)) {
                // A missing file gives TimeSpan.Zero, but an empty file makes First() throw
                // InvalidOperationException, which is not caught.
                var data = File.ReadLines(path).First();
                // A line without a space, that is a single column, gives TimeSpan.Zero.
                if (!string.IsNullOrEmpty(data) && data.Contains(" ")) {
                    var firstColumn = data.Split(' ');
                    double firstColumnValue;
                    // The first column is seconds since boot: "35.50 12.00" gives 35.5 seconds.
                    // InvariantCulture keeps "." as the decimal separator on comma-locale systems.
                    if (firstColumn.Length >= 1 && double.TryParse(firstColumn[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out firstColumnValue)) {
                        retVal = TimeSpan.FromSeconds(firstColumnValue);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Get information from the passed in by token in the cpuInfo file if on a specific platform
        /// </summary>
        /// <param name="path">the path to the cpuinfo</param>
        /// <param name="token">the token to get the information from</param>
        /// <param name="platformCheck">an action to verify the correct platform</param>
        /// <returns>the value of the token in the cpuinfo file if available</returns>
        public static string GetCpuInfo(string path, string token, Func<bool> platformCheck) {
            // Returns "" when platformCheck is null or false, the file is missing, or the token is
            // absent.
            string serial = "";
            if (platformCheck != null && platformCheck.Invoke()) {
                if (File.Exists(path)) {
                    foreach (string line in File.ReadLines(path)) {
                        if (line.Contains(":")) {
                            // A line whose value also contains ":" splits into more than two parts
                            // and is skipped. The key ignores case and surrounding spaces, and the
                            // first match wins: "Serial : abc" gives "abc".
                            string[] values = line.Split(':');

                            if (values.Length == 2 &&
                                values[0].Trim().Equals(token, StringComparison.InvariantCultureIgnoreCase)) {
                                serial = values[1].Trim();
                                break;
                            }
                        }
                    }
                }
            }
            return serial;
        }

        /// <summary>
        /// Folds left with Path.Combine starting from "", so a rooted element discards everything
        /// before it. A null list gives ""; a null element throws ArgumentNullException.
        /// </summary>
        public static string PathCombine(params string[] list) {
            string results = "";
            if (list != null) {
                foreach (var p in list) {
                    results = Path.Combine(results, p);
                }
            }

            return results;
        }
    }
}
