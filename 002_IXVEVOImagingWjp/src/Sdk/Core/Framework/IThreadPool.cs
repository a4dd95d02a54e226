/*
 * Declares a pool that runs queued WaitCallback delegates and exposes queue counts, timing
 * averages and the underlying WorkerThreadPool.
 */
using System.Threading;

namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
	#region Documentation

	/// <summary>
	/// Describes a pool of worker threads that process queued work items
	/// </summary>
	#endregion
    public interface IThreadPool
    {
		#region Public Methods

        bool WaitForAllItems();
        /// <summary>
        /// The timeout is in milliseconds, and the bool result reports how the wait ended.
        /// </summary>
        bool WaitForAllItems(int millisecondsTimeout);

        void QueueUserWorkItem(WaitCallback callback);
        void QueueUserWorkItem(WaitCallback callback, object data);

		#endregion

		#region Public Properties

        int NumWorkItemsRunning { get; }
        int NumWorkItemsInQueue { get; }
        WorkerThreadPool UnderlyingPool { get; }

        double AverageProcessingTime { get; }
        double AverageQueueWait { get; }
        double AverageTotalTime { get; }
        double EstimatedTimeToFinish { get; }

		#endregion
    }
}
