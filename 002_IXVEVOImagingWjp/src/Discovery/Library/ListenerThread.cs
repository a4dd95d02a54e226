/*
 * Wraps one IListener in a background thread whose Run loop polls the listener's State: while it
 * is Running the loop calls listener.Start, and otherwise it sleeps one second and checks again.
 * Start, Stop and Shutdown, called from other threads, only change that State or the shutdown
 * flag, so the thread built in the constructor is started once and the loop reacts on its next
 * pass. When the loop ends, through Shutdown or an exception from listener.Start, the listener is
 * disposed and the field cleared, so later calls find it null and only log.
 */
namespace IXVEVO.Imaging.Wjp.Discovery.Library
{
    using System.Threading;
    using IXVEVO.Imaging.Wjp.Discovery.Client;
    using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

    /// <summary>
    /// Runs one listener on a background thread while its state is Running, and again each time Start
    /// sets Running after a Stop, until Shutdown is called.
    /// </summary>
    public class ListenerThread
    {
        private IListener listener;
        private Thread listenerThread;
        /// <summary>
        /// Set when Start, Stop or Shutdown catches a DiscoveryException or ThreadStateException;
        /// nothing in this class clears it, and failures inside Run don't set it.
        /// </summary>
        private bool exception;
        /// <summary>
        /// Written by Shutdown and read by Run at the top of each pass, so the loop ends only after
        /// the current listener.Start call returns or the current one-second sleep finishes.
        /// </summary>
        private bool shutdown;
        private ITracer tracer;

        public bool Exception
        {
            get
            {
                return exception;
            }
        }
        public ListenerThread(IListener listener)
        {
            tracer = InstrumentationFactory.CreateTracer(typeof(ListenerThread));

            this.listener = listener;            listenerThread = new Thread(new ThreadStart(this.Run));

            // The name joins the class name with the listener's Name, so each listener's thread
            // carries its own name.
            listenerThread.Name = typeof(ListenerThread).Name + listener.Name;

            // As a background thread it doesn't keep the process alive if Run is still looping
            // when the foreground threads end.
            listenerThread.IsBackground = true;
        }

        /// <summary>
        /// Start the listener.
        /// </summary>
        public void Start()
        {
            try
            {
                if(listener == null)
                {
                    tracer.Warning("Start() - Listener was NULL and could not be started.");
                    return;
                }

                // The state is set to Running before the thread starts, so Run starts the listener
                // on its first pass.
                listener.State = ListenerState.Running;
                tracer.Debug("Start() - " + listener.Name + " ListenerState = Running");

                // Start the thread
                if (listenerThread.ThreadState.Equals(ThreadState.Unstarted | ThreadState.Background))
                {
                    listenerThread.Start();
                    tracer.Debug("Start() - " + listener.Name + " Thread was Started.");
                }
            }
            catch (DiscoveryException e)
            {
                tracer.Warning("Start() - " + listener.Name + ": DiscoveryException caught", e);
                exception = true;
            }
            catch (ThreadStateException e)
            {
                tracer.Warning("Start() - " + listener.Name + ": ThreadStateException caught", e);
                exception = true;
            }

        }

        /// <summary>
        /// Stop the listener thread.
        /// </summary>
        public void Stop()
        {
            try
            {
                if (listener != null)
                {
                    // Run sees Stopped and leaves the listener idle until Start sets Running
                    // again.
                    listener.State = ListenerState.Stopped;
                    tracer.Debug("Stop() - " + listener.Name + " ListenerState = Stopped");
                }
                else
                {
                    tracer.Debug("Stop() - Listener was NULL and likely already Shutdown");
                }
            }
            catch (DiscoveryException e)
            {
                tracer.Warning("Stop() - " + listener.Name + ": DiscoveryException caught", e);
                exception = true;
            }
            catch (ThreadStateException e)
            {
                tracer.Warning("Stop() - " + listener.Name + ": ThreadStateException caught", e);
                exception = true;
            }
        }

        public void Shutdown()
        {
            try
            {
                if (listener != null)
                {
                    listener.State = ListenerState.Stopped;
                    tracer.Debug("Shutdown() - " + listener.Name + " ListenerState = Stopped");
                }
                else
                {
                    tracer.Debug("Shutdown() - Listener was NULL and likely already Shutdown");
                }

                shutdown = true;
                tracer.Debug("Shutdown() - Shutdown = true");

            }
            catch (DiscoveryException e)
            {
                tracer.Warning("Shutdown() - " + listener.Name + ": An error occurred in Shutdown", e);
                exception = true;
            }
            catch (ThreadStateException e)
            {
                tracer.Warning("Shutdown() - " + listener.Name + ": An error occurred in Shutdown", e);
                exception = true;
            }
        }

        /// <summary>
        /// Run function that is executed.
        /// </summary>
        private void Run()
        {
            while (!shutdown)
            {
                // If listener.Start returns while the state is still Running, the next pass calls
                // it again; the listener is left idle only once Stop or Shutdown has set Stopped.
                if (listener.State == ListenerState.Running)
                {
                    try
                    {
                        listener.Start();
                        tracer.Debug("Run() - " + listener.Name + " was Started");
                    }
                    catch (System.Exception e)
                    {
                        tracer.Error("Run() - An unexpected Error occurred in " + listener.Name, e);
                        // Any exception from the listener ends the loop for good and takes the
                        // same disposal path as Shutdown; Start can't restart it because the
                        // listener field is cleared below.
                        break;
                    }
                }
                else
                {
                    Thread.Sleep(1000);
                }
            }

            tracer.Debug("Run() - " + listener.Name + " is exiting the Run() Loop and will be Shutdown.");
            listener.Dispose();
            listener = null;
            listenerThread.Join(2000);
            listenerThread = null;
        }
    }
}
