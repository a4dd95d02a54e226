namespace IXVEVO.Imaging.Wjp.Moab.Resolver.Methods
{
    using IXVEVO.Imaging.Wjp.Discovery.Client;
    using IXVEVO.Imaging.Wjp.Discovery.Library;
    using IXVEVO.Imaging.Wjp.Moabdevice.Client;
    using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

    /// <summary>
    /// Implements an <strong>Abstract IResolverMethod</strong> that can be inherited to create simple and complex device resolvers.
    /// </summary>
    public abstract class AbstractMoabResolverMethod : AbstractResolverMethod, IMoabResolverMethod
    {
        #region Constructors

        /// <summary>
        /// Create an instance of the ResolverMethodDevice.
        /// </summary>
        /// <param name="resolverManagerPlus">Resolver Manager used to auto register the resolver method</param>
        public AbstractMoabResolverMethod(IResolverManagerPlus resolverManagerPlus) : base(resolverManagerPlus)
        {
        }
        #endregion

        #region Methods

        /// <summary>
        /// Initializes discovery id. Registers with the ResolverManager.
        /// </summary>
        /// <param name="resolverManagerPlus">IResolverManagerPlus object to be registered</param>
        protected void Initialize(IResolverManagerPlus resolverManagerPlus)
        {
            // Register a resolver
            if (resolverManagerPlus != null)
            {
                // Registration is optional; a null manager leaves this method unregistered, and
                // construction still succeeds.
                resolverManagerPlus.Register(this);
            }
            else
            {
                // A local tracer is created here because this method can run from a derived
                // constructor before that class has set its own Tracer.
                ITracer tracer = InstrumentationFactory.CreateTracer(typeof(AbstractMoabResolverMethod));
                tracer.Warning("Could not register with ResolverManager");
            }
        }
        #endregion
    }
}
