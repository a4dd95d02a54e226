/*
 * Stores, lists, reads and deletes files under one file-type folder inside the directory returned
 * by DirectoryFinder.GetDynamicConfigDirectory, with callers naming only a subdirectory and a file
 * name. Each public method builds an FVInfo that turns those names into a directory and a full
 * path, then hands it to a private helper that touches the disk. FVFile is a separate holder that
 * pairs a file name and directory with an MD5 value, kept as bytes and exposed as Base64 text.
 */
using System;
using System.IO;
using System.Collections.Generic;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Core.Framework
{
    public class FileVault : IFileStore
    {
        /// <summary>
        /// Size in bytes of the buffer that CopyFile fills and writes on each pass.
        /// </summary>
        private int fileChunk = 1024;

        public FileVault()
        {

        }

        /// <summary>
        /// Returns bare file names, not paths, and an empty collection when the directory does not
        /// exist.
        /// </summary>
        public ICollection<string> ListFiles(string subDir)
        {
            FVInfo fi = new FVInfo(FileType.FileStore, subDir);
            return ListFiles(fi);
        }

        /// <summary>
        /// Returns false and leaves the stored copy untouched if a file of that name already
        /// exists; the source stream is read from its current position and is not closed here, so
        /// the caller still owns it.
        /// </summary>
        public bool AddFile(string filename, FileStream file, string directory)
        {
            FVInfo fi = new FVInfo(FileType.FileStore, directory, filename);
            return AddFile(fi, file);
        }

        public string GetFileStoreDir(string subDir)
        {
            FVInfo fi = new FVInfo(FileType.FileStore, subDir);
            return fi.FullDirectory;
        }

        /// <summary>
        /// Deletes only the files directly inside the subdirectory; nested folders and the
        /// subdirectory itself are kept.
        /// </summary>
        public void Cleanup(string subDir)
        {
            FVInfo fi = new FVInfo(FileType.FileStore, subDir);
            ICollection<string> files = ListFiles(fi);
            foreach (string filename in files)
            {
                FVInfo fip = new FVInfo(FileType.FileStore, subDir, filename);
                File.Delete(fip.FullFilePath);
            }
        }

        /// <summary>
        /// Opens for reading while letting others read but not write; the caller must dispose the
        /// stream, and File.Open throws when the file is missing.
        /// </summary>
        public FileStream ReadFile(string filename, string subDir)
        {
            FVInfo fi = new FVInfo(FileType.FileStore, subDir, filename);
            return File.Open(fi.FullFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        /// <summary>
        /// Does nothing when the file is absent.
        /// </summary>
        public void DeleteFile(string filename, string subDir)
        {
            FVInfo fi = new FVInfo(FileType.FileStore, subDir, filename);
            DeleteFile(fi);
        }

        public bool FileExists(string filename, string subDir)
        {
            FVInfo fi = new FVInfo(FileType.FileStore, subDir, filename);
            return CheckFile(fi);
        }

        /// <summary>
        /// Returns null rather than a path when the file does not exist.
        /// </summary>
        public string GetFullFilename(string filename, string subDir)
        {
            FVInfo fi = new FVInfo(FileType.FileStore, subDir, filename);
            string filePath = null;
            if (CheckFile(fi))
            {
                filePath = fi.FullFilePath;
            }
            return filePath;
        }

        /// <summary>
        /// Derives paths in two steps: Directory joins the file type's string form with the
        /// subdirectory, and FullDirectory places that under the base directory, which the
        /// parameterless constructor reads once per instance.
        /// </summary>
        private class FVInfo
        {
            private FileType fType;
            private string subDir;
            private string dir;
            private string filename;

            public FVInfo()
            {
                dir = DirectoryFinder.GetDynamicConfigDirectory();
                fType = FileType.FileStore;
            }

            public FVInfo(FileType fType, string subDir): this()
            {
                this.fType = fType;
                this.subDir = subDir;
            }

            public FVInfo(FileType fType, string subDir, string filename) : this(fType, subDir)
            {
                Filename = filename;
            }

            /// <summary>
            /// Path.GetFileName keeps only the last path segment, so "a\b\scan.jpg" is stored as
            /// "scan.jpg"; it returns null only for null input, while a name ending in a separator
            /// such as "a\" becomes empty and only fails later, in FullFilePath.
            /// </summary>
            public string Filename
            {
                set
                {
                    string trim_filename = System.IO.Path.GetFileName(value);
                    if (trim_filename == null)
                    {
                        throw new ArgumentNullException(value, "The filename did not include a valid file");
                    }

                    this.filename = trim_filename;
                }
            }

            public string FullDirectory
            {
                get
                {
                    // TrimEnd removes trailing backslashes, so a subdirectory given as "scans\"
                    // yields the same path as "scans".
                    return Path.Combine(this.dir, Directory).TrimEnd('\\');
                }
            }

            public string Directory
            {
                get
                {
                    // Path.Combine returns the first part unchanged when subDir is empty, so an
                    // empty subDir addresses the file-type folder itself.
                    return Path.Combine(this.fType.ToString(), this.subDir).TrimEnd('\\');
                }
            }

            public string FullFilePath
            {
                get
                {
                    // Instances built with only a subdirectory leave filename unset, so asking
                    // them for a file path throws.
                    if (String.IsNullOrEmpty(filename))
                    {
                        throw new ArgumentNullException("Filename cannot be null");
                    }
                    return Path.Combine(FullDirectory, filename);
                }
            }
        }

        /// <summary>
        /// Checks for an existing file first so nothing is overwritten, and creates the directory
        /// on first use before File.Create makes the target.
        /// </summary>
        private bool AddFile(FVInfo fvInfo, FileStream file)
        {
            if (CheckFile(fvInfo))
            {
                return false;
            }

            if (!Directory.Exists(fvInfo.FullDirectory))
            {
                Directory.CreateDirectory(fvInfo.FullDirectory);
            }

            using (FileStream destFile = File.Create(fvInfo.FullFilePath))
            {
                CopyFile(file, destFile);
            }

            return true;
        }

        /// <summary>
        /// Copies until a read returns fewer bytes than the buffer holds: a 2500-byte source gives
        /// reads of 1024, 1024 and 452, and a 2048-byte source ends with a read of 0 that writes
        /// nothing.
        /// </summary>
        private void CopyFile(FileStream inFile, FileStream outFile)
        {
            byte[] fileByteArray = new byte[fileChunk];
            int readCount = 0;
            do
            {
                readCount = inFile.Read(fileByteArray, 0, fileByteArray.Length);
                outFile.Write(fileByteArray, 0, readCount);
            }
            while (readCount == fileChunk);
        }

        private bool CheckFile(FVInfo fvInfo)
        {
            if (File.Exists(fvInfo.FullFilePath))
            {
                return true;
            }
            return false;
        }

        private void DeleteFile(FVInfo fvInfo)
        {
            if (CheckFile(fvInfo))
            {
                File.Delete(fvInfo.FullFilePath);
            }
        }

        private ICollection<string> ListFiles(FVInfo fvInfo)
        {
            List<string> files = new List<string>();
            if (Directory.Exists(fvInfo.FullDirectory))
            {
                // GetFiles without a search option lists only the top level of the directory.
                string[] filePaths = Directory.GetFiles(fvInfo.FullDirectory);
                foreach (string filePath in filePaths)
                {
                    files.Add(Path.GetFileName(filePath));
                }
            }

            return files;
        }
    }

    /// <summary>
    /// Plain data holder; the MD5 bytes are neither computed nor checked here.
    /// </summary>
    public class FVFile
    {
        private string filename;
        private string directory;
        private byte[] md5;

        public FVFile()
        { }

        public FVFile(string filename, string directory, byte[] md5)
        {
            this.filename = filename;
            this.directory = directory;
            this.md5 = md5;
        }

        /// <summary>
        /// The md5 text must be Base64, the same form that MD5String returns.
        /// </summary>
        public FVFile(string filename, string directory, string md5)
        {
            this.filename = filename;
            this.directory = directory;
            this.md5 = StringToByteArray(md5);
        }

        public string Filename
        {
            get { return filename; }
            set { filename = value; }
        }

        public string Directory
        {
            get { return directory; }
            set { directory = value; }
        }

        public byte[] MD5
        {
            get { return md5; }
            set { md5 = value; }
        }

        /// <summary>
        /// Converts through Base64 on each access; a value that is not valid Base64 makes
        /// Convert.FromBase64String throw FormatException, and reading while md5 is null makes
        /// ToBase64String throw.
        /// </summary>
        public string MD5String
        {
            get
            {
                return ByteArrayToString(md5);
            }
            set
            {
                md5 = StringToByteArray(value);
            }
        }

        private string ByteArrayToString(byte[] byteArray)
        {
            string retVal = Convert.ToBase64String(byteArray);
            return retVal;
        }

        private byte[] StringToByteArray(string str)
        {
            byte[] retVal = Convert.FromBase64String(str); ;
            return retVal;
        }
    }
}
