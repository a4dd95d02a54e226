/*
 * Process-wide access point that lazily builds one ITracerFactory and forwards every
 * tracer-creation call to it. The factory comes from a replaceable delegate that defaults to
 * Log4NetTracerFactory. The delegate can be swapped only before the first access to Factory; after
 * that a swap is ignored and logged as a warning. The factory and this class's own warning tracer
 * are both built with double-checked locking on volatile fields, and Reset restores the default
 * delegate and clears both.
 */
using System;

namespace IXVEVO.Ralvidor.Common.Diagnostic
{
    using IXVEVO.Ralvidor.Common.Utility;

    // singleton factory class to instantiate ITracers
    public static class InstrumentationFactory
    {
        private static readonly object LockObj = new object();

        /// <summary>
        /// Consulted only when Factory is first built, so a replacement must be set before any
        /// tracer is created.
        /// </summary>
        private static Func<ITracerFactory> createTracerFactoryFunc = () => new Log4NetTracerFactory();
        /// <summary>
        /// Volatile so that the unlocked null check sees an instance fully published by another
        /// thread.
        /// </summary>
        private static volatile ITracerFactory factory = null;

        private static readonly object TracerLockObj = new object();
        private static volatile ITracer tracer = null;

        public static ITracer CreateTracer(Type type)
        {
            return Factory.CreateTracer(type);
        }

        public static ITracer CreateTracer<T>(TDTeam team)
        {
            return Factory.CreateTracer<T>(team);
        }

        public static ITracer CreateTracer(string name, Type type)
        {
            return Factory.CreateTracer(name, type);
        }

        public static ITracer CreateTracer<T>(string name, TDTeam team)
        {
            return Factory.CreateTracer<T>(name, team);
        }

        public static IFileTracer CreateFileTracer(Type type)
        {
            return Factory.CreateFileTracer(type);
        }

        public static IPerformanceTracer CreatePerformanceTracer(Type type)
        {
            return Factory.CreatePerformanceTracer(type);
        }

        public static IPerformanceTracer CreatePerformanceTracer<T>(TDTeam team)
        {
            return Factory.CreatePerformanceTracer<T>(team);
        }
        public static Func<ITracerFactory> CreateTracerFactoryFunc
        {
            get
            {
                return InstrumentationFactory.createTracerFactoryFunc;
            }
            set
            {
                // Uses the same lock as the Factory getter, so the delegate cannot change while
                // the factory is being built.
                if (factory == null)
                {
                    lock (LockObj)
                    {
                        if (factory == null)
                        {
                            InstrumentationFactory.createTracerFactoryFunc = value;
                            // Returning here skips the warning below, which is reached only once a
                            // factory already exists.
                            return;
                        }
                    }
                }
                // Can't reassign the factory after it has been assigned
                InstrumentationFactory.Tracer.WarningMsg("Tracer factory of type " + InstrumentationFactory.Factory.GetType().Name + " has already been created.");
            }
        }

        public static ITracerFactory Factory
        {
            get
            {
                if (factory == null)
                {
                    lock (LockObj)
                    {
                        if (factory == null)
                        {
                            // Whatever the delegate returns is stored; if it returns null, the
                            // next access invokes the delegate again.
                            factory = CreateTracerFactoryFunc();
                        }
                    }
                }
                return factory;
            }
        }

        private static ITracer Tracer
        {
            get
            {
                if (tracer == null)
                {
                    lock (TracerLockObj)
                    {
                        if (tracer == null)
                        {
                            // Reads Factory, so the first use builds the factory with the current
                            // delegate.
                            tracer = Factory.CreateTracer(typeof(InstrumentationFactory));
                        }
                    }
                }
                return tracer;
            }
        }

        // Used to reset the factory when running unit tests.
        internal static void Reset()
        {
            // Takes the same two locks as the getters, so Reset cannot interleave with a lazy
            // build.
            lock (LockObj)
            {
                createTracerFactoryFunc = () => new Log4NetTracerFactory();
                factory = null;
            }
            lock (TracerLockObj)
            {
                tracer = null;
            }
        }
    }
}
