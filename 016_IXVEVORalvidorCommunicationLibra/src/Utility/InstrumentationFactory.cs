using System;
using log4net;
using log4net.Config;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Utility
{
    /// <summary>
    /// Defines the factory for instrumentation.
    /// </summary>
    public static class InstrumentationFactory
    {
        /// <summary>
        /// The repository name used by log4net.
        /// </summary>
        public const string RepositoryName = "IXVEVO.Ralvidor.CommunicationLibrary.Diagnostics";

        /// <summary>
        /// Initializes static members of the <see cref="InstrumentationFactory"/> class. 
        /// </summary>
        static InstrumentationFactory()
        {
            // configure the repository
            XmlConfigurator.Configure(LogManager.CreateRepository(RepositoryName));
        }

        /// <summary>
        /// Creates a tracer using the type to determine the repository and the logger.
        /// </summary>
        /// <param name="type">The class that is creating the tracer.</param>
        /// <returns>An <see cref="ITracer"/> for tracing.</returns>
        public static ITracer CreateTracer(Type type)
        {
            // The logger name comes from the type, so every tracer for one type shares a single
            // log4net logger in the library's own repository.
            Guard.ArgumentNotNull(type, "type");
            // The static constructor has already created and configured the repository before this
            // call runs, so GetLogger can find it by name.
            return new Log4NetTracer(LogManager.GetLogger(RepositoryName, type), type);
        }

        /// <summary>
        /// Creates a tracer using the specified name and type.
        /// </summary>
        /// <param name="name">The name to use for the tracer.</param>
        /// <param name="type">The class that is creating the tracer.</param>
        /// <returns>An <see cref="ITracer"/> for tracing.</returns>
        public static ITracer CreateTracer(string name, Type type)
        {
            // Whitespace-only names pass this check and become logger names.
            Guard.ArgumentNotNullOrEmpty(name, "name");
            Guard.ArgumentNotNull(type, "type");
            // The logger is looked up by name, but the type is still passed so log entries record
            // the calling type as their source.
            return new Log4NetTracer(LogManager.GetLogger(RepositoryName, name), type);
        }
    }
}
