namespace IXVEVO.Ralvidor.Common.Utility {
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System;
    using System.IO.Compression;

    /// <summary>
    /// Direct pass-throughs to Directory; System.IO exceptions reach the caller unchanged.
    /// </summary>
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
            // On .NET Framework 4.5 this throws if a file being extracted already exists in the
            // destination.
            ZipFile.ExtractToDirectory(sourceArchiveFileName, destinationDirectoryName);
        }

        public ICollection<string> Contents(string sourceArchiveFileName) {

            List<string> contents = new List<string>();
            try {
                using (var archive = ZipFile.OpenRead(sourceArchiveFileName)) {
                    foreach (var entry in archive.Entries) {
                        // Name holds the file name only, without its folder path; a directory
                        // entry gives an empty name.
                        contents.Add(entry.Name);
                    }
                }
            } catch(Exception) {
                // Any failure, including a missing or corrupt archive, yields an empty list and
                // drops names already read, so an unreadable archive looks the same as an empty
                // one.
                contents.Clear();
            }
            return contents;
        }
    }
}
