using System;
using System.Threading;
using System.Globalization;

namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
	/// <summary>
	/// Switches the current thread's cultures until disposed.
	/// </summary>
	public class TemporaryCulture : IDisposable
	{
		/// <summary>
		/// Records the current cultures and sets the given one.
		/// </summary>
		/// <param name="tempCulture"></param>
		public TemporaryCulture (CultureInfo tempCulture)
		{
            // record backup copy of the culture away
            uiCulture = Thread.CurrentThread.CurrentUICulture;
            culture = Thread.CurrentThread.CurrentCulture;
			
            // set new cultures
			Thread.CurrentThread.CurrentUICulture = tempCulture;
            // For a neutral culture only the UI culture is switched, and formatting keeps the
            // previous CurrentCulture.
            if (!tempCulture.IsNeutralCulture)
            {
                Thread.CurrentThread.CurrentCulture = tempCulture;
            }
		}

        #region IDisposable Members

		/// <summary>
		/// Restores the recorded cultures.
		/// </summary>
		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		/// <summary>
		/// Restores the recorded cultures when disposing.
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose (bool disposing)
		{
            // Restores onto the thread that calls Dispose, so the object must be disposed on the
            // thread that created it, typically through using.
            if (disposing)
            {
                // restore old cultures that were stashed away in the ctor
                Thread.CurrentThread.CurrentUICulture = uiCulture;
                Thread.CurrentThread.CurrentCulture = culture;
            }
		}

        private CultureInfo uiCulture = null;
        private CultureInfo culture = null;
        #endregion IDisposable Members
    }
}
