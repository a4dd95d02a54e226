namespace IXVEVO.Ralvidor.Connector.Base
{
    using System.Threading.Tasks;
    using Common.Api.Proxy;

    /// <summary>
    /// IWorkResultResponder is the interface for something that can
    /// post work results to the cloud service.
    /// </summary>
    public interface IWorkResultResponder : IConnectorModule
    {
        /// <summary>
        /// Posts the result.
        /// </summary>
        /// <param name="workResult">the work result to post</param>
        /// <returns>a task to await on</returns>
        Task PostResult(WorkResult workResult);
    }
}
