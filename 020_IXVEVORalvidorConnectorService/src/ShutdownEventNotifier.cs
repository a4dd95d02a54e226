/*
 * Turns the exit signal's ProgramExit event into an awaitable Task. The constructor subscribes,
 * the first event completes Notification with its arguments, and Dispose unsubscribes.
 */
using System;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Service
{
    public class ShutdownEventNotifier : IDisposable
    {
        private readonly TaskCompletionSource<EventArgs> completionSource;
        private readonly IExitSignal exitSignal = ExitSignalFactory.Create();

        public ShutdownEventNotifier()
        {
            this.completionSource = new TaskCompletionSource<EventArgs>();
            this.exitSignal.ProgramExit += OnEvent;
        }

        public void OnEvent(object sender, EventArgs args)
        {
            // A second event would throw InvalidOperationException, since the task can complete
            // only once.
            this.completionSource.SetResult(args);
        }

        public Task<EventArgs> Notification => this.completionSource.Task;

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool isDisposing)
        {
            if (isDisposing && this.exitSignal != null)
            {
                this.exitSignal.ProgramExit -= this.OnEvent;
            }
        }
    }
}
