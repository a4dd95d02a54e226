/*
 * Builds pipelines by xFormId. The internal variant takes no ConfigItemRequest, and its config
 * item and exception handler default to null.
 */
namespace MelteRo.Pipes
{
    internal interface IPipelineFactory
    {
        IPipeline BuildInternalPipeline(string xFormId, DeviceAccess access, RequestOptions options, ConfigItem internalConfigItem = null, IPipelineExceptionHandler exceptionHandler = null);
        IPipeline BuildPipeline(string xFormId, DeviceAccess access, ConfigItemRequest configItemRequest, RequestOptions options);
    }
}
