/*
 * Deletes dated backup copies of the connector's service, audit and EAP trace logs once they fall
 * outside a retention window read from the cloud proxy data. StartAsync launches a loop that
 * prunes every known log location when the connector is registered and not upgrading, then waits a
 * day. Otherwise the loop only reports itself as Running. Stop cancels the token that the loop's
 * wait uses, and the continuation attached in StartAsync marks the module Stopped however the loop
 * ends. Status changes from inside the loop go through GatedMoveState, so a stop already under way
 * is not undone.
 */
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Base
{
    public class LogMonitor : IConnectorModule, IDisposable
    {
        public const string AuditLogFileName = "IXVEVO.JAMC.Service.audit.log";
        public const string PerformanceLogFileName = "IXVEVO.JAMC.Service.Perf.log";
        public const string ServiceLogFileName = "IXVEVO.JAMC.Service.log";
        public const string EapBindingLogFileName = "EapBinding.log";
        public const string EapDatPerformanceFileName = "EapDatPerformance.log";
        public const string MelteRoLogFileName = "MelteRo.log";
        public const string EapNetworkLibLogFileName = "EapNetworkLib.log";
        public const string EapMpsBillingLogFileName = "EapMpsBilling.log";
        public const string EapResultLogFileName = "EapResults.log";
        public const string EapWppClientLogFileName = "EapWppClient.log";
        public const string EapWsEventingLogFileName = "EapWsEventing.log";
        public const string EapMcoTranslationLogFileName = "McoTranslation.log";

        public ConnectorModuleStatus Status { get; private set; }

        private static readonly ITracer _tracer = InstrumentationFactory.CreateTracer("LogMonitor", MethodInfo.GetCurrentMethod().DeclaringType);
        private readonly ICloudProxyData _cloudProxyData;
        private readonly IConnectorStateQuery _connectorState;
        private readonly IDateTimeProvider _dateTimeProvider;
        private readonly IDirectory _directory;
        private readonly IFile _file;
        private readonly String _auditDirectoryPath;
        private readonly String _tracingDirectoryPath;
        private readonly String _eapDirectoryPath;
        /// <summary>
        /// Twelve log paths used as naming templates: each one's directory and base name select the
        /// backup files PruneLog examines.
        /// </summary>
        private readonly List<String> _logFilePaths;
        /// <summary>
        /// Guards the read-then-set sequence in GatedMoveState.
        /// </summary>
        private readonly object _critical = new object();
        /// <summary>
        /// Created anew by each StartAsync, cancelled by Stop and disposed by Dispose; its token
        /// interrupts the daily wait.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        public LogMonitor(ICloudProxyData cloudProxyData, IConnectorStateQuery connectorState, IDateTimeProvider dateTimeProvider, IDirectory directory, IFile file)
        {
            _cloudProxyData = cloudProxyData;
            _connectorState = connectorState;
            _dateTimeProvider = dateTimeProvider;
            _directory = directory;
            _file = file;

            _auditDirectoryPath = DirectoryFinder.GetDynamicAuditDirectory("");
            _tracingDirectoryPath = DirectoryFinder.GetDynamicTracingDirectory("");
            _eapDirectoryPath = Path.Combine(_tracingDirectoryPath, "EAP");

            _logFilePaths = new List<String>
            {
                Path.Combine(_auditDirectoryPath, AuditLogFileName),
                Path.Combine(_tracingDirectoryPath, ServiceLogFileName),
                Path.Combine(_tracingDirectoryPath, PerformanceLogFileName),
                Path.Combine(_eapDirectoryPath, EapBindingLogFileName),
                Path.Combine(_eapDirectoryPath, EapDatPerformanceFileName),
                Path.Combine(_eapDirectoryPath, MelteRoLogFileName),
                Path.Combine(_eapDirectoryPath, EapNetworkLibLogFileName),
                Path.Combine(_eapDirectoryPath, EapMpsBillingLogFileName),
                Path.Combine(_eapDirectoryPath, EapResultLogFileName),
                Path.Combine(_eapDirectoryPath, EapWppClientLogFileName),
                Path.Combine(_eapDirectoryPath, EapWsEventingLogFileName),
                Path.Combine(_eapDirectoryPath, EapMcoTranslationLogFileName)
            };
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public Task StartAsync()
        {
            _cancellationTokenSource = new CancellationTokenSource();
            Status = ConnectorModuleStatus.Starting;
            // The continuation runs whether the loop finishes, faults or is cancelled. A cancelled
            // delay throws out of MonitorLogsAsync, which skips the loop's own Stopped assignment,
            // so this continuation is what sets Stopped.
            return MonitorLogsAsync().ContinueWith((t) =>
            {
                Status = ConnectorModuleStatus.Stopped;
                _tracer.InfoMsg("LogMonitor Stopped.");
            });
        }

        public void Stop()
        {
            _tracer.InfoMsg("Stopping LogMonitor");
            try
            {
                // Setting Stopping first means a later GatedMoveState call from the loop cannot
                // move the module back to Working or Running.
                Status = ConnectorModuleStatus.Stopping;
                if (_cancellationTokenSource != null)
                {
                    _cancellationTokenSource.Cancel();
                }
            }
            catch (Exception ex)
            {
                _tracer.WarningMsg("LogMonitor encountered an error during shutdown.", ex);
            }
        }

        /// <summary>
        /// Allows only these moves: Starting to Working, Running, Stopping or Stopped; Working or
        /// Running to any of those four; Stopping to Stopped. Stopped is final, and any other
        /// request is ignored. The checks run in sequence on the updated Status, so a move from
        /// Starting to Working also passes the third test and sets Working again.
        /// </summary>
        internal void GatedMoveState(ConnectorModuleStatus connectorModuleStatus)
        {
            lock (_critical)
            {
                if (Status == ConnectorModuleStatus.Stopping && connectorModuleStatus == ConnectorModuleStatus.Stopped)
                    Status = connectorModuleStatus;

                if (Status == ConnectorModuleStatus.Starting)
                    if (connectorModuleStatus == ConnectorModuleStatus.Working || connectorModuleStatus == ConnectorModuleStatus.Running || connectorModuleStatus == ConnectorModuleStatus.Stopping || connectorModuleStatus == ConnectorModuleStatus.Stopped)
                        Status = connectorModuleStatus;

                if (Status == ConnectorModuleStatus.Working || Status == ConnectorModuleStatus.Running)
                    if (connectorModuleStatus == ConnectorModuleStatus.Stopping || connectorModuleStatus == ConnectorModuleStatus.Stopped || connectorModuleStatus == ConnectorModuleStatus.Working || connectorModuleStatus == ConnectorModuleStatus.Running)
                        Status = connectorModuleStatus;
            }
        }

        /// <summary>
        /// Overridable so a derived class can replace the real one-day wait; the returned task must
        /// end or fault on cancellation for Stop to end the loop promptly.
        /// </summary>
        protected virtual Task CreateDelayTask(TimeSpan delay, CancellationToken token)
        {
            return Task.Delay(delay, token);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (!isDisposing) return;
            // After this the source is null, so a later Stop can no longer cancel a running loop's
            // wait.
            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Dispose();
                _cancellationTokenSource = null;
            }
        }

        private async Task MonitorLogsAsync()
        {
            // One pass runs as soon as the module starts, because Status begins as Starting and
            // passes this test. Later passes follow each delay until Stop sets Stopping.
            while (Status != ConnectorModuleStatus.Stopped && Status != ConnectorModuleStatus.Stopping)
            {
                if (_connectorState.IsRegistered && _connectorState.IsNotUpgrading)
                {
                    GatedMoveState(ConnectorModuleStatus.Working);
                    PruneLogs();
                }
                else
                {
                    GatedMoveState(ConnectorModuleStatus.Running);
                    _tracer.DebugMsg("ConnectorStatus=Running");
                }
                await CreateDelayTask(TimeSpan.FromDays(1.0), _cancellationTokenSource.Token);
            }
            Status = ConnectorModuleStatus.Stopped;
            _tracer.InfoMsg("ConnectorModuleStatus=stopped");
        }

        private void PruneLogs()
        {
            System.Int32 retentionDaysBeyoundToday = _cloudProxyData.LogFileDeletionDayInterval255Max;
            // With a retention setting of 7 and today being 2015-05-10, the cutoff is 2015-05-03.
            DateTime retentionDateTime = _dateTimeProvider.Today.AddDays(-retentionDaysBeyoundToday);

            // The paths are pruned concurrently; PruneLog catches its own exceptions, so a failure
            // in one directory neither stops the others nor surfaces from Parallel.ForEach.
            Parallel.ForEach(_logFilePaths, (lfp) =>
            {
                PruneLog(lfp, retentionDateTime);
            });
        }

        private void PruneLog(String logFilePath, DateTime retentionDateTime)
        {
            try
            {
                String pattern = "";
                String directoryName = Path.GetDirectoryName(logFilePath);
                String fileName = Path.GetFileName(logFilePath);

                // fileName should be something like:
                // IXVEVO.JAMC.Service.log
                // IXVEVO.JAMC.Service.Perf.log
                // IXVEVO.JAMC.Service.audit.log

                var extRegex = new Regex(@"(([A-Z]|[a-z])+\.)+");  // match everything until and including the last "."
                // For the EAP names the same rule applies: EapBinding.log gives EapBinding. and
                // the search pattern EapBinding.log*.
                var match = extRegex.Match(fileName);
                if (match.Success)
                {
                    // IXVEVO.JAMC.Service.log gives IXVEVO.JAMC.Service.log*, which does not
                    // pick up IXVEVO.JAMC.Service.Perf.log because the pattern needs "log" right
                    // after "Service.".
                    pattern = match + "log*";
                }

                var regex = new Regex(@"\d{4}-\d{2}-\d{2}");  // i.e. 2015-05-02
                string[] files = _directory.GetFiles(directoryName, pattern);
                foreach (var candidateFile in files)
                {
                    _tracer.VerboseMsg("Candidate file " + candidateFile);
                    // The date is searched for in the full path, not just the file name, so the
                    // first date-shaped run anywhere in it decides the file's age.
                    match = regex.Match(candidateFile);
                    if (match.Success)
                    {
                        _tracer.VerboseMsg("Match file " + candidateFile);
                        // A date-shaped but impossible value such as 2015-13-40 throws here, and
                        // the catch below then skips the remaining candidates of this log.
                        DateTime backUpDateTime = DateTime.ParseExact(match.Value, "yyyy-MM-dd", CultureInfo.InvariantCulture);  // an exception will be thrown on parse errors
                        TimeSpan diff = backUpDateTime - retentionDateTime;
                        // Only whole days count: with a cutoff of 2015-05-03, a backup dated
                        // 2015-05-02 gives -1 and is deleted, while one dated 2015-05-03 gives 0
                        // and is kept.
                        if (diff.Days < 0)
                        {
                            Delete(candidateFile, diff);
                        }
                        else
                        {
                            _tracer.VerboseMsg(String.Format("Kept file {0}, days until beyond max {1}", candidateFile, diff.Days));
                        }
                    }
                    else
                    {
                        _tracer.VerboseMsg("Kept file " + candidateFile + ", Not a backup file.");
                    }
                }
            }
            catch (Exception ex)
            {
                _tracer.ErrorMsg("Caught exception attempting to prune logs files, type=" + ex.GetType().Name + ", msg='" + ex.Message + "'");
            }
        }

        private void Delete(String file, TimeSpan timeSpan)
        {
            // Delete failures are logged as warnings and return normally, so the loop in PruneLog
            // goes on to the remaining candidates.
            try
            {
                if (_file.Exists(file))
                {
                    _file.Delete(file);
                    // Math.Abs turns the negative day difference into a positive count for the log
                    // message.
                    _tracer.InfoMsg(String.Format("Deleted file '{0}', days beyond max {1}", file, Math.Abs(timeSpan.Days)));

                }
                else
                {
                    _tracer.InfoMsg("Skipping deletion of non-existent file '" + file + "'");
                }
            }
            catch (Exception ex)
            {
                _tracer.WarningMsg("Caught exception attempting to delete file '" + file + "', type=" + ex.GetType().Name + " msg='" + ex.Message + "'");
            }
        }
    }
}
