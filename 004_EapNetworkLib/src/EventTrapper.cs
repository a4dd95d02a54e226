/*
 * Shares receive-and-dispatch logic among the event trappers. A subclass's GetEventInfo blocks
 * until one event arrives, and WorkLoop routes that event to the callback registered for its
 * source address. The first Register call queues WorkLoop on the thread pool, and each pass queues
 * the next, so one chain of passes runs per instance. Every access to the registrations dictionary
 * is locked, since Register and Unregister run on caller threads while WorkLoop runs on pool
 * threads.
 */
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace EapNetworkLib
{
    public abstract class EventTrapper : IDisposable
    {
        /// <summary>
        /// Key under which subclasses store the raw payload in EventInfo.List; WorkLoop reads it
        /// when logging an event that has no matching registration.
        /// </summary>
        public const string ContentKey = "DeviceEvent";
        protected static readonly IEapLogger Log = EapLog.EapNetworkLibLog;

        /// <summary>
        /// Never cleared, so only the first Register call queues WorkLoop.
        /// </summary>
        bool workerThreadStarted = false;
        /// <summary>
        /// One callback per address; registering the same address again replaces its callback.
        /// </summary>
        private Dictionary<IPAddress, EventNotify> registrations;
        public abstract EventInfo GetEventInfo();
        protected IPAddress host;
        public System.Net.IPAddress Host
        {
            get { return host; }
            set { host = value; }
        }
        protected int port;
        public int Port
        {
            get { return port; }
            set { port = value; }
        }
        protected AutoResetEvent shutdownTrigger;
        public System.Threading.AutoResetEvent ShutdownTrigger
        {
            get { return shutdownTrigger; }
            set { shutdownTrigger = value; }
        }
        /// <summary>
        /// The constructor pushes the shutdown trigger first, so it stays at the bottom and comes
        /// last when the stack is enumerated into a handle array for WaitAny.
        /// </summary>
        protected Stack triggers;
        protected bool disposed = false;
        private object sync = new object();

        public EventTrapper()
        {
            registrations = new Dictionary<IPAddress, EventNotify>();
            shutdownTrigger = new AutoResetEvent(false);
            triggers = new Stack();
            triggers.Push(shutdownTrigger);
        }
        /// <summary>
        /// A null from GetEventInfo ends the chain of passes; so does an exception, which is logged
        /// and skips the requeue step.
        /// </summary>
        public void WorkLoop(object state)
        {
            Log.Debug("EventSink: WorkLoop running");
            try
            {
                EventInfo deviceEvent = GetEventInfo();
                if (deviceEvent != null)
                {
                    EventNotify callback;
                    bool found;
                    lock (registrations)
                    {
                        found = registrations.TryGetValue(deviceEvent.Source, out callback);
                    }
                    if (found)
                    {
                        // Invoked after the lock is released, so Register and Unregister are not
                        // held up while a callback runs.
                        callback.Invoke(deviceEvent);
                    }
                    else
                    {
                        Log.DebugFormat("EventSink: Host {0} not registered to receive event: {1}",deviceEvent.Source, deviceEvent.List[ContentKey]);
                    }
                }
                else
                {
                    Log.Debug("EventSink: Failed to retrieve event, or shutdown was called, exiting");
                    return;
                }

                Log.Debug("EventSink: WorkLoop schedule another workloop before exiting");
                ThreadPool.QueueUserWorkItem(WorkLoop, registrations);
            }
            catch (Exception e)
            {
                Log.DebugFormat("EventSink: {0}:{1}", this, e.Message);
            }
        }
        /// <summary>
        /// Searches the current user's personal store by subject name, including certificates that
        /// fail validation, and returns the first match or null when there is none.
        /// </summary>
        public X509Certificate2 GetCertificateBySubject(string subject)
        {
            var certStore = new X509Store();
            certStore.Open(OpenFlags.ReadOnly);
            var certs = certStore.Certificates.Find(X509FindType.FindBySubjectName, subject, false);
            certStore.Close();

            X509Certificate2 cert = null;
            if (certs.Count > 0)
            {
                cert = certs[0];
            }
            return cert;
        }
        public void Register(IPAddress device, EventNotify callback)
        {
            Log.DebugFormat("EventSink: Registering callback for {0}", device);
            lock (registrations)
            {
                if (!registrations.ContainsKey(device))
                {
                    registrations.Add(device, callback);
                }
                else
                {
                    registrations[device] = callback;
                }
            }
            if (!workerThreadStarted)
            {
                Log.Debug("EventSink: starting worker thread");
                ThreadPool.QueueUserWorkItem(WorkLoop, registrations);
                workerThreadStarted = true;
            }
            Log.Debug("EventSink: Callback registeration completed.");
        }

        /// <summary>
        /// Removing an address only stops routing; events from it are still received and logged as
        /// unregistered.
        /// </summary>
        public void Unregister(IPAddress device)
        {
            lock (registrations)
            {
                if (registrations.ContainsKey(device))
                    registrations.Remove(device);
            }
            Log.Debug("EventSink: Device unregister completed.");
        }
        /// <summary>
        /// Leaves the work loop running; the subclass versions also stop their listener.
        /// </summary>
        public void Unregister()
        {
            lock (registrations)
            {
                if (registrations != null)
                {
                    registrations.Clear();
                }
            }
            Log.Debug("EventSink: All devices unregister completed.");
        }

        /// <summary>
        /// Closes the shutdown trigger only when disposing is true and the trigger exists; disposed
        /// is set only in that case.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (shutdownTrigger != null)
                    {
                        shutdownTrigger.Close();
                        disposed = true;
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(shutdownTrigger);
        }
    }
}
