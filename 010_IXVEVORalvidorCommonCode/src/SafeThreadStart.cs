using System.Threading;
using IXVEVO.Ralvidor.Common.Code.EventRouter;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Common.Code
{
    /// <summary>
    /// Thread wrapper class
    /// </summary>
    public class SafeThreadStart : SafeThreadStartBase
    {
        private readonly ThreadStart threadStartObject;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="threadStartObject">thread to start running</param>
        /// <param name="behavior">exception behavior
        /// </param>
        public SafeThreadStart(ThreadStart threadStartObject, ThreadExceptionBehavior behavior)
            : base(behavior)
        {
            Guard.ArgumentNotNull(threadStartObject, "threadStartObject");
            this.threadStartObject = threadStartObject;
        }

        /// <summary>
        /// Convert a SafeThreadStart to a ThreadStart
        /// </summary>
        /// <param name="safeThreadStart">object to convert</param>
        /// <returns>converted object</returns>
        public static implicit operator ThreadStart(SafeThreadStart safeThreadStart)
        {
            // The delegate binds the private wrapper, not the raw delegate, so the thread body
            // runs through SafeInvoke and its restart rules. A null argument throws here.
            return new ThreadStart(safeThreadStart.ThreadStart);
        }

        /// <summary>
        /// Convert a SafeThreadStart to a ThreadStart
        /// </summary>
        /// <param name="safeThreadStart">object to convert</param>
        /// <returns>converted object</returns>
        public static ThreadStart FromSafeThreadStart(SafeThreadStart safeThreadStart)
        {
            // The same conversion as the implicit operator, for callers that prefer an explicit
            // call.
            return new ThreadStart(safeThreadStart.ThreadStart);
        }

        /// <summary>
        /// Virtual method to invoke the wrapped thread going through safeInvoke.
        /// </summary>
        protected override void InvokeThreadMethod()
        {
            threadStartObject.Invoke();
        }

        /// <summary>
        /// Named entry point for the thread, so each start runs the retry loop in SafeInvoke.
        /// </summary>
        private void ThreadStart()
        {
            SafeInvoke();
        }
    }
}
