// Stand-in for Swashbuckle.Core's SwaggerUiHandler: answers swagger/ui/index with a plain HTML page listing each
// operation of the document (method, path, summary, parameters). No Swagger UI scripts are shipped.
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Swashbuckle.Swagger;

namespace Swashbuckle.Application
{
    internal class SwaggerUiHandler : HttpMessageHandler
    {
        private readonly SwaggerDocsConfig config;

        public SwaggerUiHandler(SwaggerDocsConfig config)
        {
            this.config = config;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var swagger = new SwaggerGenerator(config).GetSwagger(request, config.Version);
            var html = new StringBuilder("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>")
                .Append(WebUtility.HtmlEncode(config.Title)).Append("</title></head><body><h1>").Append(WebUtility.HtmlEncode(config.Title))
                .Append("</h1><p><a href=\"../docs/").Append(WebUtility.HtmlEncode(config.Version)).Append("\">Swagger 2.0 document</a></p>")
                .Append("<table><tr><th>Method</th><th>Path</th><th>Summary</th><th>Parameters</th></tr>");
            foreach (var path in ((JObject)swagger["paths"]).Properties())
            {
                foreach (var operation in ((JObject)path.Value).Properties())
                {
                    var parameters = operation.Value["parameters"].Select(p => p["name"] + " (" + p["in"] + ")");
                    html.Append("<tr><td>").Append(operation.Name.ToUpperInvariant()).Append("</td><td>").Append(WebUtility.HtmlEncode(path.Name))
                        .Append("</td><td>").Append(WebUtility.HtmlEncode((string)operation.Value["summary"]))
                        .Append("</td><td>").Append(WebUtility.HtmlEncode(string.Join(", ", parameters))).Append("</td></tr>");
                }
            }

            html.Append("</table></body></html>");
            return Task.FromResult(new HttpResponseMessage { Content = new StringContent(html.ToString(), Encoding.UTF8, "text/html") });
        }
    }
}
