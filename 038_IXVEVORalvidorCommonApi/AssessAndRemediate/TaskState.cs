namespace IXVEVO.Ralvidor.Common.Api.Proxy.AssessAndRemediate
{
    /// <summary>
    /// The state of a task.
    /// </summary>
    public enum TaskState
    {
        Failed
    }
}
