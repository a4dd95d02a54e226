// Stand-in for Katana's EmbeddedResourceFileSystem: files are the manifest resources of the
// assembly that created it; "/a.b.js" is the resource "a.b.js" (no base namespace).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Microsoft.Owin.FileSystems
{
    public class EmbeddedResourceFileSystem : IFileSystem
    {
        private readonly Assembly assembly;
        private readonly DateTime lastModified;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EmbeddedResourceFileSystem()
        {
            assembly = Assembly.GetCallingAssembly();
            lastModified = string.IsNullOrEmpty(assembly.Location) ? DateTime.UtcNow : File.GetLastWriteTimeUtc(assembly.Location);
        }

        public bool TryGetFileInfo(string subpath, out IFileInfo fileInfo)
        {
            var name = subpath.TrimStart('/');
            fileInfo = assembly.GetManifestResourceNames().Contains(name) ? new ResourceFileInfo(assembly, name, lastModified) : null;
            return fileInfo != null;
        }

        public bool TryGetDirectoryContents(string subpath, out IEnumerable<IFileInfo> contents)
        {
            // Resource names hold no folders, so only the root lists anything.
            contents = subpath == "/" ? assembly.GetManifestResourceNames().Select(n => (IFileInfo)new ResourceFileInfo(assembly, n, lastModified)).ToList() : null;
            return contents != null;
        }

        private class ResourceFileInfo : IFileInfo
        {
            private readonly Assembly assembly;

            public ResourceFileInfo(Assembly assembly, string name, DateTime lastModified)
            {
                this.assembly = assembly;
                Name = name;
                LastModified = lastModified;
                using (var stream = assembly.GetManifestResourceStream(name))
                {
                    Length = stream.Length;
                }
            }

            public long Length { get; }

            public string Name { get; }

            public DateTime LastModified { get; }

            public bool IsDirectory => false;

            public Stream CreateReadStream()
            {
                return assembly.GetManifestResourceStream(Name);
            }
        }
    }
}
