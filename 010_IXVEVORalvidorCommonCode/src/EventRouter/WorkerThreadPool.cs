using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.Serialization;
using System.Threading;
using IXVEVO.Ralvidor.Common.Diagnostic;


namespace IXVEVO.Ralvidor.Common.Code.EventRouter {
    ///<summary> A collection of worker threads sharing a work item queue.  Since the number of threads
    ///          is fixed but the work item queue is variable sized, to improve performance we only lock the
    ///          work item queue when necessary and race for pool.
    ///</summary>
    public class WorkerThreadPool : IThreadPool, IDisposable {
        /// <summary> 
        /// Whether the pool is shutting down.
        /// </summary> 
        private bool isWorkerThreadPoolShuttingDown = false;
        
        /// <summary> 
        /// The slot under which the pool is stored in the thread. 
        /// </summary> 
        protected const string WorkerThreadPoolSlotName = "WorkerThreadPool";
      
        /// <summary>
        /// Configuration name for worker thread pool.
        /// </summary> 
        protected const string WorkerThreadPoolConfigName = "WorkerThreadPool";

        /// <summary>
        /// Default value for thread pool name.
        /// </summary> 
        protected const string DefaultThreadPoolName = "WorkerThreadPool";

        /// <summary>
        /// The queue of work items. Although we have a fixed number of threads, we can create a variable number of work items so
        /// we have the queue.
        /// </summary> 
        private readonly Queue workItemQueue;

        /// <summary> 
        /// Count of the number of items currently being processed. 
        /// </summary> 
        private int itemsRunningCount;
        /// <summary> 
        /// Stores a state of how many idle thread waiters we have had in our history. 
        /// </summary> 
        protected int IdleThreadsCount { get; set; }
        /// <summary> 
        /// The event which will notify any listeners when all the threads are idle.
        /// </summary> 
        protected ManualResetEvent AllThreadsIdleEvent { get; set; }
        /// <summary>
        /// The collection of worker threads that are managed by this object.
        /// </summary> 
        private Thread[] threads;

        // metrics

        private double averageQueueWait;
        private double averageProcessingTime;
        private double averageTotalTime;
        private ulong samples;
                
        /// <summary>
        /// Gets the worker thread pool threads.
        /// </summary> 
        /// <returns>The threads of the underlying pool.</returns> 
        protected Thread[] GetThreads() {
            return threads;
        }

        /// <summary> 
        /// The thread pool name that gets passed in the constructor.
        /// </summary> 
        protected string PoolName {
            get { return this.poolName; }
            set { this.poolName = value; } 
        }

        ///<summary> Creates a new WorkerThreadPool instance with <paramref name="threadsCount"/> threads.
        /// <para> The worker threads are started immediately on this constructor's thread.</para>
        /// 
        /// <para> A tacit assumption is made regarding the consistency of the work item object data. 
        ///        Specifically, the pool will ensure that the data object will only be 
        ///        manipulated in a thread-safe manner, so if any other objects have 
        ///        access to this same data object, they must be synchronized appropriately.</para>
        ///</summary>
        ///<param name="threadsCount">maximum number of threads for pool</param>
        public WorkerThreadPool(int threadsCount) : this(threadsCount, "WorkerThreadPool") { }

        private string poolName = string.Empty;

