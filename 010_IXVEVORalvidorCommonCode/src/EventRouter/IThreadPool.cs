using System.Threading;

namespace IXVEVO.Ralvidor.Common.Code.EventRouter
{
    /// <summary>
    /// Chooses the reaction when a listener throws on a pool worker thread.
    /// </summary>
    public enum ThreadExceptionBehavior
    {
        /// <summary>
        /// Any exception thrown by an event listener is ignored.
        /// </summary>
        Ignore,

        /// <summary>
        /// When an unhandled exception gets thrown, terminate and restart the thread
        /// </summary>
        Restart,

        /// <summary>
        /// When an unhandled exception gets thrown, shut down the application.
        /// </summary>
        TerminateApplication
    }

    /// <summary>
    /// Queue of jobs run by worker threads, with counters and timing averages for monitoring.
    /// </summary>
    public interface IThreadPool
    {
        /// <summary>
        /// Waits for all work items and returns true.
        /// </summary>
        /// <remarks>
        /// This method waits for all previously queued work items to finish.
        /// </remarks>
        bool WaitForAllItems();

        /// <summary>
        /// Waits specified timeout until all work item are completed.
        /// </summary>
        bool WaitForAllItems(int millisecondsTimeout);

        /// <summary>
        /// Queues a work item for later execution.
        /// </summary>
        void QueueUserWorkItem(WaitCallback callback);

        /// <summary>
        /// Additional overload that accepts a data object.
        /// </summary>
        /// <remarks>
        /// The data object is passed to the waiting callback when the job is taken out of the queue and 
        /// run by a working thread.
        /// </remarks>
        void QueueUserWorkItem(WaitCallback callback, object data);

        /// <summary>
        /// Returns the number of jobs that are currently running.
        /// </summary>
        int WorkItemsRunningCount
        {
            // Counts dequeued jobs whose callback has not yet returned; queued jobs are counted in
            // WorkItemsInQueueCount.
            get;
        }

        /// <summary>
        /// Returns the number of all those work items that are queued and not yet processed.
        /// </summary>
        int WorkItemsInQueueCount
        {
            get;
        }

        /// <summary>
        /// Used as test interface to report counter results.
        /// </summary>
        WorkerThreadPool UnderlyingPool
        {
            get;
        }

        /// <summary>
        /// Time from the moment a work item is dequeued until the callback returns.
        /// </summary>
        double AverageProcessingTime
        {
            get;
        }

        /// <summary>
        /// Time from the moment a work item is queued until the moment it is dequeued.
        /// </summary>
        double AverageQueueWait
        {
            // AverageQueueWait plus AverageProcessingTime make up AverageTotalTime, since the
            // three intervals share the dequeue moment.
            get;
        }

        /// <summary>
        /// Time from the moment a work item is queued until the callback returns.
        /// </summary>
        double AverageTotalTime
        {
            get;
        }


        /// <summary>
        /// Estimated time remaining until all queued work items are processed.
        /// </summary>
        double EstimatedTimeToFinish
        {
            // An estimate from averages, so it lags when job durations change.
            get;
        }
    }
}
