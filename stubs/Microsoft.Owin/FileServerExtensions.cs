// Stand-in for Katana's FileServerExtensions: a middleware that answers GET and HEAD with the file
// of that path from the options' file system ("/" gives the default file), and passes on whatever
// it has no typed file for.
using System.Threading.Tasks;
using Microsoft.Owin.StaticFiles;

namespace Owin
{
    public static class FileServerExtensions
    {
        public static IAppBuilder UseFileServer(this IAppBuilder builder, FileServerOptions options)
        {
            return builder.Use((context, next) =>
            {
                var path = context.Request.Path;
                if (path.EndsWith("/"))
                {
                    path += options.DefaultFileName;
                }
                if ((context.Request.Method != "GET" && context.Request.Method != "HEAD")
                    || !options.StaticFileOptions.ContentTypeProvider.TryGetContentType(path, out var contentType)
                    || !options.FileSystem.TryGetFileInfo(path, out var file) || file.IsDirectory)
                {
                    return next();
                }
                context.Response.StatusCode = 200;
                context.Response.ContentType = contentType;
                context.Response.Headers["Last-Modified"] = new[] { file.LastModified.ToUniversalTime().ToString("R") };
                using (var stream = file.CreateReadStream())
                {
                    stream.CopyTo(context.Response.Body);
                }
                return Task.FromResult(0);
            });
        }
    }
}
