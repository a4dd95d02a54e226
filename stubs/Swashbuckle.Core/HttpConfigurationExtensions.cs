// Stand-in for Swashbuckle.Core's HttpConfigurationExtensions.EnableSwagger: maps swagger/docs/{apiVersion}
// to the Swagger 2.0 document of the API that this configuration serves.
using System;
using System.Web.Http;

namespace Swashbuckle.Application
{
    public static class HttpConfigurationExtensions
    {
        public static SwaggerEnabledConfiguration EnableSwagger(this HttpConfiguration httpConfig, Action<SwaggerDocsConfig> configure)
        {
            var config = new SwaggerDocsConfig();
            configure(config);
            httpConfig.Routes.MapHttpRoute("swagger_docs", "swagger/docs/{apiVersion}", null, null, new SwaggerDocsHandler(config));
            return new SwaggerEnabledConfiguration(httpConfig, config);
        }
    }
}
