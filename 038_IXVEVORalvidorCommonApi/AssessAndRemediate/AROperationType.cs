namespace IXVEVO.Ralvidor.Common.Api.Proxy.AssessAndRemediate
{
    /// <summary>
    /// Whether to assess only or to assess and remediate.
    /// </summary>
    public enum AROperationType
    {
        Assess,
        AssessAndRemediate
    }
}
