namespace IXVEVO.Imaging.Wjp.Discovery.Library
{
    using System;
    using IXVEVO.Imaging.Wjp.Discovery.Client;
    using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;
    using System.Collections.Generic;
    /// <summary>
    /// Base class to provide common resolver method functionality.
    /// </summary>
    public abstract class AbstractResolverMethod : IResolverMethod, IComparable
    {
        /// <summary>
        /// The resolver manager for this method
        /// </summary>
        protected IResolverManagerPlus resolverManagerPlus;

        protected ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(AbstractResolverMethod));

        #region Constructors

        public AbstractResolverMethod(IResolverManagerPlus resolverManager)
        {
            // Replaces the base-typed tracer so log entries name the concrete subclass.
            Tracer = InstrumentationFactory.CreateTracer(this.GetType());
            resolverManagerPlus = resolverManager;
        }
        #endregion

        #region IResolverMethod members
        /// <summary>
        /// Resolves the supplied NetworkNode
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        abstract public NetworkNode ResolveNode(NetworkNode node, CredentialList credentials);

        /// <summary>
        /// Resolves the supplied NetworkNode
        /// </summary>
        /// <param name="node"></param>
        /// <param name="oids"></param>
        /// <returns></returns>
        public abstract NetworkNode ResolveNode(NetworkNode node, CredentialList credentials, IDictionary<string, OidType> oidCollection, IEnumerable<string> hpSupportedDeviceModelCollection);

        abstract public string Protocol { get; }

        public String GetVersion()
        {
            return System.Reflection.Assembly.GetAssembly(this.GetType()).GetName().Version.ToString();
        }

        /// <summary>
        /// Returns a default settings object for this method
        /// </summary>
        abstract public ResolverSettings DefaultSettings { get; set; }

        #endregion

        /// <summary>
        /// The name of the device resolver method 
        /// </summary>
        public virtual string MethodName
        {
            get 
            {
                return "Unnamed Resolver Method";
            }
        }

        /// <summary>
        /// ResolverManagerComponent calls this with null and compares the returned numbers, so it
        /// must return a stable priority value for null.
        /// </summary>
        abstract public int CompareTo(object obj);

        abstract public Type ManagedUnitType { get; }
    }
}
