/*
 * Forwards path joining and the separator character to System.IO.Path, so code written against
 * IPath can be given another implementation.
 */
namespace IXVEVO.Ralvidor.Connector.Monitor.File
{
    using System.IO;

    /// <summary>
    /// Abstraction for .NET's Path class
    /// </summary>
    internal class PathWrapper : IPath
    {
        public string Combine(string path1, string path2)
        {
            return Path.Combine(path1, path2);
        }

        public string Combine(string path1, string path2, string path3)
        {
            return Path.Combine(path1, path2, path3);
        }

        /// <summary>
        /// On Windows this is a backslash.
        /// </summary>
        public char DirectorySeparatorChar
        {
            get { return Path.DirectorySeparatorChar; }
        }
    }
}
