using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Utility
{
    /// <summary>
    /// Provides individual abstraction for ZipFile functionality previously provided through the static System.IO.Compression.ZipFile class.
    /// </summary>
    public interface IZipFile
    {
        /// <summary>
        /// Extracts all the files from a zip archive stored in the specified source file to a specified destination directory.
        /// </summary>
        /// <param name="sourceArchiveFileName">The path to the archive file to be extracted.</param>
        /// <param name="destinationDirectoryName">The path to the directory where the contents of the zip archive file will be stored.</param>
        void ExtractToDirectory(string sourceArchiveFileName, string destinationDirectoryName);

        /// <summary>
        /// Returns a read-only collection containing all entries currently in the zip archive.
        /// </summary>
        /// <param name="sourceArchiveFileName">The path to the archive file to be extracted.</param>
        /// <returns></returns>
        ICollection<string> Contents(string sourceArchiveFileName);
    }
}
