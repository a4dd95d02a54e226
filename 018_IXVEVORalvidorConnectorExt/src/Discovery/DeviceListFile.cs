namespace IXVEVO.Ralvidor.Connector.Ext.Discovery
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Utility;

    /// <summary>
    /// The device-list file: IP addresses separated by line breaks, commas, semicolons or blanks
    /// ("#" starts a comment). The file is watched; when its addresses change the event is raised.
    /// A missing file holds no addresses.
    /// </summary>
    public class DeviceListFile : IDeviceListFile
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("DeviceListFile", typeof(DeviceListFile));
        private static readonly char[] Separators = { '\r', '\n', ',', ';', ' ', '\t' };

        private readonly object sync = new object();
        private readonly FileSystemWatcher watcher;
        private readonly Timer timer;
        private IReadOnlyCollection<string> addresses = new List<string>().AsReadOnly();

        public DeviceListFile(string fileName)
        {
            Guard.ArgumentNotNullOrEmpty(fileName, nameof(fileName));
            this.FileName = Path.GetFullPath(fileName);
            this.addresses = this.ReadAddresses();

            var directory = Path.GetDirectoryName(this.FileName);
            Directory.CreateDirectory(directory);
            this.watcher = new FileSystemWatcher(directory, Path.GetFileName(this.FileName))
            {
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite | NotifyFilters.Size | NotifyFilters.CreationTime
            };
            this.watcher.Changed += this.OnFileEvent;
            this.watcher.Created += this.OnFileEvent;
            this.watcher.Deleted += this.OnFileEvent;
            this.watcher.Renamed += this.OnFileEvent;

            // Writers raise several events; the file is read once they have been quiet a moment.
            this.timer = new Timer(_ => this.Reload(), null, Timeout.Infinite, Timeout.Infinite);
            this.watcher.EnableRaisingEvents = true;
        }

        public string FileName { get; }

        public event EventHandler IPAddressCollectionChanged;

        public IReadOnlyCollection<string> IPAddressCollection
        {
            get { lock (this.sync) { return this.addresses; } }
        }

        private void OnFileEvent(object sender, FileSystemEventArgs e)
        {
            this.timer.Change(500, Timeout.Infinite);
        }

        private void Reload()
        {
            var read = this.ReadAddresses();
            lock (this.sync)
            {
                if (read.SequenceEqual(this.addresses))
                {
                    return;
                }

                this.addresses = read;
            }

            Tracer.InfoMsg("Device list file {0} now holds {1} addresses.", null, this.FileName, read.Count);
            this.IPAddressCollectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private IReadOnlyCollection<string> ReadAddresses()
        {
            var result = new List<string>();
            string text;
            try
            {
                if (!File.Exists(this.FileName))
                {
                    return result.AsReadOnly();
                }

                text = File.ReadAllText(this.FileName);
            }
            catch (IOException e)
            {
                Tracer.WarningMsg("Reading the device list file failed.", e);
                return this.addresses;
            }
            catch (UnauthorizedAccessException e)
            {
                Tracer.WarningMsg("Reading the device list file failed.", e);
                return this.addresses;
            }

            foreach (var line in text.Split('\n'))
            {
                var content = line.Split('#')[0];
                foreach (var entry in content.Split(Separators, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (IPAddress.TryParse(entry, out var address))
                    {
                        var normalized = address.ToString();
                        if (!result.Contains(normalized))
                        {
                            result.Add(normalized);
                        }
                    }
                    else
                    {
                        Tracer.WarningMsg("Device list entry {0} is not an IP address; skipped.", null, entry);
                    }
                }
            }

            return result.AsReadOnly();
        }

        public void Dispose()
        {
            this.watcher.EnableRaisingEvents = false;
            this.watcher.Dispose();
            this.timer.Dispose();
        }
    }
}
