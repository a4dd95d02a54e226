/*
 * Keeps a thread-safe table of in-flight EAP device requests, keyed by MCO request id. A request's
 * context is added before submission, then gets its EAP task attached. It is removed once, when
 * its completion is handled, so a second removal for the same id returns null.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    class ActiveEapDeviceRequestTable : IActiveEapDeviceRequestTable
    {
        /// <summary>
        /// Concurrent so that submitting threads and completion callbacks can touch the table at
        /// the same time without extra locking.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, EapDeviceRequestTaskContext> taskContexts;

        public ActiveEapDeviceRequestTable()
        {
            taskContexts = new ConcurrentDictionary<Guid, EapDeviceRequestTaskContext>();
        }

        /// <summary>
        /// Returns false when the id is already present, and the existing context is left in place.
        /// </summary>
        internal bool TryAddEapDeviceRequest(Guid id, EapDeviceRequestTaskContext context)
        {
            return taskContexts.TryAdd(id, context);
        }

        public void AttachEapTask(Guid id, EapDeviceRequestTaskContext context, Task eapTask)
        {
            // If the id is missing, the given context is stored as is. If present, only the task
            // on the stored context is replaced, so the context added first stays in the table.
            taskContexts.AddOrUpdate(id, context, (existingKey, currentValue) =>
            {
                currentValue.EapTask = eapTask;
                return currentValue;
            });
        }

        public EapDeviceRequestTaskContext TryRemove(Guid id)
        {
            // When the id is absent the out value stays null, which callers treat as a missing
            // request.
            taskContexts.TryRemove(id, out EapDeviceRequestTaskContext context);
            return context;
        }
    }

    /// <summary>
    /// Carries everything the completion handler needs: the completion source the caller awaits,
    /// the original and translated requests, and a stopwatch started at submission for elapsed-time
    /// metrics.
    /// </summary>
    [ExcludeFromCodeCoverage]
    class EapDeviceRequestTaskContext
    {
        public TaskCompletionSource<InternalDeviceResponse> Tcs { get; set; }
        public InternalDeviceRequest DeviceRequest { get; set; }

        public McoTranslation.Message.IMcoDeviceRequest McoDeviceRequest { get; set; }
        public Task EapTask { get; set; }

        public System.Diagnostics.Stopwatch StopWatch { get; set; }
    }
}
