using System;
using System.Collections.Generic;
using System.Threading;
using IXVEVO.NordaVo.ManagementConsole.Client.NotificationManager;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Common
{
    /// <summary>
    /// Class ot implement Retry functionalities
    /// </summary>
    public class Retry
    {
        /// <summary>
        /// Do Retry.
        /// </summary>
        /// <param name="action">Action member.</param>
        /// <param name="retryInterval">Time Span.</param>
        /// <param name="payLoad">Payload</param>
        /// <param name="retryCount">retryCount member</param>
        /// <typeparam name="PayLoadType">Typarameter of Payload .</typeparam>
        public static void Do<PayLoadType>(Action action, TimeSpan retryInterval, PayLoadType payLoad, int retryCount = 1)
        {
            // Adapts an Action to the Func overload by returning null. All retry and publish
            // behaviour lives in the overload below.
            Do<object, PayLoadType>(() =>
            {
                action();
                return null;
            }, retryInterval, payLoad, retryCount);
        }

        /// <summary>
        /// Do Retry.
        /// </summary>
        /// <param name="action">Action member.</param>
        /// <param name="retryInterval">Time Span.</param>
        /// <param name="payLoad">Payload to be retried</param>
        /// <param name="retryCount">retryCount member</param>
        /// <returns>success status</returns>
        /// <typeparam name="T">Generic parameter to enable pass in any action.</typeparam>
        /// <typeparam name="PayLoadType">Typarameter of Payload .</typeparam>
        public static T Do<T, PayLoadType>(Func<T> action, TimeSpan retryInterval, PayLoadType payLoad, int retryCount = 1)
        {
            // Each failed attempt's exception is kept, so the final AggregateException shows every
            // failure in order.
            var exceptions = new List<Exception>();
            // A retryCount of 0 or less makes no attempt and throws an AggregateException with no
            // inner exceptions.
            for (int i = 0; i < retryCount; i++)
            {
                try
                {
                    NordaVoExceptionAndLogger.Log(
                        NordavoLogCategory.FunctionEntryExit,
                        "Begin::Retry:Do<T, PayLoadType>(Func<T> action, TimeSpan retryInterval, PayLoadType payLoad, int retryCount = 1) : Retry to Publish");

                    // Each attempt runs the action, then publishes payLoad through the shared
                    // NotificationManager instance. The first attempt that does not throw ends the loop.
                    T result = action();
                    NotificationManager.NotificationManager.NotificationManagerInstance.Publish<PayLoadType>(payLoad);
                    NordaVoExceptionAndLogger.Log(
                        NordavoLogCategory.FunctionEntryExit,
                        "Begin::Retry:Do<T, PayLoadType>(Func<T> action, TimeSpan retryInterval, PayLoadType payLoad, int retryCount = 1) : Retry to Publish");
                    return result;
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                    // Sleeps after every failure, including the last one, so total delay is
                    // retryCount times retryInterval before the throw. For example, 3 attempts at
                    // 2 seconds each wait 6 seconds.
                    Thread.Sleep(retryInterval);
                }
            }

            throw new AggregateException(exceptions);
        }
    }
}
