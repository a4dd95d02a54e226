/*
 * Adapts System.IO.FileInfo to IFileInfo, exposing only the file length in bytes.
 */
namespace IXVEVO.Ralvidor.Connector.Base
{
    using IXVEVO.Ralvidor.Common.Utility;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;

    [ExcludeFromCodeCoverage]
    public class FileInfoWrapper : IFileInfo
    {
        private FileInfo internalFileInfo;

        public FileInfoWrapper(FileInfo fileInfo)
        {
            this.internalFileInfo = fileInfo;
        }

        public long Length
        {
            get
            {
                // Read from the wrapped FileInfo, which throws FileNotFoundException if the file
                // does not exist.
                return this.internalFileInfo.Length;
            }
        }
    }
}
