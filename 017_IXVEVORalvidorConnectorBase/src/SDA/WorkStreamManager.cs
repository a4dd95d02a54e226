namespace IXVEVO.Ralvidor.Connector.Base.SDA
{
    using System;
    using System.Collections.Concurrent;
    using System.Threading.Tasks;
    using IXVEVO.Ralvidor.Connector.Base.SDA.Models;

    /// <summary>
    /// Keeps the hub connection of each agent, and the pending work items that a result arriving
    /// on the hub completes.
    /// </summary>
    public class WorkStreamManager : IWorkStreamManager
    {
        private readonly ConcurrentDictionary<string, WorkStream> workStreams = new ConcurrentDictionary<string, WorkStream>();
        private readonly ConcurrentDictionary<string, TaskCompletionSource<WorkResponse>> taskWork = new ConcurrentDictionary<string, TaskCompletionSource<WorkResponse>>();

        /// <summary>
        /// A new agent id, for an agent that announces itself without one: 16 characters, the length the
        /// relay routes accept.
        /// </summary>
        public static string GenerateSdaDeviceId()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 16);
        }

        public TaskCompletionSource<WorkResponse> CreateTaskWork(string workItemId)
        {
            return this.taskWork.GetOrAdd(workItemId, id => new TaskCompletionSource<WorkResponse>());
        }

        public WorkStream CreateWorkStream(string sdaId, string connectionId)
        {
            var stream = new WorkStream { SdaId = sdaId, ClientId = connectionId };
            this.workStreams[sdaId] = stream;
            return stream;
        }

        public TaskCompletionSource<WorkResponse> GetTaskWork(string workItemId)
        {
            TaskCompletionSource<WorkResponse> work;
            return workItemId != null && this.taskWork.TryGetValue(workItemId, out work) ? work : null;
        }

        public WorkStream GetWorkStream(string sdaId)
        {
            WorkStream stream;
            return sdaId != null && this.workStreams.TryGetValue(sdaId, out stream) ? stream : null;
        }

        public bool RemoveTaskWork(string workItemId)
        {
            return this.taskWork.TryRemove(workItemId, out _);
        }

        public void RemoveWorkStream(string sdaId)
        {
            this.workStreams.TryRemove(sdaId, out _);
        }
    }
}
