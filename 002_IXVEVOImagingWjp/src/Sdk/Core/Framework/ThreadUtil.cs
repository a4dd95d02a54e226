using System;
using System.Threading;

namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
	/// <summary>
	/// Runs a delegate on a pool thread without waiting for it.
	/// </summary>
	public static class ThreadUtil
	{
		private static readonly ITracer tracer = InstrumentationFactory.CreateTracer(typeof(ThreadUtil));

		/// <summary>
		/// Invokes the delegate with the given arguments on a thread pool thread and returns at once.
		/// An exception thrown by the delegate is traced, since no caller is left to receive it.
		/// </summary>
		/// <param name="d">The delegate to invoke</param>
		/// <param name="args">Its arguments; null for a delegate that takes none</param>
		public static void FireAndForget(Delegate d, params object[] args)
		{
			if (d == null)
			{
				throw new ArgumentNullException("d");
			}

			ThreadPool.QueueUserWorkItem(state =>
			{
				try
				{
					d.DynamicInvoke(args);
				}
				catch (Exception e)
				{
					tracer.Error("FireAndForget() - " + d.Method.Name + " threw", e.InnerException ?? e);
				}
			});
		}
	}
}
