/*
 * Thin wrappers behind IFile, IDirectory and IZipFile that forward to the System.IO File,
 * Directory, Path and ZipFile types, so callers can substitute other implementations. Most members
 * pass arguments and results through unchanged, so System.IO exceptions reach the caller. Two
 * members add logic: granting an account full control over a directory, and listing an archive's
 * entry names, which turns any failure into an empty list. None of the classes hold state.
 */
namespace IXVEVO.Ralvidor.Common.Utility {
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System;
    using System.IO.Compression;
    using System.Security.AccessControl;

    /// <summary>
    /// Direct pass-throughs to File, Directory and Path; System.IO exceptions reach the caller unchanged.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class FileWrapper : IFile {
        public void WriteAllText(string path, string contents) {
            File.WriteAllText(path, contents);
        }

        public byte[] ReadAllBytes(string path) {
            return File.ReadAllBytes(path);
        }

        public string ReadAllText(string path) {
            return File.ReadAllText(path);
        }

        public bool Exists(string path) {
            return File.Exists(path);
        }

        /// <summary>
        /// Directory.CreateDirectory also succeeds when the directory already exists, returning its
        /// DirectoryInfo.
        /// </summary>
        public DirectoryInfo CreateDirectory(string uploadDirectory) {
            return Directory.CreateDirectory(uploadDirectory);
        }

        public bool DirectoryExists(string directory) {
            return Directory.Exists(directory);
        }

        public void Delete(string path) {
            File.Delete(path);
        }

        /// <summary>
        /// Reads the directory's current ACL, adds an Allow rule giving the account FullControl,
        /// and writes it back. ContainerInherit with ObjectInherit and PropagationFlags.None make
        /// the rule reach subfolders and files as well as the directory itself.
        /// </summary>
        public void AddAccountPermissionsToDirectory(string userName, string directory) {
            DirectorySecurity directorySecurity = Directory.GetAccessControl(directory);
            directorySecurity.AddAccessRule(new FileSystemAccessRule(userName, FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
            // Without this call the added rule stays only in the in-memory DirectorySecurity
            // object.
            Directory.SetAccessControl(directory, directorySecurity);
        }

        public void Move(string sourceFileName, string destFileName) {
            File.Move(sourceFileName, destFileName);
        }

        public string GetFileName(string path) {
            return Path.GetFileName(path);
        }

        public string GetDirectoryName(string path) {
            return Path.GetDirectoryName(path);
        }

        public string GetPathRoot(string path) {
            return Path.GetPathRoot(path);
        }

        public string GetExtension(string path) {
            return Path.GetExtension(path);
        }
    }

    [ExcludeFromCodeCoverage]
    public class DirectoryWrapper : IDirectory {
        public string[] GetFiles(string path) {
            return Directory.GetFiles(path);
        }

        public string[] GetFiles(string path, string pattern) {
            return Directory.GetFiles(path, pattern);
        }

        public string[] GetDirectories(string path) {
            return Directory.GetDirectories(path);
        }

        public IEnumerable<string> EnumerateFiles(string path) {
            return Directory.EnumerateFiles(path);
        }

        public bool Exists(string path) {
            return Directory.Exists(path);
        }

        public void Delete(string path, bool recursive) {
            Directory.Delete(path, recursive);
        }

        public void CreateDirectory(string path) {
            Directory.CreateDirectory(path);
        }
    }

    public class ZipFileWrapper : IZipFile {
        public void ExtractToDirectory(string sourceArchiveFileName, string destinationDirectoryName) {
            ZipFile.ExtractToDirectory(sourceArchiveFileName, destinationDirectoryName);
        }

        public ICollection<string> Contents(string sourceArchiveFileName) {

            List<string> contents = new List<string>();
            // Collects entry Name rather than FullName, so same-named files in different folders
            // appear twice and folder entries give empty strings.
            try {
                using (var archive = ZipFile.OpenRead(sourceArchiveFileName)) {
                    foreach (var entry in archive.Entries) {
                        contents.Add(entry.Name);
                    }
                }
            } catch(Exception) {
                // On any failure, such as a missing or corrupt archive, names gathered so far are
                // discarded, so callers get an empty list instead of an exception or a partial
                // one.
                contents.Clear();
            }
            return contents;
        }
    }
}
