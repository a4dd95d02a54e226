namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The answer to work that needs none.
    /// </summary>
    public class UnknownWorkResponse
    {
    }
}