        /// <summary> A collection of worker threads sharing a queue
        ///           that feeds them data to perform an action on.
        /// </summary>
        /// <param name="threadsCount">Maximum number of threads in the pool.</param>
        /// <param name="poolName"> A friendly string name for the pool to identify itself as.</param>
        /// <exception cref="WorkerThreadPoolException">When number of threads is zero (0)</exception>
        public WorkerThreadPool(int threadsCount, string poolName) {
            // This rejects zero and negative counts. EstimatedTimeToFinish divides by the thread
            // count.
            if (threadsCount < 1) {
                throw new WorkerThreadPoolException("Invalid number of threads");
            }
            this.isWorkerThreadPoolShuttingDown = false;
            this.PoolName = poolName;

            // initialize queue
            this.workItemQueue = new Queue();

            this.AllThreadsIdleEvent = new ManualResetEvent(false);
            this.IdleThreadsCount = 0;

            // Queue the max threads
            this.threads = new Thread[threadsCount];
            for (int i = 0; i < threads.Length; i++) {
                // starts all the threads for us. 
                threads[i] = new Thread(new SafeThreadStart(new ThreadStart(this.ThreadProcedure), ThreadExceptionBehavior.Ignore));
                // The thread names take the form "name index", for example "WorkerThreadPool 0".
                threads[i].Name = poolName + " " + i;


                // mark threads for background cleanup
                threads[i].IsBackground = true;
                // start the thread
                threads[i].Start();
            }

            Tracer.DebugMsg("Thread count={0}", null, this.Count);
        }

        /// <summary>
        /// Gets the name of the thread pool. Part of IThreadPool.
        /// </summary>
        public string Name {
            get { return PoolName; }
        }

        /// <summary>
        /// Gets the number of work items currently being processed by the pool.
        /// </summary>
        public int WorkItemsRunningCount {
            get { return itemsRunningCount; }
        }

        /// <summary>
        /// Gets the count of threads in the pool.
        /// </summary>
        internal int Count {
            // This is the number of threads, not work items.
            get { return GetThreads().Length; }
        }

        /// <summary> 
        /// Gets the number of queued work items.
        /// </summary>
        public int WorkItemsInQueueCount {
            // Queue is not synchronised on its own, so the count is read under the same lock the
            // workers use.
            get {
                int queuedWorkItems = 0;
                try {
                    Monitor.Enter(this.workItemQueue);
                    queuedWorkItems = this.workItemQueue.Count;
                }
                finally {
                    Monitor.Exit(this.workItemQueue);
                }
                return queuedWorkItems;
            }
        }

        /// <summary>
        /// Waits until all the work items queued onto the pool have finished processing and become idle.
        /// </summary>
        /// <returns>True if all the threads went idle by the timeout.</returns> 
        public bool WaitForAllItems() {
            return this.WaitForAllItems(Timeout.Infinite);
        }

        /// <summary>
        /// Waits until all the work items queued onto the pool have finished processing and become idle.
        /// </summary> 
        /// <param name="millisecondsTimeout">The amount of time in milliseconds to wait for 
        /// a thread to go idle before timing out.</param>
        /// <returns>True if all the threads went idle by the timeout.</returns>
        /// <exception cref="WorkerThreadPoolException">Pool is shutting down.</exception> 
        public bool WaitForAllItems(int millisecondsTimeout) {
            if (this.isWorkerThreadPoolShuttingDown) {
                throw new WorkerThreadPoolException("Pool is shutting down");
            }
            // This returns false when the timeout passes first. Timeout.Infinite (-1) waits
            // without limit.
            bool result = this.AllThreadsIdleEvent.WaitOne(millisecondsTimeout, false);

            // This is checked again after the wait, because Shutdown sets the idle event to
            // release waiters and that wake-up must not be reported as all items finished.
            if (this.isWorkerThreadPoolShuttingDown) {
                throw new WorkerThreadPoolException("Pool has been shut down");
            }

            return result;
        }

