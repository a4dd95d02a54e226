/*
 * Fixed-size pool of background threads that run callbacks from one shared FIFO queue.
 * QueueUserWorkItem wraps a callback, enqueues it under the queue's monitor and pulses a waiting
 * thread. Each thread loops in ThreadProc, blocks in DequeueUserWorkItem until an item arrives or
 * shutdown begins, runs the item and updates running averages of its times. An idle event is set
 * when every thread waits on an empty queue, and WaitForAllItems waits on that event. ShutDown
 * sets a flag, wakes all threads and joins them, and Dispose calls it if nobody has yet.
 */
using System;
using System.Threading;
using System.Runtime.Serialization;

namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
	/// <summary>
	/// Worker thread pool.
	/// </summary>
    public class WorkerThreadPool : IThreadPool, IDisposable
	{
        /// <summary>
        /// Name of the thread-local data slot in which each pool thread stores a reference to its
        /// pool; it is also the default pool name.
        /// </summary>
        protected const string WORKER_THREAD_POOL_SLOT_NAME = "WorkerThreadPool";
        protected const string DEFAULT_THREAD_POOL_NAME		= WORKER_THREAD_POOL_SLOT_NAME;

        /// <summary>
        /// Set once by ShutDown and never cleared; enqueueing, waiting and every thread loop check
        /// it.
        /// </summary>
        protected bool m_isShuttingDown = false;

        /// <summary>
        /// FIFO of WorkerThreadWorkItem. The queue object itself is the monitor lock guarding the
        /// queue, numIdleThreads and the Wait/Pulse signalling.
        /// </summary>
        protected System.Collections.Queue WorkItemQueue;
        /// <summary>
        /// Changed only while the queue lock is held, inside DequeueUserWorkItem.
        /// </summary>
        protected int numIdleThreads;
        /// <summary>
        /// Updated with Interlocked because threads change it outside any lock.
        /// </summary>
        protected int numItemsRunning;
        /// <summary>
        /// Manual-reset event, initially unset. It is set when the last thread goes idle or at
        /// shutdown, and reset whenever work is queued or a waiting thread wakes.
        /// </summary>
        protected ManualResetEvent allThreadsIdleEvent;
        protected Thread[] Threads;
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="numThreads"></param>
        public WorkerThreadPool(int numThreads)
            : this(numThreads, DEFAULT_THREAD_POOL_NAME)
        {
        }

        protected string m_poolName = string.Empty;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="numThreads"></param>
		/// <param name="poolName"></param>
        public WorkerThreadPool(int numThreads, string poolName)
        {
            // A zero or negative thread count is rejected before any thread is created.
            if (numThreads < 1)
                throw new WorkerThreadPoolException("Invalid number of threads");

            m_isShuttingDown = false;
			m_poolName = poolName;

			WorkItemQueue = new System.Collections.Queue();

            allThreadsIdleEvent = new ManualResetEvent(false);
			
			numIdleThreads = 0;
			Threads = new Thread[numThreads];
			for (int i=0; i < Threads.Length; i++)
			{
                // SafeThreadStart converts implicitly to ThreadStart. With Ignore, an exception
                // that escapes ThreadProc ends only that thread, without a restart.
                Threads[i] = new Thread(new SafeThreadStart (new ThreadStart(ThreadProc), ThreadExceptionBehavior.Ignore));
				// With the default name, threads are named "WorkerThreadPool 0", "WorkerThreadPool
				// 1", and so on.
				Threads[i].Name = poolName + " " + i;
				// Background threads do not keep the process alive if ShutDown is never called.
				Threads[i].IsBackground = true;
				// Each thread starts at once and, finding the queue empty, waits in
				// DequeueUserWorkItem; once all of them wait, the idle event is set.
				Threads[i].Start();
			}
		}

        /// <summary>
        /// Gets name of worker thread.
        /// </summary>
        public string Name { get { return m_poolName; } }

		/// <summary>
		/// Gets number of work items running.
		/// </summary>
		public int NumWorkItemsRunning
		{
			get { return numItemsRunning; }
		}

		/// <summary>
		/// Gets number of totaal work items.
		/// </summary>
		internal int Count
		{
			// This is the number of threads, not of work items; EstimatedTimeToFinish divides by
			// it.
			get { return Threads.Length; }
		}

		/// <summary>
		/// Gets number of work items in queue.
		/// </summary>
		public int NumWorkItemsInQueue
		{
			get 
			{
				int result = 0;
				// Read under the queue lock, the same lock that enqueue and dequeue hold.
				Monitor.Enter(WorkItemQueue);
				try { result = WorkItemQueue.Count; }
				finally { Monitor.Exit (WorkItemQueue); }
				return result;
			}	
		}

        /// <summary>
        /// Wait for all the threads to compelete the given
        /// amount of work items - and be waiting for more.
        /// </summary>
        /// <returns></returns>
        public bool WaitForAllItems()
        {
            return WaitForAllItems(Timeout.Infinite);
        }

        /// <summary>
        /// Wait for all the threads to compelete the given
        /// amount of work items - and be waiting for more.
        /// </summary>
        /// <param name="millisecondsTimeout"></param>
        /// <returns></returns>
        public bool WaitForAllItems(int millisecondsTimeout)
        {
            if (m_isShuttingDown)
                throw new WorkerThreadPoolException("WaitForAllItems() - Pool is shutting down");

            // Returns false if the timeout passes before every thread is idle on an empty queue;
            // Timeout.Infinite waits without limit.
            bool bRet = allThreadsIdleEvent.WaitOne(millisecondsTimeout, false);
            
            // ShutDown sets the event when it finishes, so a caller blocked here wakes and gets
            // this exception instead of a result.
            if (m_isShuttingDown)
                throw new WorkerThreadPoolException("WaitForAllItems() - Pool has been shut down");

            return bRet;
        }

        /// <summary>
        /// Stop all threads.  Any remaining work items in the queue are ignored.
        /// </summary>
        /// <param name="millisecondsTimeout"> amount of time to wait for threads to shutdown gracefully</param>
        /// <returns></returns>
        public bool ShutDown(int millisecondsTimeout)
        {            
            bool bRet = true;
            
            // The lock makes the check-and-set of the flag atomic across concurrent ShutDown
            // calls; the second caller throws.
            lock (this)
            {
                if (m_isShuttingDown)
                    throw new WorkerThreadPoolException("ShutDown() - Pool is already shutting down");

                m_isShuttingDown = true;
                Monitor.Enter (WorkItemQueue);
                try
                {
                    // Wakes every thread blocked in Monitor.Wait. Each one rechecks the flag,
                    // leaves DequeueUserWorkItem and then the loop in ThreadProc.
                    Monitor.PulseAll (WorkItemQueue);
                }
                finally
                {
                    Monitor.Exit (WorkItemQueue);
                }
                
                // Wait on each thread for a short time (WaitTime).                        
                for (int i = 0; i < Threads.Length; i++)
                {
                    // Each thread gets the full timeout, so the worst case is the thread count
                    // times the timeout: 4 threads at 2000 ms can take 8 s. A thread still inside
                    // its callback makes the result false.
                    if (!Threads[i].Join(millisecondsTimeout))
                        bRet = false;
                }
            }

            // Releases any WaitForAllItems callers, which then see the flag and throw.
            allThreadsIdleEvent.Set();

            return bRet;
        }        

        /// <summary>
        /// Queue a work item.
        /// </summary>
        /// <param name="callback"></param>
        /// <exception cref="WorkerThreadPoolException">If the thread is shutting down.</exception>
        public void QueueUserWorkItem(WaitCallback callback)
        {
            QueueUserWorkItem(callback, null);
        }
		        
		/// <summary>
		/// Queue a user work item.
		/// </summary>
		/// <param name="callback"></param>
		/// <param name="data"></param>
        public void QueueUserWorkItem(WaitCallback callback, object data)
		{						
            // Checked before the lock is taken; once ShutDown has set the flag, new work is
            // refused with an exception.
            if (m_isShuttingDown)
                throw new WorkerThreadPoolException("QueueUserWorkItem() - pool is shutting down");

            // The item records the caller's current culture and the creation time used for the
            // queue-wait metric.
            WorkerThreadWorkItem workItem = new WorkerThreadWorkItem(callback, data);						
			Monitor.Enter(WorkItemQueue);
			
			try
			{
				WorkItemQueue.Enqueue (workItem);
                // Pending work means the pool is not idle, so WaitForAllItems callers keep
                // blocking.
                allThreadsIdleEvent.Reset();
				// Pulse wakes at most one waiting thread, which is enough for one item.
				Monitor.Pulse (WorkItemQueue);
			}
			finally
			{
				Monitor.Exit (WorkItemQueue);
			}

            // Logged after the lock is released; NumWorkItemsInQueue takes the lock again to read
            // the count.
            if (_tracer.IsDebugEnabled)
            {
                // A static method has no target, hence the word "static" in the log.
                object target = callback.Target;
                _tracer.Debug("QueueUserWorkItem() - Queued Thread Pool Work Item: " +
                                                        "pool={0}, " +
                                                        "callback={1}.{2}, " +
                                                        "running={3}, " +
                                                        "queued={4}",
                                                        m_poolName,
                                                        target == null ? "static" : target.GetType().ToString(),
                                                        callback.Method.Name,
                                                        NumWorkItemsRunning,
                                                        NumWorkItemsInQueue);
            }
		}

		/// <summary>
		/// Dequeque a work item.
		/// </summary>
		/// <returns></returns>
		protected WorkerThreadWorkItem DequeueUserWorkItem()
		{			
			WorkerThreadWorkItem workerThreadWorkItem = null;

			Monitor.Enter(WorkItemQueue);

			try
			{

                // This is a loop rather than a single Wait, because another thread may take the
                // item first after a Pulse; shutdown also ends the wait.
                while (WorkItemQueue.Count < 1 && ! m_isShuttingDown)
				{
                    numIdleThreads++;                       
                    // When the last thread becomes idle with nothing queued, the whole pool is
                    // idle and WaitForAllItems is released.
                    if (numIdleThreads == Threads.Length) 
                    {                        
                        allThreadsIdleEvent.Set();                        
                    }
					// Wait releases the queue lock while blocked and reacquires it before
					// returning.
					Monitor.Wait (WorkItemQueue);
                    numIdleThreads--;
                    // A woken thread is about to take work, so the pool is no longer idle.
                    allThreadsIdleEvent.Reset();
				}

				// During shutdown the queue may be empty, giving null; ThreadProc skips null and
				// then sees the flag.
				if (WorkItemQueue.Count > 0)		
					workerThreadWorkItem = WorkItemQueue.Dequeue () as WorkerThreadWorkItem;
			}
			finally
			{
				Monitor.Exit(WorkItemQueue);
			}
			
			return workerThreadWorkItem;
		}

        /// <summary>
        /// Queue indicates if the thread pool is shutting down.
        /// </summary>
        public static bool IsShuttingDown
        {
            get
            {                
                // The lookup is per thread. On a pool thread it finds that thread's pool; on any
                // other thread the slot is empty and the result is false.
                WorkerThreadPool workerThreadPool = Thread.GetData(Thread.GetNamedDataSlot(WORKER_THREAD_POOL_SLOT_NAME)) as WorkerThreadPool;

                if (workerThreadPool == null)
                    return false;                    // Not an error - program may be initializing...
                
                return workerThreadPool.m_isShuttingDown;              
            }
        }

        /// <summary>
        /// Gets value indicating my thread pool.
        /// </summary>
        public bool IsMyThreadPool 
        { 
            // True only when called from one of this pool's own threads.
            get { return ((Thread.GetData(Thread.GetNamedDataSlot(WORKER_THREAD_POOL_SLOT_NAME)) as WorkerThreadPool) == this); } 
        }

        /// <summary>
        /// Gets value indicating the underlying pool.
        /// </summary>
        public WorkerThreadPool UnderlyingPool
        {
            get { return this; }
        }

        /// <summary>
        /// Main processing loop for threads.
        /// </summary>
        protected void ThreadProc()
		{
			try
            {
                // Runs before any work item, so IsShuttingDown and IsMyThreadPool give answers
                // from inside callbacks.
                Thread.SetData(Thread.GetNamedDataSlot(WORKER_THREAD_POOL_SLOT_NAME), this);    // Store ref to threadpool for later use...

                while (!m_isShuttingDown)
				{
					WorkerThreadWorkItem workerThreadWorkItem = DequeueUserWorkItem();
					if( workerThreadWorkItem != null )
					{
                        // Counted as running before the debug log, so the logged running figure
                        // includes this item.
                        System.Threading.Interlocked.Increment(ref numItemsRunning);

						if (_tracer.IsDebugEnabled)
						{
							_tracer.Debug("ThreadProc() - Starting Thread Pool Work Item: " +
								"pool={0}, " +
								"callback={1}, " +
								"running={2}, " +
								"queued={3}",
								m_poolName,
								workerThreadWorkItem.CallbackName,
								NumWorkItemsRunning,
								NumWorkItemsInQueue);
						}

						try
						{
							// Execute sets the culture and the timestamps. An exception from the
							// callback is logged, and the thread goes on to the next item.
							workerThreadWorkItem.Execute();
						} 
						catch (Exception ex)
						{
							_tracer.Warning("ThreadProc() - Thread pool work item threw exception", ex);
						}

                        // Runs even when the callback threw.
                        RecordMetrics( workerThreadWorkItem );

						// Decremented after the metrics are recorded, so a thrown callback still
						// leaves the running count balanced.
						System.Threading.Interlocked.Decrement(ref numItemsRunning);
						
						if (_tracer.IsDebugEnabled)
						{
							_tracer.Debug("ThreadProc() - Completed Thread Pool Work Item: " +
								"pool={0}, " +
								"callback={1}, " +
								"running={2}, " +
								"queued={3}",
								m_poolName,
								workerThreadWorkItem.CallbackName,
								NumWorkItemsRunning,
								NumWorkItemsInQueue);
						}
					}
				}
			}
			catch(ThreadAbortException) 
			{
				// Cancels the abort so the thread leaves ThreadProc normally instead of having the
				// abort propagate.
				Thread.ResetAbort();
			}
            catch (Exception ex)
            {
                // This error is logged only when debug tracing is enabled.
                if (_tracer.IsDebugEnabled)
                    _tracer.Error("ThreadProc() - ThreadProc threw an unhandled exception. pool={0}", this.Name, ex);
            }
		}

        private void RecordMetrics(WorkerThreadWorkItem item)
        {
            try
            {
                // On reaching ulong.MaxValue the sample count restarts at 1, so the existing
                // averages then carry the weight of a single sample.
                if (samples == ulong.MaxValue)
                    samples = 1;

                ulong tempSamples = samples + 1;

                // Running mean: new = (old × n + x) / (n + 1). For example, an average of 10 over
                // 3 samples plus a new 30 ms gives (30 + 30) / 4 = 15.
                averageProcessingTime = ((averageProcessingTime * (double)samples) + item.ExecutionTime.TotalMilliseconds) / (double)tempSamples;

                averageQueueWait = ((averageQueueWait * (double)samples) + item.QueueTime.TotalMilliseconds) / (double)tempSamples;

                averageTotalTime = ((averageTotalTime * (double)samples) + item.TotalTime.TotalMilliseconds) / (double)tempSamples;

                samples = tempSamples;
            }
            catch (Exception)
            {
                // Never fails
            }
        }

        /// <summary>
        /// All three averages are in milliseconds and stay zero until the first item completes.
        /// </summary>
        private double averageQueueWait = 0;
        public double AverageProcessingTime
        {
            get 
            {
                return this.averageProcessingTime;
            }            
        }

        public double AverageQueueWait
        {
            get
            {
                return this.averageQueueWait;
            }
        }

        public double AverageTotalTime
        {
            get
            {
                return this.averageTotalTime;
            }
        }

        public double EstimatedTimeToFinish
        {
            get
            {
                // For example, 6 queued plus 2 running on 4 threads, with an average total time of
                // 500 ms, gives 8 / 4 × 500 = 1000 ms.
                double result = (((double)this.NumWorkItemsInQueue + (double)this.NumWorkItemsRunning) / (double)this.Count) * this.averageTotalTime;
                // A positive estimate is raised to at least one average item time. One item on 4
                // threads gives 125 ms, which is raised to 500 ms; with no work or no samples the
                // estimate stays 0.
                if (result > 0)
                {
                    // WaitForAttempts should atleast input 1 averageTotalTime
                    result = Math.Max(result, this.averageTotalTime);
                }
                return result;
            }
        }

        private double averageProcessingTime = 0;
        private double averageTotalTime = 0;
        private ulong samples = 0;

        /// <summary>
        /// Class encapsulates a single workitem.
        /// </summary>
        protected class WorkerThreadWorkItem
        {
            protected WaitCallback callback;
            protected object       data;
            /// <summary>
            /// Culture of the thread that queued the item, reapplied on the worker thread before
            /// the callback runs.
            /// </summary>
            protected System.Globalization.CultureInfo culture;
            private DateTime creationTime;
            private DateTime startExecutionTime;
            private DateTime finishExecutionTime; 
            
            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="callback"></param>
            /// <param name="data"></param>
            public WorkerThreadWorkItem (WaitCallback callback, object data)
            {
                this.callback = callback;
                this.data     = data;
                this.culture  = Thread.CurrentThread.CurrentCulture;
                this.creationTime = DateTime.Now;
            }

            /// <summary>
            /// Gets calback name.
            /// </summary>
            public string CallbackName
            {
                get 
                {
                    // Yields "TypeName.Method" for an instance callback and only the method name
                    // for a static one.
                    string callbackName = callback.Method.Name;
                    if (callback.Target != null)
                    {
                        callbackName = callback.Target.GetType().Name + "." + callbackName;
                    }
                    return callbackName;
                }
            }

            /// <summary>
            /// Execute work item.
            /// </summary>
            public void Execute ()
            {
                // Assigned before every callback, so each item runs under its queuing thread's
                // culture whatever the previous item left set.
                Thread.CurrentThread.CurrentCulture = culture;
                this.startExecutionTime = DateTime.Now;
                callback (data);
                this.finishExecutionTime = DateTime.Now;
            }

            /// <summary>
            /// Gets execution time.
            /// </summary>
            public TimeSpan ExecutionTime
            {
                get { return this.finishExecutionTime - this.startExecutionTime; }
            }

            /// <summary>
            /// Get queue time on task.
            /// </summary>
            public TimeSpan QueueTime
            {
                // Time from queuing to the start of execution, measured with the local
                // DateTime.Now.
                get { return this.startExecutionTime - this.creationTime; }
            }

            /// <summary>
            /// Gets total time on worker thread.
            /// </summary>
            public TimeSpan TotalTime
            {
                // Equals the queue wait plus the execution time.
                get { return this.finishExecutionTime - this.creationTime; }
            }            
        }

        private static ITracer _tracer = InstrumentationFactory.CreateTracer(typeof(WorkerThreadPool));
        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);

        }

        /// <summary>
        /// The finalizer passes false, so it neither shuts the pool down nor closes the event.
        /// </summary>
        ~WorkerThreadPool()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Shuts down only if nobody has yet. Each thread gets up to 2000 ms, and any
                // exception from ShutDown is discarded.
                if (!m_isShuttingDown)
                {
                    try
                    {
                        ShutDown(2000);
                    }
                    catch (Exception)
                    {
                    }
                }

                if (this.allThreadsIdleEvent != null)
                {
                    // Closing releases the event's handle.
                    this.allThreadsIdleEvent.Close();
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Thrown for an invalid thread count and for calls made while the pool is shutting down.
    /// </summary>
    [Serializable]
    public class WorkerThreadPoolException : Exception
	{
		#region Constructors
		public WorkerThreadPoolException ()
		{			
		}

		public WorkerThreadPoolException (string msg) : base (msg)
		{			
		}

		public WorkerThreadPoolException (string msg, Exception inner) : base (msg, inner)
		{			
		}

		protected WorkerThreadPoolException (SerializationInfo info, StreamingContext context) : base (info, context)
		{			
		}
		#endregion Constructors
	}

    /// <summary>
    /// Adds no behaviour of its own; both arguments go straight to the base constructor.
    /// </summary>
    public class PerformanceWorkerThreadPool : WorkerThreadPool
    {
        public PerformanceWorkerThreadPool(int numThreads, string poolName)
            : base(numThreads, poolName)
        {
        }
    }
}
