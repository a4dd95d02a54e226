namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    /// default interface for the DirectoryInfo Factory
    /// </summary>
    public interface IDirectoryInfoFactory
    {
        /// <summary>
        /// Creates an IDirectory for a directory path.
        /// </summary>
        /// <param name="path">the path to create the directory info for.</param>
        /// <returns>the IDirectory Info</returns>
        IDirectoryInfo Create(string path);
    }
}