        /// <summary>
        /// Closes the queue and stops all the threads.
        /// </summary>
        /// <param name="millisecondsTimeout">The amount of time in milliseconds to wait for 
        /// a thread to complete and close before timing out.</param>
        /// <returns>True if all the threads closed within the timeout.</returns>
        /// <exception cref="WorkerThreadPoolException">When calling multiple shutdowns on a thread pool.</exception>
        public bool Shutdown(int millisecondsTimeout) {
            bool result = true;
            // This serialises concurrent Shutdown calls. The second caller finds the flag already
            // set and throws.
            lock (this) 
            {
                // check to see if this has already been done
                if (this.isWorkerThreadPoolShuttingDown) {
                    throw new WorkerThreadPoolException("Pool is already shutting down");
                }

                // set this to close threads
                this.isWorkerThreadPoolShuttingDown = true;

                try {
                    // get lock
                    Monitor.Enter(this.workItemQueue);

                    // wake all threads
                    Monitor.PulseAll(this.workItemQueue);
                }
                finally {
                    // unlock
                    Monitor.Exit(this.workItemQueue);
                }

                // Each join gets the full timeout, so the total wait can reach threads times
                // timeout. For example, 4 threads with 1000 ms can take up to 4000 ms.
                for (int i = 0; i < GetThreads().Length; i++) {
                    // wait until we're done
                    bool status = GetThreads()[i].Join(millisecondsTimeout);

                    if (!status) {
                        // some thread didn't shutdown within the specified timeout
                        result = false;
                        Tracer.DebugMsg("Thread did not shutdown within milliseconds={0}", null, millisecondsTimeout);
                    } else {
                        Tracer.DebugMsg("Thread successfully shutdown within milliseconds={0}", null, millisecondsTimeout);
                    }
                }
            }
            // mark finished
            this.AllThreadsIdleEvent.Set();

            return result;
        }


        ///<summary>
        /// Enqueues an WorkItem and assigns it to the first available thread
        ///</summary>
        ///<param name="callback">the method with callback format</param>
        public void QueueUserWorkItem(WaitCallback callback) {
            QueueUserWorkItem(callback, null);
        }


        ///<summary>
        /// Eneques an WorkItem and assigns it to the first available thread. 
        /// Use the other overload if you want to have the WaitCallback auto-set the target object to 
        /// work with.
        ///</summary>
        ///<param name="callback">the method with callback format</param>  
        ///<param name="data">the data to pass to the method</param>
        /// <exception cref="WorkerThreadPoolException">When pool is shutting down and future calls to queue will not succeed.</exception>
        public void QueueUserWorkItem(WaitCallback callback, object data)
        {
		if (isWorkerThreadPoolShuttingDown) {
                throw new WorkerThreadPoolException("pool is shutting down");
            }

            WorkerThreadWorkItem item = new WorkerThreadWorkItem(callback, data);
            try {
                // get lock
                Monitor.Enter(this.workItemQueue);

                // enqueue
                this.workItemQueue.Enqueue(item);

                // mark
                this.AllThreadsIdleEvent.Reset();

                // Wake up one thread to handle new item
                Monitor.Pulse(this.workItemQueue);
            } finally {
                // release lock
                Monitor.Exit(this.workItemQueue);
            }

            // Tracer test
            if (Tracer.IsDebugEnabled) {
                object target = callback.Target;
                Tracer.DebugMsg("Queued Thread Pool Work Item: pool={0}, callback={1}.{2}, running={3}, queued={4}",
                                null,
                                PoolName,
                                target == null ? "static" : target.GetType().ToString(), callback.Method.Name,
                                this.WorkItemsRunningCount, this.WorkItemsInQueueCount);
            }
        }

        ///<summary>
        /// This is an internal method used by the worker threads to get data from the queue.
        /// It will wait forever until it gets data, which means the thread can go into
        /// sleep mode.
        ///</summary>
        ///<returns>data object</returns>
        protected WorkerThreadWorkItem DequeueUserWorkItem() {
            // data to return
            WorkerThreadWorkItem workItem = null;

            try {
                // get lock
                Monitor.Enter(this.workItemQueue);

                // need to wait for data?
                while (this.workItemQueue.Count < 1 && !isWorkerThreadPoolShuttingDown) {
                    IdleThreadsCount++;

                    // Only the last thread to go idle sets the event. A thread finishes its item
                    // before it comes back here, so when every thread is waiting and the queue is
                    // empty no item is running.
                    if (IdleThreadsCount == GetThreads().Length) {
                        AllThreadsIdleEvent.Set();
                    }

                    // wait for something to change on the queue
                    Monitor.Wait(this.workItemQueue);

                    IdleThreadsCount--;
                    // A woken thread is about to take an item or leave for shutdown, so the pool
                    // is no longer all idle. Shutdown sets the event again once the threads have
                    // been joined.
                    AllThreadsIdleEvent.Reset();
                }

                // got something?
                if (this.workItemQueue.Count > 0) {
                    // take from queue
                    workItem = (WorkerThreadWorkItem) this.workItemQueue.Dequeue();
                }
            } finally {
                // release lock
                Monitor.Exit(this.workItemQueue);
            }

            // success or failure, if it is null, we're shutting down
            return workItem;
        }


