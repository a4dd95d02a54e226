namespace IXVEVO.Ralvidor.Common.DependencyInjection
{
    using Unity.Extension;

    /// <summary>
    /// A group of registrations, handed to a container as one Unity extension.
    /// </summary>
    public interface IContainerModule
    {
        UnityContainerExtension Extension { get; }
    }
}
