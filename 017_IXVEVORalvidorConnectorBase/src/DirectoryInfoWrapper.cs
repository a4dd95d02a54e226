/*
 * Adapts System.IO.DirectoryInfo to IDirectoryInfo, listing a directory's immediate files and
 * subdirectories and wrapping each entry so callers stay on the interfaces.
 */
namespace IXVEVO.Ralvidor.Connector.Base
{
    using IXVEVO.Ralvidor.Common.Utility;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;

    [ExcludeFromCodeCoverage]
    public class DirectoryInfoWrapper : IDirectoryInfo
    {
        private readonly DirectoryInfo internalDirectoryInfo;

        public DirectoryInfoWrapper(string path)
        {
            this.internalDirectoryInfo = new DirectoryInfo(path);
        }

        public DirectoryInfoWrapper(DirectoryInfo info)
        {
            this.internalDirectoryInfo = info;
        }

        public IList<IFileInfo> GetFiles()
        {
            // Lists only the top level, without recursion; a missing directory makes
            // DirectoryInfo.GetFiles throw, and an empty one gives an empty list.
            FileInfo[] fileInfo = this.internalDirectoryInfo.GetFiles();
            List<IFileInfo> ret = new List<IFileInfo>();
            Array.ForEach(fileInfo, a => ret.Add(new FileInfoWrapper(a)));
            return ret;
        }

        public IList<IDirectoryInfo> GetDirectories()
        {
            DirectoryInfo[] fileInfo = this.internalDirectoryInfo.GetDirectories();
            List<IDirectoryInfo> ret = new List<IDirectoryInfo>();
            // Each subdirectory is wrapped again, so callers can list it in turn to walk deeper.
            Array.ForEach(fileInfo, a => ret.Add(new DirectoryInfoWrapper(a)));
            return ret;
        }
    }
}
