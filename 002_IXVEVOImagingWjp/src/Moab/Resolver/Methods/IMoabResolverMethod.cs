namespace IXVEVO.Imaging.Wjp.Moab.Resolver.Methods
{
    using IXVEVO.Imaging.Wjp.Discovery.Client;

    /// <summary>
    /// Marks a resolver method that resolves device (Moab) nodes; it adds no members to
    /// <strong>IResolverMethod</strong>.
    /// </summary>
    public interface IMoabResolverMethod : IResolverMethod
    {
    }
}
