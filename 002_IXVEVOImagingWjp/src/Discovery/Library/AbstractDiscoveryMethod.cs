namespace IXVEVO.Imaging.Wjp.Discovery.Library
{
    using System;
    using IXVEVO.Imaging.Wjp.Discovery.Client;
    using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;
    using System.Reflection;
    using IXVEVO.Imaging.Wjp.Core.Framework.Utility;
    /// <summary>
    /// Abstract discovery method that represents common data and methods amongst discovery methods.
    /// </summary>
    public abstract class AbstractDiscoveryMethod : IDiscoveryMethod
    {
        /// <summary>
        /// The state of the discovery method.
        /// </summary>
        private MethodState discoveryState = MethodState.Stopped;

        /// <summary>
        /// The discovery manager handle.
        /// </summary>
        protected IDiscoveryManagerPlus discoveryManagerPlus;

        /// <summary>
        /// The event router reference.
        /// </summary>
        protected IEventRouter eventRouter;

        /// <summary>
        /// The name of this method.
        /// </summary>
        abstract public string MethodName { get;}

        /// <summary>
        /// The default discovery settings.
        /// </summary>
        abstract public DiscoverySettings DefaultDiscoverySettings { get; set;}

        /// <summary>
        /// Starts the discovery method
        /// </summary>
        /// If running, the discovery should be stopped and restarted.
        /// <param name="settings"></param>
        abstract public NetworkNodeCollection StartDiscovery(DiscoverySettings settings, CredentialList credentials);

        /// <summary>
        /// The number of nodes discovered.
        /// </summary>
        abstract public int NodesDiscovered { get; }

        /// <summary>
        /// The percent complete.
        /// </summary>
        abstract public int PercentComplete { get; }

        #region Constructors

        /// <summary>
        /// Basic constructor
        /// </summary>
        /// <param name="discoveryManagerPlus"></param>
        /// <param name="eventRouter"></param>
        public AbstractDiscoveryMethod(IDiscoveryManagerPlus discoveryManagerPlus, IEventRouter eventRouter)
        {

            // Both dependencies are required. A null value fails here instead of at first use.
            Guard.ArgumentNotNull(discoveryManagerPlus, "discoveryManagerPlus");
            Guard.ArgumentNotNull(eventRouter, "eventRouter");

            this.discoveryManagerPlus = discoveryManagerPlus;
            this.eventRouter = eventRouter;
        }

        #endregion

        /// <summary>
        /// Set the discovery state.
        /// </summary>
        /// <param name="state">The state.</param>
        protected void SetDiscoveryState(MethodState state)
        {
            discoveryState = state;
        }

        #region IDiscoveryMethod member functions

        /// <summary>
        /// Registers this method with the discovery manager. Subclasses are expected to call it
        /// themselves, since the constructor does not.
        /// </summary>
        protected void OnStart()
        {
            discoveryManagerPlus.Register(this);
        }

        /// <summary>
        /// Reports the version of the assembly holding the concrete subclass, not of this base
        /// class.
        /// </summary>
        public String GetVersion()
        {
            return Assembly.GetAssembly(this.GetType()).GetName().Version.ToString();
        }

        /// <summary>
        /// The state.
        /// </summary>
        public MethodState DiscoveryState
        {
            get
            {
                return discoveryState;
            }
        }

        /// <summary>
        /// Stop the method from discovering more nodes.
        /// </summary>
        public void StopDiscovery()
        {
            discoveryState = MethodState.Stopped;
        }

        #endregion

    }
}
