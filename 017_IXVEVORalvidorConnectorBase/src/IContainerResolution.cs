namespace IXVEVO.Ralvidor.Connector.Base
{
    using System;
    using IXVEVO.Ralvidor.Common.DependencyInjection;

    /// <summary>
    /// default interface for injector resolution
    /// </summary>
    public interface IContainerResolution : IDisposable
    {
        /// <summary>
        /// Resolves a container based on the arguments provided
        /// </summary>
        /// <param name="args">string[] command line arguments</param>
        /// <param name="container">DI container</param>
        /// <returns>returns the resolved container data</returns>
        IContainerResolutionData ResolveContainerModules(string[] args, IContainer container);
    }
}
