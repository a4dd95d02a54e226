// Stand-in for Katana's IFileInfo: a file the static file server can send.
using System;
using System.IO;

namespace Microsoft.Owin.FileSystems
{
    public interface IFileInfo
    {
        long Length { get; }

        string Name { get; }

        DateTime LastModified { get; }

        bool IsDirectory { get; }

        Stream CreateReadStream();
    }
}
