/*
 * Exposes the React build output embedded in this assembly as an OWIN file system by mapping
 * request paths onto dotted embedded-resource names.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Owin.FileSystems;

using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.WebUI
{
    public class FileSystem : IFileSystem
    {
        private readonly string prefix;
        private readonly EmbeddedResourceFileSystem embeddedResourceFileSystem = new EmbeddedResourceFileSystem();

        public FileSystem()
        {
            prefix = Assembly.GetExecutingAssembly().GetName().Name + ".react.build";
        }

        public bool TryGetFileInfo(string subpath, out IFileInfo fileInfo)
        {
            Guard.ArgumentNotNullOrWhiteSpace(subpath, "subpath");
            // Example: for assembly name A, subpath "/static/app.js" becomes
            // "/A.react.build.static.app.js".
            var actualSubpath = "/" + prefix + subpath.Replace("/", ".");
            return embeddedResourceFileSystem.TryGetFileInfo(actualSubpath, out fileInfo);
        }

        public bool TryGetDirectoryContents(string subpath, out IEnumerable<IFileInfo> contents)
        {
            // Unlike file lookups, directory listings pass the subpath through without adding the
            // prefix.
            return embeddedResourceFileSystem.TryGetDirectoryContents(subpath, out contents);
        }
    }
}
