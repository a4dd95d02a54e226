namespace IXVEVO.Ralvidor.Common.DependencyInjection
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The dependency container a service builds its object graph from. Resolution failures
    /// surface as ContainerException.
    /// </summary>
    public interface IContainer : IDisposable
    {
        /// <summary>
        /// Adds the modules that make up this container.
        /// </summary>
        void AddDefaultModules();

        T Resolve<T>();

        object Resolve(Type type);

        /// <summary>
        /// Returns every named registration of T.
        /// </summary>
        IEnumerable<T> ResolveAll<T>();

        IEnumerable<object> ResolveAll(Type type);

        bool IsRegistered(Type type);
    }
}
