using System;

namespace IXVEVO.Ralvidor.Common.Utility
{
    /// <summary>
    /// Method used to sleep for the given total time.
    /// </summary>
    /// <param name="totalSleepTime">Total time to sleep</param>
    public delegate bool SleepMethod(TimeSpan totalSleepTime);
}
