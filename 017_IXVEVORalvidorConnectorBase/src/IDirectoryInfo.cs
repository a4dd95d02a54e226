namespace IXVEVO.Ralvidor.Connector.Base
{
    using System.Collections.Generic;

    /// <summary>
    /// default interface for DirectoryInfo.
    /// </summary>
    public interface IDirectoryInfo
    {
        /// <summary>
        /// Gets a list of file info for this directory only (not recursive).
        /// </summary>
        /// <returns>returns the list of files</returns>
        IList<IFileInfo> GetFiles();

        /// <summary>
        /// Gets a list of DirectoryInfo for the root directory (not recursive).
        /// </summary>
        /// <returns>returns the list of directories</returns>
        IList<IDirectoryInfo> GetDirectories();
    }
}
