namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
    /// <summary>
    /// Describes supported actions for handling unhandled exceptions on a worker processing thread
    /// that execute Queued client work items.
    /// </summary>
    public enum ThreadExceptionBehavior
    {
        /// <summary>
        /// Ignores the unhandled exception and continues the thread
        /// </summary>
        // Ignore any exceptions and keep on going ...
        Ignore,

        /// <summary>
        /// Restarts the abborted worker thread and continues processing queued work items
        /// </summary>
        // Restart the worker thread and keep going ...
        Restart,

        /// <summary>
        /// Reports an exception event to logging or system administration subsystems.
        /// The application is then terminated.
        /// </summary>
        // Report an exception event, then abort the entire app!
        TerminateApplication
    }
}
