using System;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.JamServices.Libraries.Wpp
{
    internal static class TaskExtensions
    {
        /// <summary>
        /// Awaits the task, but throws OperationCanceledException as soon as the token is cancelled
        /// (the task itself runs on).
        /// </summary>
        public static async Task<T> WithCancellation<T>(this Task<T> task, CancellationToken cancellationToken)
        {
            if (cancellationToken.CanBeCanceled)
            {
                var cancelled = new TaskCompletionSource<bool>();

                using (cancellationToken.Register(() => cancelled.TrySetResult(true)))
                {
                    if (await Task.WhenAny(task, cancelled.Task) != task)
                    {
                        throw new OperationCanceledException(cancellationToken);
                    }
                }
            }

            return await task;
        }
    }
}
