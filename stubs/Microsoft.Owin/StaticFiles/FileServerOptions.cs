// Stand-in for Katana's FileServerOptions: the files to serve and how to type them.
using Microsoft.Owin.StaticFiles.Infrastructure;

namespace Microsoft.Owin.StaticFiles
{
    public class FileServerOptions : SharedOptionsBase
    {
        public StaticFileOptions StaticFileOptions { get; } = new StaticFileOptions();

        /// <summary>The file sent for a request of a folder ("/").</summary>
        public string DefaultFileName { get; set; } = "index.html";
    }
}
