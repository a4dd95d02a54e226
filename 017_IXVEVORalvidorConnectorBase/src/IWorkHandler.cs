namespace IXVEVO.Ralvidor.Connector.Base
{
    using System.Threading;
    using System.Threading.Tasks;
    using Common.Api.Proxy;

    /// <summary>
    /// WorkHandler is a base class for handling work.  It simplifies creating new work item processing.
    /// </summary>
    public interface IWorkHandler
    {
        /// <summary>
        /// Gets the type of work this handler handles.
        /// </summary>
        WorkType WorkType { get; }

        /// <summary>
        /// Handle Work
        /// </summary>
        /// <param name="work">The work to handle.</param>
        /// <param name="cancelToken">allows for cancelation of the work</param>
        /// <returns>a task to await</returns>
        Task HandleAsync(Work work, CancellationToken cancelToken);
    }
}
