using System;
using System.Diagnostics.CodeAnalysis;

namespace IXVEVO.Ralvidor.Common.Code.EventRouter
{
    /// <summary>
    /// Event router provider class.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public abstract class EventRouterProvider
    {
        private static EventRouterProvider current;
        private static readonly object Critical;

        /// <summary>
        /// The default is created before any caller can read Current, so the getter never returns
        /// null.
        /// </summary>
        static EventRouterProvider()
        {
            Critical = new object();
            current = new DefaultEventRouterProvider();
        }

        /// <summary>
        /// Event router provider singleton.
        /// </summary>
        public static EventRouterProvider Current
        {
            get
            {
                // The read takes the same lock as the setter, so a reader never gets a provider
                // that is being disposed mid-swap.
                lock (Critical)
                {
                    return current;
                }
            }
            set
            {
                lock (Critical)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    // The replaced provider is disposed while still under the lock. Callers
                    // holding a reference to the old one may therefore use a disposed object.
                    DisposeCurrent();
                    current = value;
                }
            }
        }

        /// <summary>
        /// Resets the provider singleton to the default provider.
        /// </summary>
        public static void ResetToDefault()
        {
            lock (Critical)
            {
                DisposeCurrent();
                current = new DefaultEventRouterProvider();
            }
        }

        /// <summary>
        /// Callers must hold Critical. Providers that do not implement IDisposable are simply
        /// dropped.
        /// </summary>
        private static void DisposeCurrent()
        {
            IDisposable disposable = current as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        /// <summary>
        /// Initializes a new instance of the EventRouterProvider class.
        /// </summary>
        protected EventRouterProvider()
        {
        }

        /// <summary>
        /// Gets the event router.
        /// </summary>
        public abstract ILocalEventRouter EventRouter { get; }
    }
}
