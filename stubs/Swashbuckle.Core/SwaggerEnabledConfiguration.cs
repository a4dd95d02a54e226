// Stand-in for Swashbuckle.Core's SwaggerEnabledConfiguration.EnableSwaggerUi: maps swagger/ui/index to a
// plain HTML page listing the operations of the document (no Swagger UI scripts).
using System.Web.Http;

namespace Swashbuckle.Application
{
    public class SwaggerEnabledConfiguration
    {
        private readonly HttpConfiguration httpConfig;
        private readonly SwaggerDocsConfig config;

        internal SwaggerEnabledConfiguration(HttpConfiguration httpConfig, SwaggerDocsConfig config)
        {
            this.httpConfig = httpConfig;
            this.config = config;
        }

        public void EnableSwaggerUi()
        {
            httpConfig.Routes.MapHttpRoute("swagger_ui", "swagger/ui/index", null, null, new SwaggerUiHandler(config));
        }
    }
}
