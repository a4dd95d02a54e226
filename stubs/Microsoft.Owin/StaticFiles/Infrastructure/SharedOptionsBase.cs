// Stand-in for Katana's shared static-file options: the file system the files come from.
using Microsoft.Owin.FileSystems;

namespace Microsoft.Owin.StaticFiles.Infrastructure
{
    public abstract class SharedOptionsBase
    {
        public IFileSystem FileSystem { get; set; }
    }
}
