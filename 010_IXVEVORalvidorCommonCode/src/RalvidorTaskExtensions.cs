using System;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using IXVEVO.Ralvidor.Common.Diagnostic;

namespace IXVEVO.Ralvidor.Common.Code
{
    /// <summary>
    /// Class to contain extension methods for the Task class.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class RalvidorTaskExtensions
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("TaskExtensions", typeof(RalvidorTaskExtensions));

        /// <summary>
        /// Forget Async
        /// </summary>
        /// <param name="task">Task to forget</param>        
        public static async void Forget(this Task task)
        {
            // Awaiting inside an async void method lets the catch below see the failure, so it is
            // logged and never reaches the caller or the synchronization context.
            try
            {
                // ConfigureAwait(false) keeps the continuation off the captured context, so a
                // blocked UI or request thread cannot stall the logging.
                await task.ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Tracer.WarningMsg("Task threw exception", e);
            }
        }

        /// <summary>
        /// Attaches a continuation to the supplied Task that logs any Exception it ends with,
        /// so the Exception is not bubbled up any further.
        /// </summary>
        /// <param name="task">Task to run and forget about</param>
        public static void ForgetSafely(this Task task)
        {
            // A null task is skipped. The continuation reads Exception, which observes the fault
            // so it is not reported later as unobserved.
            task?.ContinueWith(HandleException);
        }

        /// <summary>
        /// Proceeds without awaiting the result of the supplied Task. Any Exceptions
        /// are handled in the same manner as ForgetSafely and suppressed from further bubbling up.
        /// </summary>
        /// <param name="task">Task to fire and then forget about</param>
        public static void FireThenForgetSafely(this Task task)
        {
            task?.ContinueWith(HandleException);
        }
        
        /// <summary>
        /// Runs for every outcome. Only a faulted task is logged, and a cancelled task leaves
        /// Exception null.
        /// </summary>
        private static void HandleException(Task task)
        {
            if (task.Exception != null)
            {
                Tracer.InfoMsg("ForgetSafely task threw exception", task.Exception);
            }
        }
    }
}
