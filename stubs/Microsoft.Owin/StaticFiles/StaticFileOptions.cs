// Stand-in for Katana's StaticFileOptions: the content types the file server knows.
using Microsoft.Owin.StaticFiles.ContentTypes;

namespace Microsoft.Owin.StaticFiles
{
    public class StaticFileOptions
    {
        public FileExtensionContentTypeProvider ContentTypeProvider { get; set; } = new FileExtensionContentTypeProvider();
    }
}
