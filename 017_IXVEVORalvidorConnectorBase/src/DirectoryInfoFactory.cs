/*
 * Turns a path into an IDirectoryInfo by building a DirectoryInfoWrapper, without checking that
 * the path exists.
 */
namespace IXVEVO.Ralvidor.Connector.Base
{
    using IXVEVO.Ralvidor.Common.Utility;
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    public class DirectoryInfoFactory : IDirectoryInfoFactory
    {
        public IDirectoryInfo Create(string path)
        {
            return new DirectoryInfoWrapper(path);
        }
    }
}