        /// <summary>
        /// Gets whether the thread pool is shutting down.
        /// </summary> 
        public static bool IsShuttingDown {
            // On a thread that is not a pool thread the slot holds no pool, so this returns false.
            get {
                // get data
                object data = Thread.GetData(Thread.GetNamedDataSlot(WorkerThreadPoolSlotName));
                
                // make sure if not null that it's a worker thread pool
                return (data is WorkerThreadPool) ? ((WorkerThreadPool)data).isWorkerThreadPoolShuttingDown : false;
            }
        }

        /// <summary>
        /// Gets whether this underlyng pool is currently on this thread.
        /// </summary> 
        public bool IsMyThreadPool {
            get {
                // get data
                object data = Thread.GetData(Thread.GetNamedDataSlot(WorkerThreadPoolSlotName));

                // make sure if not null that it's a worker thread pool
                return (data is WorkerThreadPool) ? (((WorkerThreadPool)data) == this) : false;
            }
        }

        /// <summary>
        /// Gets the underlying thread pool, which is this instance.
        /// </summary>
        public WorkerThreadPool UnderlyingPool {
            get {
                return this;
            }
        }

        /// <summary>
        /// This is the thread procedure that runs and performs the task it is queued to do.
        /// </summary>
        protected void ThreadProcedure() {
            try {
                // tag this as a worker thread
                Thread.SetData(Thread.GetNamedDataSlot(WorkerThreadPoolSlotName), this);

                // The flag is checked only between items, so items still queued at shutdown are
                // not run once each thread finishes its current one.
                while (!isWorkerThreadPoolShuttingDown) {
                    // get data to process
                    WorkerThreadWorkItem workItem = DequeueUserWorkItem();

                    if (workItem != null) {
                        // increment count of items we're running
                        Interlocked.Increment(ref itemsRunningCount);

                        // Tracing
                        if (Tracer.IsDebugEnabled) {
                            Tracer.DebugMsg("Starting Thread Pool Work Item: pool={0}, callback={1}, running={2}, queued={3}",
                                            null,
                                            PoolName,
                                            workItem.CallbackName,
                                            WorkItemsRunningCount, WorkItemsInQueueCount);
                        }

                        // try to execute
                        try {
                            // run
                            workItem.Execute();
                        } catch (ThreadAbortException) {
                            // The CLR will automatically propogate ThreadAbortException.
                            Tracer.InfoMsg("Thread pool work item aborted.");
                        } catch (Exception ex) {
                            Tracer.WarningMsg("Thread pool work item threw exception", ex);
                        }

                        // metrics
                        this.RecordMetrics(workItem);

                        // decrement count of items we're running
                        Interlocked.Decrement(ref itemsRunningCount);

                        // Tracing
                        if (Tracer.IsDebugEnabled) {
                            Tracer.DebugMsg("Completed Thread Pool Work Item: pool={0}, callback={1}, running={2}, queued={3}",
                                            null,
                                            PoolName,
                                            workItem.CallbackName,
                                            WorkItemsRunningCount, WorkItemsInQueueCount);
                        }
                    }
                }
            } catch (ThreadAbortException) {
                // eat the exception
                Thread.ResetAbort();
            } catch (Exception ex) {
                // this thread is dead!
                if (Tracer.IsDebugEnabled) {
                    Tracer.ErrorMsg("ThreadProcedure threw an unhandled exception. pool={0}", ex, PoolName);
                }
            }
        }

