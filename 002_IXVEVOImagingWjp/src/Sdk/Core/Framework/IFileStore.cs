using System;
using System.Collections.Generic;
using System.IO;

namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
	#region Documentation

	/// <summary>
	/// Describes an object that provides access to a file by name, and
	/// maintains the file contents on behalf of the user.
	/// </summary>
	#endregion
    public interface IFileStore
    {
		#region Public Methods

        /// <summary>
        /// Every member except AddFile locates files by a filename plus a subDir, so the same
        /// filename under two subDirs names two separate files. Calls on one file must pass the
        /// same subDir used to list it. AddFile takes a directory instead, and it refuses to
        /// overwrite a file that already exists.
        /// </summary>
        ICollection<String> ListFiles(String subDir);

        // Allows you to specify your own filename- directory specified is created if it doesn't exist already, returns
        // false if filename already exists in the specified directory. Will NOT overwrite if file exists. 
        bool AddFile(String filename, FileStream file, String directory);

		/// <summary>
		/// Returns the absolute directory path in the file store that is used to
		/// store sub-directories.  This allows clients to access more directly
		/// the file storage mechanism
		/// </summary>
		/// <returns>The absolute directory path of the file store</returns>
		String GetFileStoreDir(String subDir);

		/// <summary>
		/// Gets the fully qualified name for the specified filename
		/// </summary>
		/// <param name="filename">The filename to fully quality</param>
		/// <returns>The fully qualified filename that is stored within the 
		/// file store</returns>
		String GetFullFilename(String filename, String subDir);

		/// <summary>
		/// Cleans up the file store.  This should be invoked occasionally to delete
		/// invalid or temporary file types.
		/// </summary>
		void Cleanup(String subDir);

		/// <summary>
		/// Returns the file for reading if it is available
		/// </summary>
		/// <param name="filename">The filename</param>
		/// <returns>The file</returns>
		/// <exception cref="System.IO.FileNotFoundException">thrown when thefile does not exist in the store</exception>
		FileStream ReadFile(String filename, String subDir);

		/// <summary>
		/// Deletes the file
		/// </summary>
		/// <param name="filename">The filename</param>
		void DeleteFile(String filename, String subDir);

		/// <summary>
		/// Determines if the file exists in the store
		/// </summary>
		/// <param name="filename">The filename</param>
		bool FileExists(String filename, String subDir);

		#endregion

    }
}
