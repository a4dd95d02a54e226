namespace IXVEVO.Ralvidor.Common.Api.Proxy.AssessAndRemediate
{
    /// <summary>
    /// An item to assess, with its parameters.
    /// </summary>
    public class ARConfigItem : ConfigItem
    {
    }
}
