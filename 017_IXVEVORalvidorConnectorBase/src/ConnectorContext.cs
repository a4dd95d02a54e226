#region Using Directives

using System;
using IXVEVO.Ralvidor.Common.Code.EventRouter;
using IXVEVO.Ralvidor.Common.Utility;

#endregion

namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    ///     The connector's context
    ///     This is the singleton place in the connector where services can be found and things can be shared
    ///     across modules.
    /// </summary>
    public sealed class ConnectorContext
	{
		/// <summary>
		///     A lock for this class' state
		/// </summary>
		private static readonly object Critical = new object();

		/// <summary>
		///     Number of event processing threads to start
		/// </summary>
		private const int ThreadCount = 5;

		/// <summary>
		///     The current connector context
		/// </summary>
		private ConnectorContext() {}

		/// <summary>
		///     The current event router
		/// </summary>
		private static volatile ILocalEventRouter currentEventRouter;

		/// <summary>
		///     Gets the event router.
		/// </summary>
		/// <value>The event router.</value>
		public static ILocalEventRouter EventRouter
		{
			// Created lazily on first access with ThreadCount worker threads; the lock keeps two
			// callers from each building a router.
			get
			{
				lock (Critical)
				{
					if (currentEventRouter == null)
					{
						currentEventRouter = new LocalEventRouter(ThreadCount);
					}
					return currentEventRouter;
				}
			}
		}

		/// <summary>
		///     Resets the current event router.
		/// </summary>
		/// <param name="eventRouter">The event router.</param>
		public static void ResetEventRouter(ILocalEventRouter eventRouter)
		{
			Guard.ArgumentNotNull(eventRouter, "eventRouter");

			lock (Critical)
			{
				// The old router is disposed before the replacement is stored, so its threads stop
				// before the new one takes over.
				DisposeEventRouter();
				currentEventRouter = eventRouter;
			}
		}

		/// <summary>
		///     Resets the context.
		/// </summary>
		public static void ResetToDefault()
		{
			lock (Critical)
			{
				DisposeEventRouter();
				currentEventRouter = new LocalEventRouter(ThreadCount);
			}
		}

		/// <summary>
		///     Disposes the event router.
		/// </summary>
		public static void DisposeEventRouter()
		{
			// Reads the field without taking Critical, so callers outside this class must hold the
			// lock themselves. A router that is not IDisposable is left in place and is not
			// nulled.
			var disposable = currentEventRouter as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
				currentEventRouter = null;
			}
		}
	}
}