        private void RecordMetrics(WorkerThreadWorkItem item) {
            // record timing
            try {
                // recycle counter (this should never happen unless it is a really busy code...
                if (this.samples == ulong.MaxValue) {
                    this.samples = 1;
                }

                // update average (might want to make thread safe?
                ulong taskCount = this.samples + 1;

                // This is a running mean: new = (old * n + x) / (n + 1). For example, an average
                // of 10 over 3 samples plus a new 30 gives (30 + 30) / 4 = 15.
                this.averageProcessingTime = ((this.averageProcessingTime * this.samples) + item.ExecutionTime.TotalMilliseconds)/taskCount;
                this.averageQueueWait = ((this.averageQueueWait * this.samples) + item.QueueTime.TotalMilliseconds)/taskCount;
                this.averageTotalTime = ((this.averageTotalTime * this.samples) + item.TotalTime.TotalMilliseconds)/taskCount;

                this.samples = taskCount;
            } catch (Exception ex) {
                Tracer.WarningMsg("Record metrics exception",ex);
            }
        }

        /// <summary>
        /// Gets the avgerage processing time of work items running on this pool.
        /// </summary>
        public double AverageProcessingTime {
            get { return averageProcessingTime; }
        }

		/// <summary>
        /// Gets the avgerage queue wait time of work items running on this pool.
        /// </summary>
        public double AverageQueueWait {
            get { return averageQueueWait; }
        }

        /// <summary>
        /// Gets the avgerage total time in this pool of work items running on this pool.
        /// </summary>
        public double AverageTotalTime {
            get { return averageTotalTime; }
        }

        /// <summary>
        /// Gets the estimated time to finish all work items already in the pool based upon
        /// the current queue, the current items running, and the average total time per work item.
        /// </summary>
        public double EstimatedTimeToFinish {
            get { 
                // Count is at least 1 because the constructor rejects fewer threads. For example,
                // 6 queued plus 2 running on 4 threads with a 50 ms average gives 8 / 4 * 50 = 100
                // ms.
                double ett = (Convert.ToDouble(this.WorkItemsInQueueCount + this.WorkItemsRunningCount)/(double)this.Count)*this.averageTotalTime;  

                // underflow?
                if (ett > 0d) 
                {
                    // A positive estimate is never below one average item. For example, 1 item on
                    // 4 threads gives 12.5 ms, which is raised to 50. With no items or no samples
                    // the result stays 0.
                    ett = Math.Max(ett, this.averageTotalTime);
                }
                return ett;
            }
        }
        #region protected class

        /// <summary>
        /// Class which encapsulates work item data
        /// </summary>
        protected class WorkerThreadWorkItem {
            #region private members
            private readonly WaitCallback waitCallback; // the callback to be invoked by the thread
            private readonly object data;               // the data to be passed to the callback
            private readonly CultureInfo culture;
            private readonly DateTime creationTime;
            private DateTime startExecutionTime;
            private DateTime finishExecutionTime;
            #endregion

            #region protected members
            protected WaitCallback Callback {
                get { return this.waitCallback; }
            }

            protected object Data {
                get { return this.data; }
            }

            protected CultureInfo Culture {
                get { return this.culture; }
            }
            #endregion

            #region public methods
            public WorkerThreadWorkItem(WaitCallback callback, object data) {
                this.waitCallback = callback;
                this.data = data;
                // The culture is captured on the queuing thread at creation time, so Execute can
                // apply it on the worker thread.
                this.culture = Thread.CurrentThread.CurrentCulture;
                this.creationTime = DateTime.Now;
            }



