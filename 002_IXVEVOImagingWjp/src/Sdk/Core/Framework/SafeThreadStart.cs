/*
 * Wraps a ThreadStart so that exceptions escaping the thread body are handled according to a
 * ThreadExceptionBehavior. SafeThreadStart converts implicitly to a ThreadStart delegate that runs
 * SafeInvoke. SafeInvoke calls the wrapped delegate through InvokeThreadMethod inside a loop. When
 * an exception occurs, the loop ends quietly, rethrows, or restarts the body, with restarts
 * limited per time window by counters held in each instance.
 */
using System;
using System.Threading;

namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
	public abstract class SafeThreadStartBase
	{		
		protected SafeThreadStartBase (ThreadExceptionBehavior behavior)
		{
            this.behavior = behavior;
		}

		protected void SafeInvoke()
		{				
			for (;;)
			{
		        try
		        {
                    InvokeThreadMethod();
                    break;                
                }
                catch (ThreadAbortException)
                {
                    // This would only happen if something bad happened during shutdown (eg,
                    // such as a Thread.Abort call, or an appdomain unload) occurred - according
                    // to the channel docs - we should keep working...
                    continue;
                }
                catch (Exception e)
                {
                    string threadName = Thread.CurrentThread.Name;
			        switch (behavior)
			        {
				        case ThreadExceptionBehavior.Ignore:
					        break;
				        case ThreadExceptionBehavior.Restart:                        
                            // The window starts at construction time, not at the first failure,
                            // and lasts maxRestartMinutes.
                            TimeSpan delta = DateTime.Now.Subtract(firstRestartTime);
					        if (delta < TimeSpan.FromMinutes(maxRestartMinutes))
					        {
						        // numRestarts starts at 0, so with maxRestarts 5 the body is
						        // restarted four times within one window. The fifth failure ends
						        // the thread: this break leaves the switch, and the break after
						        // the catch leaves the loop.
						        if (++numRestarts >= maxRestarts)
						        {
                                    tracer.Critical("SafeInvoke() - Quietly killing the thread {0} because it has been restarted {1} times in the last {2} minutes. Last unhandled exception: ", threadName, maxRestarts, delta.TotalMinutes, e);
							        break;
						        }
					        }
					        else
					        {
						        // A failure after the window has passed opens a new window and
						        // counts as its first restart.
						        firstRestartTime = DateTime.Now;
						        numRestarts = 1;
					        }
                            tracer.Error("SafeInvoke() - Restarting thread {0} because of unhandled exception: ", threadName, e);
					        continue;                            
				        case ThreadExceptionBehavior.TerminateApplication:
                            tracer.Error("SafeInvoke() - Terminating application because of an unhandled exception in thread {0}: ", threadName, e);
					        // Rethrowing lets the exception leave the thread unhandled, which by
					        // default ends the process.
					        throw;
				        default:
                            tracer.Error("SafeInvoke() - Terminating thread because of exception: {0}", threadName, e);
					        break;
			        }
		        }

                // Reached after Ignore, the default case, or the restart limit; it ends the loop
                // so the thread method returns.
                break;
            }  
		}

        protected abstract void InvokeThreadMethod();

		ThreadExceptionBehavior behavior;
		int numRestarts = 0;
        DateTime firstRestartTime = DateTime.Now;
        private const int maxRestarts = 5;
        private const int maxRestartMinutes = 20;
        private ITracer tracer = InstrumentationFactory.CreateTracer(typeof(SafeThreadStartBase));
	}

    public class SafeThreadStart : SafeThreadStartBase
    {                
        public SafeThreadStart(ThreadStart threadStartObject, ThreadExceptionBehavior behavior) : base(behavior)
        {
			if (threadStartObject == null)
				throw new ArgumentNullException("ts");
            
			this.threadStartObject = threadStartObject;            
        }

		public static implicit operator ThreadStart (SafeThreadStart safeThreadStart)
		{
            // Binds a delegate to the private ThreadStart method, so passing a SafeThreadStart to
            // new Thread runs the body under SafeInvoke.
            return new ThreadStart (safeThreadStart.ThreadStart);
		}

        protected override void InvokeThreadMethod()
        {
            threadStartObject.Invoke(); 
        }

		private void ThreadStart ()
		{
		    SafeInvoke();		
		}
		
		private ThreadStart threadStartObject;
    }
}
