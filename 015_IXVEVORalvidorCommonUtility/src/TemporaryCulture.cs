namespace IXVEVO.Ralvidor.Common.Utility {
    using System;
    using System.Globalization;
    using System.Threading;

    /// <summary>
    /// Allows you to temporarily switch to a different culture.
    /// Automatically switches back when exiting the C# Using block.
    /// </summary>
    public sealed class TemporaryCulture : IDisposable {
        /// <summary>
        /// The current UI culture.
        /// </summary>
        private CultureInfo uiCulture;

        /// <summary>
        /// The current culture.
        /// </summary>
        private CultureInfo culture;

        /// <summary>
        /// Initializes a new instance of the <see cref="TemporaryCulture"/> class.
        /// </summary>
        /// <param name="tempCulture">The culture to temporarily switch to.</param>
        public TemporaryCulture(CultureInfo tempCulture) {
            Guard.ArgumentNotNull(tempCulture, "tempCulture");

            // Both cultures are captured before switching, so Dispose restores the exact previous
            // pair.
            this.uiCulture = Thread.CurrentThread.CurrentUICulture;
            this.culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentUICulture = tempCulture;

            // For a neutral culture such as "fr", only the UI culture changes; formatting keeps
            // the previous culture.
            if (!tempCulture.IsNeutralCulture) {
                Thread.CurrentThread.CurrentCulture = tempCulture;
            }
        }

        /// <summary>
        /// Dispose the object when leaving using statement.
        /// </summary>
        public void Dispose() {
            // Thread-affine: Dispose must run on the same thread, because an await that resumes on
            // another thread would restore that thread instead. Disposing twice is harmless.
            Thread.CurrentThread.CurrentUICulture = this.uiCulture;
            Thread.CurrentThread.CurrentCulture = this.culture;
        }
    }
}
