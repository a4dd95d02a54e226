using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Common.Code
{
    /// <summary>
    /// This is a class to contain methods for creating completed tasks.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static partial class CompletedTask
    {
        /// <summary>
        /// Creates a task that has already completed successfully.
        /// </summary>
        public static Task Create()
        {
            // A null result boxed as object stands for a plain completed Task, since
            // Task.FromResult needs a type argument.
            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// Creates a task that has already completed with the specified exception.
        /// </summary>
        /// <param name="exception">The exception with which the task should fail.</param>
        public static Task FromException(Exception exception)
        {
            // The result type is only a placeholder here, and callers see the returned value only
            // as a plain Task.
            return FromException<VoidTaskResult>(exception);
        }

        /// <summary>
        /// Creates a task that has already completed with the specified exception.
        /// </summary>
        /// <param name="exception">The exception with which the task should fail.</param>
        /// <typeparam name="TResult">The type of Result of the task.</typeparam>
        public static Task<TResult> FromException<TResult>(Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            TaskCompletionSource<TResult> tcs = new TaskCompletionSource<TResult>();
            // A fresh source can only fail to take the exception if it has already completed, so
            // this throw guards against an impossible state rather than a normal path.
            if (!tcs.TrySetException(exception))
            {
                throw new InvalidOperationException("Not able to create task");
            }

            return tcs.Task;
        }

        /// <summary>
        /// Placeholder result type for tasks that carry no value.
        /// </summary>
        private struct VoidTaskResult
        {
        }
    }
}
