using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Utility
{
    /// <summary>
    /// Provides individual abstraction for Directory functionality previously provided through the static System.IO.Directory class
    /// </summary>
    public interface IDirectory
    {
        /// <summary>
        /// Gets an array of files in a directory
        /// </summary>
        /// <param name="path">The directory to get files from</param>
        /// <returns>A string array of files names that are in the provided directory</returns>
        string[] GetFiles(string path);

        /// <summary>
        /// Gets an array of files in a directory
        /// </summary>
        /// <param name="path">The directory to get files from</param>
        /// <param name="pattern">The search string to match against files in the path</param>
        /// <returns>A string array of files names that are in the provided directory</returns>
        string[] GetFiles(string path, string pattern);

        /// <summary>
        /// Gets an array of subdirectories in a directory
        /// </summary>
        /// <param name="path">The directory to get subdirectories from</param>
        string[] GetDirectories(string path);

        /// <summary>
        /// Enumerates a directory
        /// Enumeration begins as soon as the first item is retrieved
        /// </summary>
        /// <param name="path">the path of the directory to enumerate</param>
        /// <returns>A route to all the files in the directory. Subdirectories are not searched</returns>
        IEnumerable<string> EnumerateFiles(string path);

        /// <summary>
        /// Determines if a directory exists or not
        /// </summary>
        /// <param name="path">The path of the directory to check</param>
        /// <returns></returns>
        bool Exists(string path);

        /// <summary>
        /// Deletes a directory
        /// </summary>
        /// <param name="path">Path of the directory to delete</param>
        /// <param name="recursive">Whether subdirectories and files are deleted too</param>
        void Delete(string path, bool recursive);

        /// <summary>
        /// Creates a directory with the specified path
        /// Any directory required to complete a creation will be created
        /// </summary>
        /// <param name="path">Path of the directory to create</param>
        void CreateDirectory(string path);
    }
}
