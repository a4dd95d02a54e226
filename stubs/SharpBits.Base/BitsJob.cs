// Stand-in for SharpBits.Base.BitsJob: a download job. It starts suspended; Resume downloads its
// files over HTTP(S) into temporary files beside their targets (Queued, Connecting, Transferring,
// then Transferred or Error); Complete moves them to their names and ends the job; Cancel deletes
// them and ends the job.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace SharpBits.Base
{
    public class BitsJob : IDisposable
    {
        private readonly List<KeyValuePair<string, string>> files = new List<KeyValuePair<string, string>>();
        private readonly List<BitsCredentials> credentials = new List<BitsCredentials>();
        private readonly Action<BitsJob> remove;
        private readonly object sync = new object();
        private Thread worker;

        internal BitsJob(string displayName, Action<BitsJob> remove)
        {
            DisplayName = displayName;
            JobId = Guid.NewGuid();
            State = JobState.Suspended;
            ProxySettings = new ProxySettings();
            this.remove = remove;
        }

        public event EventHandler<JobNotificationEventArgs> OnJobTransferred;

        public event EventHandler<JobErrorNotificationEventArgs> OnJobError;

        public event EventHandler<JobNotificationEventArgs> OnJobModified;

        public string DisplayName { get; set; }

        public Guid JobId { get; }

        public JobState State { get; private set; }

        public BitsError Error { get; private set; }

        public ProxySettings ProxySettings { get; }

        public NotificationFlags NotificationFlags { get; set; }

        public void AddFile(string remoteName, string localName)
        {
            lock (sync)
            {
                files.Add(new KeyValuePair<string, string>(remoteName, localName));
            }
        }

        public void AddCredentials(BitsCredentials credentials)
        {
            lock (sync)
            {
                this.credentials.RemoveAll(c => c.AuthenticationTarget == credentials.AuthenticationTarget && c.AuthenticationScheme == credentials.AuthenticationScheme);
                this.credentials.Add(credentials);
            }
        }

        public void Resume()
        {
            lock (sync)
            {
                if (State == JobState.Transferred || State == JobState.Acknowledged || State == JobState.Cancelled)
                {
                    throw new InvalidOperationException("The job is " + State + ".");
                }

                if (files.Count == 0)
                {
                    throw new InvalidOperationException("The job has no files.");
                }

                if (worker != null && worker.IsAlive)
                {
                    return;
                }

                Error = null;
                State = JobState.Queued;
                worker = new Thread(Transfer) { IsBackground = true, Name = DisplayName };
                worker.Start();
            }
        }

        public void Complete()
        {
            lock (sync)
            {
                if (State != JobState.Transferred)
                {
                    throw new InvalidOperationException("Only a transferred job can be completed; this one is " + State + ".");
                }

                foreach (KeyValuePair<string, string> file in files)
                {
                    if (File.Exists(file.Value))
                    {
                        File.Delete(file.Value);
                    }

                    File.Move(TempName(file.Value), file.Value);
                }

                State = JobState.Acknowledged;
            }

            remove(this);
        }

        public void Cancel()
        {
            lock (sync)
            {
                if (State == JobState.Acknowledged || State == JobState.Cancelled)
                {
                    return;
                }

                State = JobState.Cancelled;
                foreach (KeyValuePair<string, string> file in files)
                {
                    try
                    {
                        File.Delete(TempName(file.Value));
                    }
                    catch (IOException)
                    {
                    }
                }
            }

            remove(this);
        }

        public void Dispose()
        {
        }

        private static string TempName(string localName)
        {
            return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(localName)), "BIT" + Path.GetFileName(localName) + ".tmp");
        }

        private void Transfer()
        {
            try
            {
                List<KeyValuePair<string, string>> toFetch;
                lock (sync)
                {
                    toFetch = new List<KeyValuePair<string, string>>(files);
                    State = JobState.Connecting;
                }

                foreach (KeyValuePair<string, string> file in toFetch)
                {
                    var request = (HttpWebRequest)WebRequest.Create(file.Key);
                    request.Proxy = GetProxy();
                    request.Credentials = GetCredentials(AuthenticationTarget.Server, new Uri(file.Key));
                    using (WebResponse response = request.GetResponse())
                    using (Stream body = response.GetResponseStream())
                    {
                        lock (sync)
                        {
                            if (State == JobState.Cancelled)
                            {
                                return;
                            }

                            State = JobState.Transferring;
                        }

                        using (FileStream target = File.Create(TempName(file.Value)))
                        {
                            body.CopyTo(target);
                        }
                    }
                }

                lock (sync)
                {
                    if (State == JobState.Cancelled)
                    {
                        return;
                    }

                    State = JobState.Transferred;
                }

                if ((NotificationFlags & NotificationFlags.JobTransferred) != 0)
                {
                    OnJobTransferred?.Invoke(this, new JobNotificationEventArgs());
                }
            }
            catch (Exception ex)
            {
                var webException = ex as WebException;
                bool transient = webException != null && (webException.Status == WebExceptionStatus.Timeout || webException.Status == WebExceptionStatus.ConnectFailure || webException.Status == WebExceptionStatus.NameResolutionFailure);
                var response = webException?.Response as HttpWebResponse;
                int code = response != null ? (int)response.StatusCode : ex.HResult;
                lock (sync)
                {
                    if (State == JobState.Cancelled)
                    {
                        return;
                    }

                    Error = new BitsError(response != null ? "The error occurred in the remote server" : "The error occurred while transferring", ex.Message, code);
                    State = transient ? JobState.TransientError : JobState.Error;
                }

                if ((NotificationFlags & NotificationFlags.JobErrorOccured) != 0)
                {
                    OnJobError?.Invoke(this, new JobErrorNotificationEventArgs(Error));
                }
            }
        }

        private IWebProxy GetProxy()
        {
            switch (ProxySettings.ProxyUsage)
            {
                case ProxyUsage.NoProxy:
                    return null;
                case ProxyUsage.Override:
                    string[] bypass = string.IsNullOrEmpty(ProxySettings.ProxyBypassList) ? new string[0] : ProxySettings.ProxyBypassList.Split(new[] { ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    string address = ProxySettings.ProxyList.Split(new[] { ';', ' ' }, StringSplitOptions.RemoveEmptyEntries)[0];
                    var proxy = new WebProxy(address.Contains("://") ? address : "http://" + address, false, bypass);
                    proxy.Credentials = GetCredentials(AuthenticationTarget.Proxy, proxy.Address);
                    return proxy;
                default:
                    return WebRequest.DefaultWebProxy;
            }
        }

        private ICredentials GetCredentials(AuthenticationTarget target, Uri uri)
        {
            var cache = new CredentialCache();
            bool any = false;
            lock (sync)
            {
                foreach (BitsCredentials credential in credentials)
                {
                    if (credential.AuthenticationTarget != target || string.IsNullOrEmpty(credential.UserName))
                    {
                        continue;
                    }

                    string user = credential.UserName;
                    string domain = string.Empty;
                    int slash = user.IndexOf('\\');
                    if (slash >= 0)
                    {
                        domain = user.Substring(0, slash);
                        user = user.Substring(slash + 1);
                    }

                    cache.Add(new Uri(uri.GetLeftPart(UriPartial.Authority)), credential.AuthenticationScheme.ToString(), new NetworkCredential(user, credential.Password, domain));
                    any = true;
                }
            }

            return any ? cache : null;
        }
    }
}
