using System.IO;

namespace IXVEVO.Ralvidor.Common.Utility
{
    /// <summary>
    /// Provides individual abstraction for File functionality previously provided through the static System.IO.File class
    /// </summary>
    public interface IFile
    {
        /// <summary>
        /// Creates a new file, write the contents to the file, and closes the file. If the target file already exists, it is overwritten
        /// </summary>
        /// <param name="path">The file to write to</param>
        /// <param name="contents">The string to write to the file</param>
        void WriteAllText(string path, string contents);

        /// <summary>
        /// Opens a binary file, reads the contents of the file into a byte array, and then closes the file
        /// </summary>
        /// <param name="path">The file to open for reading</param>
        /// <returns>A byte array containing the contents of the file</returns>
        byte[] ReadAllBytes(string path);

        /// <summary>
        /// Opens a text file, reads all lines of the file, and then closes the file
        /// </summary>
        /// <param name="path">The file to open from</param>
        /// <returns>A string containing all lines of the file</returns>
        string ReadAllText(string path);

        /// <summary>
        /// Determines whether the specified file exists
        /// </summary>
        /// <param name="path">The file to check</param>
        /// <returns>true if the caller has the required permissions and path contains the name of an existing file; 
        /// otherwise, false.This method also returns false if path is null, an invalid path, or a zero-length string. 
        /// If the caller does not have sufficient permissions to read the specified file, no exception is thrown and the method 
        /// returns false regardless of the existence of path.
        /// </returns>
        bool Exists(string path);

        /// <summary>
        /// Create a Directory if it does not exist.
        /// </summary>
        /// <param name="uploadDirectory">the Directory name to be created</param>
        /// <returns>the Directory</returns>
        DirectoryInfo CreateDirectory(string uploadDirectory);

        /// <summary>
        /// Determines whether the given path refers to an existing directory on disk.
        /// </summary>
        /// <param name="directory">The path to test.</param>
        /// <returns>true if path refers to an existing directory; false if the directory does not exist 
        /// or an error occurs when trying to determine if the specified directory exists.</returns>
        bool DirectoryExists(string directory);

        /// <summary>
        /// Deletes a file.
        /// </summary>
        /// <param name="path"></param>
        void Delete(string path);

        /// <summary>
        /// Add a Windows account permission on a directory.
        /// </summary>
        /// <param name="userName">the user name</param>
        /// <param name="directory">the directory</param>
        void AddAccountPermissionsToDirectory(string userName, string directory);

        /// <summary>
        /// Moves a specified file to a new location, providing the option to specify a new file name.
        /// </summary>
        /// <param name="sourceFileName">String. The name of the file to move.</param>
        /// <param name="destFileName">String. The new path and name for the file.</param>
        void Move(string sourceFileName, string destFileName);

        /// <summary>
        /// Gets the file name and extension of the specified path string.
        /// </summary>
        /// <param name="path">String. The path string from which to obtain the file name and extension.</param>
        /// <returns>System.String. Consisting of the characters after the last directory character in path. 
        /// If the last character of path is a directory or volume separator character, this method returns System.String.Empty. 
        /// If path is null, this method returns null.</returns>
        string GetFileName(string path);

        /// <summary>
        /// Returns the directory information for the specified path string.
        /// </summary>
        /// <param name="path">The path of a file or directory.</param>
        /// <returns>Directory information for path, or null if path denotes a root directory or is null. 
        /// Returns System.String.Empty if path does not contain directory information.</returns>
        string GetDirectoryName(string path);

        /// <summary>
        /// Gets the root directory information from the specified path.
        /// </summary>
        /// <param name="path">The path from which to get the root directory information.</param>
        /// <returns>The root directory of path, such as "C:\", or null if path is null, 
        /// or an empty string if path does not contain root directory information.To get the root directory name of a file or directory that exists, use the GetPathRoot(DirectoryInfo) method.
        /// </returns>
        string GetPathRoot(string path);

        /// <summary>
        /// Returns the extension of the specified path string.
        /// The returned value includes the period (".") character of the extension except when you use null.
        /// </summary>
        /// <param name="path">The path string from which to get the extension.</param>
        /// <returns>The extension of the specified path (including the period "."), or null, or System.String.Empty. If path is null, 
        /// this method returns null. If path does not have extension information, this method returns System.String.Empty.</returns>
        string GetExtension(string path);
    }
}
