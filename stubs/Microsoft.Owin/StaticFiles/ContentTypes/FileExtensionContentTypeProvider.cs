// Stand-in for Katana's FileExtensionContentTypeProvider: content types by file extension, for the
// common web file types; a file whose extension is not mapped is not served.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Owin.StaticFiles.ContentTypes
{
    public class FileExtensionContentTypeProvider
    {
        public IDictionary<string, string> Mappings { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".html", "text/html" },
            { ".htm", "text/html" },
            { ".js", "application/javascript" },
            { ".css", "text/css" },
            { ".map", "application/octet-stream" },
            { ".txt", "text/plain" },
            { ".xml", "text/xml" },
            { ".png", "image/png" },
            { ".jpg", "image/jpeg" },
            { ".gif", "image/gif" },
            { ".svg", "image/svg+xml" },
            { ".ico", "image/x-icon" },
            { ".woff", "application/font-woff" },
            { ".woff2", "font/woff2" },
            { ".ttf", "application/octet-stream" },
            { ".eot", "application/vnd.ms-fontobject" },
        };

        public bool TryGetContentType(string subpath, out string contentType)
        {
            return Mappings.TryGetValue(Path.GetExtension(subpath) ?? string.Empty, out contentType);
        }
    }
}
