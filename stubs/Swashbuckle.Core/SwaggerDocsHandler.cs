// Stand-in for Swashbuckle.Core's SwaggerDocsHandler: answers swagger/docs/{apiVersion} with the Swagger 2.0
// document (JSON), or 404 for a version the configuration does not hold.
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Swashbuckle.Swagger;

namespace Swashbuckle.Application
{
    internal class SwaggerDocsHandler : HttpMessageHandler
    {
        private readonly SwaggerDocsConfig config;

        public SwaggerDocsHandler(SwaggerDocsConfig config)
        {
            this.config = config;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var swagger = new SwaggerGenerator(config).GetSwagger(request, (string)request.GetRouteData().Values["apiVersion"]);
            var response = swagger == null
                ? new HttpResponseMessage(HttpStatusCode.NotFound) { Content = new StringContent("Unknown API version") }
                : new HttpResponseMessage { Content = new StringContent(swagger.ToString(), Encoding.UTF8, "application/json") };
            return Task.FromResult(response);
        }
    }
}