            /// <summary>
            /// the name that this task should be called as when debugging
            /// </summary>
            public string CallbackName {
                get {
                    // This gives "Type.Method" for instance callbacks and the bare method name for
                    // static ones.
                    string name = this.Callback.Method.Name;
                    if (this.Callback.Target != null) {
                        name = this.Callback.Target.GetType().Name + "." + name;
                    }

                    return name;
                }

            }

            /// <summary>
            /// This executes the callback and pass the data param to it.
            /// </summary>
            public void Execute() {
                // The culture is not restored afterwards. Each item sets its own culture before
                // running.
                Thread.CurrentThread.CurrentCulture = Culture;
                this.startExecutionTime = DateTime.Now;
                try {
                    this.Callback(this.Data);
                } finally {
                    this.finishExecutionTime = DateTime.Now;
                }
            }

            /// <summary>
            /// the amount of time the item took to execute
            /// </summary>
            public TimeSpan ExecutionTime {
                get { return this.finishExecutionTime - this.startExecutionTime; }
            }

            /// <summary>
            /// the amount of time the item spent waiting in the queue
            /// </summary> 
            public TimeSpan QueueTime {
                // This is measured from creation, not from enqueue, so it covers the whole wait
                // for a free thread. TotalTime is QueueTime plus ExecutionTime.
                get { return this.startExecutionTime - this.creationTime; }
            }

            /// <summary>
            /// the amount of total time the item spent starting and finishing
            /// </summary>
            public TimeSpan TotalTime {
                get { return this.finishExecutionTime - this.creationTime; }
            }
            #endregion
        }
        #endregion protected class

        /// <summary>
        /// Closes the thread pool.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Shutdown the thread pool if the user forgot to during classic destruction.
        /// </summary>
        /// <remarks>
        ///     This is a destructor, which is translated as 
        ///     protected override void Finalize() {
        ///          try {
        ///              // cleanup statements
        ///          }
        ///          finally {
        ///              base.Finalize();
        ///          }
        ///     }
        /// </remarks>
        ~WorkerThreadPool() {
            // With disposing false nothing is shut down or closed.
            Dispose(false);
        }

        // dispose of managed, unmanaged resources
        protected virtual void Dispose(bool disposing) {
            // if this is called by us (managed) versus the garbage collector, shutdown the pool if the user didn't earlier
            if (disposing) { 
                // Shutdown is attempted only once. An exception from it, such as a shutdown begun
                // on another thread in the meantime, is traced and not rethrown.
                if (!this.isWorkerThreadPoolShuttingDown) {
                    try {
                        Tracer.DebugMsg("Dispose");
                        this.Shutdown(1000);
                    } catch (Exception dex) {
                        Tracer.WarningMsg("Dispose exception", dex);
                    }
                }

                // close out managed resources here
                // but mindful this dispose might become dispose all as the shutdown may dispose threads
                if (this.AllThreadsIdleEvent != null) {
                    // The event is closed after Shutdown has set it, so waiters have been released
                    // first.
                    this.AllThreadsIdleEvent.Close();
                }
            }
        }

        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(WorkerThreadPool));
    }


    /// <summary>
    /// Custom exception class for WorkerThreadPool
    ///</summary>
    [Serializable][ExcludeFromCodeCoverage]
    public class WorkerThreadPoolException : Exception {
        /// <summary>
        /// Instantiates a new instance of WorkerThreadPoolException
        /// </summary>
        public WorkerThreadPoolException() { }

        /// <summary>
        /// Instantiates a new instance of WorkerThreadPoolException
        /// </summary>
        public WorkerThreadPoolException(string msg)
            : base(msg) { }

        /// <summary>
        /// Instantiates a new instance of WorkerThreadPoolException
        /// </summary>
        public WorkerThreadPoolException(string msg, Exception inner)
            : base(msg, inner) { }

        /// <summary>
        /// Instantiates a new instance of WorkerThreadPoolException
        /// </summary>
        protected WorkerThreadPoolException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) { }
    }
}
