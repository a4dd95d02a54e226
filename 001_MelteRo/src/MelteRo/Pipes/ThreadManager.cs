using System.Threading;
using EapNetworkLib;

namespace MelteRo.Pipes
{
    /// <summary>
    /// Runs device requests on the thread pool, at most MaxThreadCount at a time, and reports each finished
    /// request to the EapDeviceManager (which then starts the next delayed device).
    /// </summary>
    public sealed class ThreadManager
    {
        private const int DefaultMaxThreadCount = 10;
        private static readonly IEapLogger Log = EapLog.PipelineLog;
        private int activeRequests;
        private int maxThreadCount = DefaultMaxThreadCount;

        private ThreadManager()
        {
        }

        public static ThreadManager Instance { get; } = new ThreadManager();

        /// <summary>
        /// Gets or sets the number of device requests run at once.
        /// </summary>
        public int MaxThreadCount
        {
            get { return maxThreadCount; }
            set { maxThreadCount = value; }
        }

        /// <summary>
        /// Gets whether another device request can start now.
        /// </summary>
        public bool IsThreadAvailable
        {
            get { return Volatile.Read(ref activeRequests) < MaxThreadCount; }
        }

        /// <summary>
        /// Waits on the current thread, logging what is waited for.
        /// </summary>
        /// <param name="milliseconds">The time to wait.</param>
        /// <param name="phase">What the wait is for.</param>
        public static void Sleep(int milliseconds, string phase)
        {
            Log.VerboseFormat("ThreadManager.Sleep {0} ms, {1}", milliseconds, phase);
            Thread.Sleep(milliseconds);
        }

        /// <summary>
        /// Runs the device request on a pool thread: an MCO request through NewExecute, a config item request
        /// through Execute. Both call MarkRequestComplete when they finish.
        /// </summary>
        internal void SubmitRequest(DeviceRequest deviceRequest)
        {
            Interlocked.Increment(ref activeRequests);
            if (deviceRequest.ClientRequest.Mcos != null)
            {
                ThreadPool.QueueUserWorkItem(deviceRequest.NewExecute, this);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(deviceRequest.Execute, this);
            }
        }

        /// <summary>
        /// Marks the device request and its response complete, frees its thread and tells the EapDeviceManager
        /// that the device request is done.
        /// </summary>
        internal void MarkRequestComplete(DeviceRequest deviceRequest)
        {
            deviceRequest.Status = RequestStatusCode.Complete;
            deviceRequest.DeviceResponse.Status = DeviceRequestStatus.Complete;
            Interlocked.Decrement(ref activeRequests);
            EapDeviceManager.Instance.NotifyDeviceRequestCompleted(deviceRequest);
        }
    }
}
