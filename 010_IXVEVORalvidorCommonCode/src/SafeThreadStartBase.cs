/*
 * Runs a subclass's thread body inside a loop and applies a chosen policy when it throws: restart
 * it, rethrow the exception, or log and stop. The subclass supplies InvokeThreadMethod, and a
 * wrapper calls SafeInvoke as the real thread entry point. The restart count and the start of the
 * current restart window are kept in instance fields, so limits are tracked per instance.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using IXVEVO.Ralvidor.Common.Code.EventRouter;
using IXVEVO.Ralvidor.Common.Diagnostic;

namespace IXVEVO.Ralvidor.Common.Code
{
    /// <summary>
    /// Base class for thread wrapper classes.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public abstract class SafeThreadStartBase
    {
        private ThreadExceptionBehavior behavior;
        /// <summary>
        /// Counts failures inside the window that begins at firstRestartTime; that window starts
        /// when the object is built, not at the first failure.
        /// </summary>
        private int numRestarts = 0;
        private ITracer tracer = InstrumentationFactory.CreateTracer(typeof(SafeThreadStartBase));

        private DateTime firstRestartTime = DateTime.Now;
        /// <summary>
        /// With these limits, failures one to four inside a 20-minute window restart the body, and
        /// the fifth ends the thread instead.
        /// </summary>
        private const int maxRestarts = 5;
        private const int maxRestartMinutes = 20;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="behavior">Exception behavior</param>
        protected SafeThreadStartBase(ThreadExceptionBehavior behavior)
        {
            this.behavior = behavior;
        }

        /// <summary>
        /// Virtual method to invoke the wrapped thread going through safeInvoke.
        /// </summary>
        protected abstract void InvokeThreadMethod();

        /// <summary>
        /// Invokes the thread.
        /// </summary>
        protected void SafeInvoke()
        {
            for (;;)
            {
                try
                {
                    this.InvokeThreadMethod();
                    // A normal return from the body ends the loop and the thread method.
                    return;
                }
                catch(ThreadAbortException)
                {
                    continue;
                }
                catch (Exception e)
                {
                    string threadName = Thread.CurrentThread.Name; 

                    switch(this.behavior) 
                    { 
                        case ThreadExceptionBehavior.Restart: 
                            TimeSpan timeSinceFirstRestart = DateTime.Now.Subtract(this.firstRestartTime); 
                            // A failure inside the window is counted; a later one opens a new
                            // window instead.
                            if (timeSinceFirstRestart < TimeSpan.FromMinutes(maxRestartMinutes)) 
                            { 
                                if (++this.numRestarts >= maxRestarts)
                                { 
                                    this.tracer.CriticalMsg( 
                                        "Quietly killing the thread {0} because it has been restarted {1} times in the last {2} minutes. Last unhandled exception: ", e, threadName, maxRestarts, timeSinceFirstRestart.TotalMinutes); 
                                    return; 
                                } 
                            } 
                            else 
                            {
                                // A failure after the window expires starts a new window and
                                // counts as restart 1, so that failure plus four more within 20
                                // minutes ends the thread.
                                this.firstRestartTime = DateTime.Now;
                                this.numRestarts = 1; 
                            } 
                            
                            this.tracer.ErrorMsg("Restarting thread {0} because of unhandled exception: ", e, threadName); 
                            continue; 
                        case ThreadExceptionBehavior.TerminateApplication: 
                            this.tracer.ErrorMsg("Terminating application because of an unhandled exception in thread {0}: ", e, threadName); 
                            // Rethrows with the original stack, so the exception leaves SafeInvoke
                            // instead of being swallowed.
                            throw; 
                        case ThreadExceptionBehavior.Ignore: 
                        // Ignore and any unrecognized value log once and end the thread without
                        // rethrowing.
                        default:
                            this.tracer.ErrorMsg("Terminating thread because of exception: {0}", e, threadName); 
                            return; 
                    } 
                }
            }
        }
    }
}
