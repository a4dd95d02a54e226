namespace IXVEVO.Ralvidor.Connector.Base
{
    using System;
    using System.Net;

    /// <summary>
    /// Config for Ralvidor Client
    /// </summary>
    public interface IRalvidorJsonClientConfig
    {
        /// <summary>
        /// Gets the Ralvidor location to communicate to
        /// </summary>
        Uri RalvidorLocation { get; }

        /// <summary>
        /// Gets the id to communicate to the ralvidor
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Gets the Auth Key to communicate to ralvidor
        /// </summary>
        string AuthKey { get; }

        /// <summary>
        /// Gets an IWebProxy
        /// </summary>
        IWebProxy WebProxy { get; }
    }
}
