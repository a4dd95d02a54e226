/*
 * Tracks work streams keyed by SDA id and pending work items keyed by id. Each work item is a
 * TaskCompletionSource of WorkResponse that can be created, fetched or removed.
 */
namespace IXVEVO.Ralvidor.Connector.Base.SDA
{
    using System.Threading.Tasks;
    using IXVEVO.Ralvidor.Connector.Base.SDA.Models;

    public interface IWorkStreamManager
    {
        TaskCompletionSource<WorkResponse> CreateTaskWork(string workItemId);

        WorkStream CreateWorkStream(string sdaId, string connectionId);

        TaskCompletionSource<WorkResponse> GetTaskWork(string workItemId);

        WorkStream GetWorkStream(string sdaId);

        bool RemoveTaskWork(string workItemId);

        void RemoveWorkStream(string sdaId);
    }
}
