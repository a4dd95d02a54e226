namespace IXVEVO.Ralvidor.Common.Diagnostic
{
    using System;
    using log4net;
    using log4net.Config;
    using log4net.Repository;
    using IXVEVO.Ralvidor.Common.Utility;

    // Acts as a factory producing Log4NetTracer objects
    // Log4NetTracerFactory is a singleton class and has to be instantiated only once.
    public class Log4NetTracerFactory : ITracerFactory
    {
        // Here we assign process-level diagnostic repository
        // The name should be hierarchically related to the package you intend to trace.
        // e.g. "IXVEVO.Ralvidor.Common.Diagnostic" refers to this DLL itself
        public const string RepositoryName = "IXVEVO.Ralvidor.Common.Diagnostics";

        /// <summary>
        /// Runs once per process, before the first tracer is made; every logger below is fetched
        /// from this named repository, so its configuration applies to all of them.
        /// </summary>
        static Log4NetTracerFactory()
        {
            // Load log4net configuration from app.config of the program which uses this DLL
            ILoggerRepository repository = LogManager.CreateRepository(RepositoryName);
            XmlConfigurator.Configure(repository);
        }

        #region ITracerFactory Members

        public ITracer CreateTracer(Type type)
        {
            Guard.ArgumentNotNull(type, "type");

            ILog log = LogManager.GetLogger(RepositoryName, type);

            return new Log4NetTracer(log, type);
        }

        /// <summary>
        /// typeof(T) cannot be null, so no guard is needed here.
        /// </summary>
        public ITracer CreateTracer<T>(TDTeam team)
        {
            ILog log = LogManager.GetLogger(RepositoryName, typeof(T));

            return new Log4NetTracer(log, typeof(T), team);
        }

        /// <summary>
        /// The logger is named by name, not by type; type is only passed on as the source type
        /// recorded with each event.
        /// </summary>
        public ITracer CreateTracer(string name, Type type)
        {
            Guard.ArgumentNotNullOrEmpty(name, "name");
            Guard.ArgumentNotNull(type, "type");

            ILog log = LogManager.GetLogger(RepositoryName, name);

            return new Log4NetTracer(log, type);
        }

        public ITracer CreateTracer<T>(string name, TDTeam team)
        {
            Guard.ArgumentNotNullOrEmpty(name, "name");

            ILog log = LogManager.GetLogger(RepositoryName, name);

            return new Log4NetTracer(log, typeof(T), team);
        }

        /// <summary>
        /// The returned Log4NetTracer also implements IFileTracer, so the file tracer shares the
        /// same logger as CreateTracer(type).
        /// </summary>
        public IFileTracer CreateFileTracer(Type type)
        {
            Guard.ArgumentNotNull(type, "type");

            ILog log = LogManager.GetLogger(RepositoryName, type);

            return new Log4NetTracer(log, type);
        }

        public IPerformanceTracer CreatePerformanceTracer(Type type)
        {
            Guard.ArgumentNotNull(type, "type");

            // For example, type X.Y gives the logger "Perf.X.Y" with team Unknown.
            ITracer tracer = this.CreateTracer("Perf." + type.FullName, type);

            return new Log4NetPerformanceTracer(tracer);
        }

        public IPerformanceTracer CreatePerformanceTracer<T>(TDTeam team)
        {
            ITracer tracer = this.CreateTracer<T>("Perf." + typeof(T).FullName, team);

            return new Log4NetPerformanceTracer(tracer);
        }

        #endregion
    }
}
