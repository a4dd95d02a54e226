using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IFile = IXVEVO.Ralvidor.Common.Utility.IFile;
using IDirectory = IXVEVO.Ralvidor.Common.Utility.IDirectory;
using System.IO;
using System.Globalization;

namespace IXVEVO.Ralvidor.Connector.Base.RetrieveLogFiles
{
    /// <summary>
    /// Communicates and receives data from cloud.
    /// </summary>
    /// <seealso cref="IXVEVO.Ralvidor.Connector.Base.WorkHandler&lt;IXVEVO.Ralvidor.Common.Api.Proxy.RetrieveLogFilesRequest, IXVEVO.Ralvidor.Common.Api.Proxy.RetrieveLogFilesResponse&gt;" />
    public class RetrieveLogFilesWorkHandler : WorkHandler<RetrieveLogFilesRequest, RetrieveLogFilesResponse>
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(RetrieveLogFilesWorkHandler));
        /// <summary>
        /// These are static yet assigned in the instance constructor, so every instance shares them
        /// and the most recently constructed handler's wrappers and client are the ones used.
        /// </summary>
        private static IFile fileWrapper;
        private static IDirectory directoryWrapper;
        private static IRalvidorJsonClient ralvidorJsonClient;
        /// <summary>
        /// Name under which the list of found files is uploaded; it counts as a successful file, so
        /// a non-empty manifest alone makes the response report success.
        /// </summary>
        private const string fileManifestName = "logFileManifest.txt";

        /// <summary>
        /// Initializes a new instance of the <see cref="RetrieveLogFilesWorkHandler"/> class.
        /// </summary>
        public RetrieveLogFilesWorkHandler(IWorkResultResponder responder, IFile fileWrapperParam, IDirectory directoryWrapperParam, IRalvidorJsonClient jsonClient) : base(responder)
        {
            Guard.ArgumentNotNull(fileWrapperParam, nameof(fileWrapperParam));
            Guard.ArgumentNotNull(directoryWrapperParam, nameof(directoryWrapperParam));
            Guard.ArgumentNotNull(jsonClient, nameof(jsonClient));
            fileWrapper = fileWrapperParam;
            directoryWrapper = directoryWrapperParam;
            ralvidorJsonClient = jsonClient;
        }

        /// <summary>
        /// Gets the type that this handler takes care of.
        /// </summary>
        public override WorkType WorkType
        {
            get { return WorkType.RetrieveLogFiles; }
        }

        /// <summary>
        /// Handle received record of WorkType RetrieveLogFilesRequest.
        /// </summary>
        /// <param name="correlationData">The data that is used to determine
        /// who requested the work.</param>
        /// <param name="request">The original request.</param>
        /// <param name="cancelToken">The cancellation token.</param>
        protected override async Task HandleAsync(IDictionary<string, string> correlationData, RetrieveLogFilesRequest request, CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(request, nameof(request));
            // Date must be non-null, but an empty string is allowed and means today.
            Guard.ArgumentNotNull(request.Date, "request.Date");
            // At least one file must be requested, otherwise the handler throws before any upload
            // or response.
            Guard.ArgumentListNotNullOrEmpty(request.Files, "request.Files");

            DateTime date;
            // An empty date selects today, which also makes MapFilesWithDate leave the names
            // undated.
            if (request.Date == "")
            {
                date = DateTime.Today;
            }
            else if(!DateTime.TryParseExact(request.Date, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                throw new ArgumentException("The date that was provided was not in the proper format.", nameof(request.Date));
            }



            // Track the names of the files that are successfully uploaded.
            List<string> successfulFilenames = new List<string>();

            // Map request file names to dated file names to support retrieval 
            // of files that may have been rotated (ex: with trace level change)
            var datedFilenames = MapFilesWithDate(date, request.Date, request.Files);

            List<Task> tasks = new List<Task>();

            var dynamicTracingDirectory = DirectoryFinder.GetDynamicTracingDirectory();
            var dynamicConfigDirectory = DirectoryFinder.GetDynamicConfigDirectory();

            // Without both directories no path can be resolved, so a failure is posted at once and
            // nothing is uploaded.
            if (dynamicTracingDirectory == null || dynamicConfigDirectory == null)
            {
                Tracer.ErrorMsg($"Unable to get dynamic directories. dynamicTracingDir={dynamicTracingDirectory}, dynamicConfigDir={dynamicConfigDirectory}");


                PostResult(correlationData, new RetrieveLogFilesResponse
                {
                    State = new State { Result = "Failed", Reason = "UnableToGetDynamicDirectories" },
                    FilesDownloaded = null
                });
                return;
            }

            Tracer.DebugMsg($"Dynamic tracing dir is {dynamicTracingDirectory}, dynamic config dir is {dynamicConfigDirectory}");

            // Strips the trailing IXVEVO/JAMC/tracing segment to get the root that request paths
            // under IXVEVO/JAMC are resolved against.
            var baseDir = dynamicTracingDirectory?.Replace(Path.Combine("IXVEVO", "JAMC", "tracing"), "");
            var serviceDir = AppDomain.CurrentDomain.BaseDirectory;

            Tracer.DebugMsg($"baseDir is {baseDir}, serviceDir is {serviceDir}");

            ASCIIEncoding encoding = new ASCIIEncoding();
            try
            {
                //find the files in the directories and construct the manifest
                var tracingFiles = directoryWrapper.EnumerateFiles(dynamicTracingDirectory);
                // The EAP subfolder is enumerated separately because only the top-level tracing
                // directory is listed above.
                var eapLogFiles = directoryWrapper.EnumerateFiles(Path.Combine(dynamicTracingDirectory, "EAP"));
                // Only .db and .xml files from the dynamic config directory go into the manifest.
                var dynamicConfigFiles = directoryWrapper.EnumerateFiles(dynamicConfigDirectory).Where(file => file.EndsWith(".db") || file.EndsWith(".xml"));
                var baseConfigFiles = directoryWrapper.EnumerateFiles(serviceDir).Where(file => file.EndsWith(".xml") || file.EndsWith(".dll.config") || file.EndsWith(".exe.config"));

                List<string> fullFileList = new List<string>();
                fullFileList.AddRange(tracingFiles);
                fullFileList.AddRange(eapLogFiles);
                fullFileList.AddRange(dynamicConfigFiles);
                fullFileList.AddRange(baseConfigFiles);

                // Count() re-enumerates each lazy sequence, so the directories are listed again
                // just for this trace line.
                Tracer.DebugMsg($"Files found: tracing dir - {tracingFiles.Count()}, eapLogFiles - {eapLogFiles.Count()}, dynamicConfigFiles - {dynamicConfigFiles.Count()}, baseConfigFiles - {baseConfigFiles.Count()}, total - {fullFileList.Count}");

                // The manifest keeps only the part after the last backslash, one name per line;
                // full paths are not sent.
                var fileManifest = string.Join("\n", fullFileList.Select(logFile => logFile.Split('\\').LastOrDefault()));

                if (!String.IsNullOrEmpty(fileManifest))
                {
                    successfulFilenames.Add(fileManifestName);
                    tasks.Add(PostFileResult(request.PutLogFileUrl, new RetrievedFile() { CustomerId = request.CustomerId, FileName = fileManifestName, Content = encoding.GetBytes(fileManifest), Date = request.Date }));
                }
            }
            catch (DirectoryNotFoundException ex)
            {
                Tracer.ErrorMsg("Error populating log manifest: " + ex);
            }

            foreach (var file in datedFilenames)
            {
                try
                {
                    var trimmedFileName = file;
                    // Names holding the "{0}" placeholder drop their first three characters unless
                    // they contain "..".
                    if (trimmedFileName.Contains("{0}") && !trimmedFileName.Contains(".."))
                    {
                        trimmedFileName = trimmedFileName.Remove(0, 3);
                    }
                    // Paths under IXVEVO/JAMC resolve against baseDir, and everything else
                    // against the service's own folder.
                    var rootDir = trimmedFileName.Contains("IXVEVO" + Path.DirectorySeparatorChar + "JAMC" + Path.DirectorySeparatorChar) ? baseDir : serviceDir;
                    var fileName = Path.Combine(rootDir, trimmedFileName);
                    // Rejects requested names that escape the chosen root, for example through
                    // ".." segments or an absolute path.
                    if (!IsPathInsideDirectory(rootDir, fileName))
                    {
                        Tracer.InfoMsg("File " + trimmedFileName + " is outside of the connector directories. Will not be retrieved");
                        continue;
                    }
                    var baseFilePath = fileName;

                    int index = 0;
                    // Probes the base file and then rotated copies name.1, name.2 and so on,
                    // stopping at the first missing index. For example, with app.log, app.log.1
                    // and app.log.3 present, only the first two are sent.
                    while (true)
                    {
                        if (index != 0)
                        {
                            fileName = baseFilePath + "." + index.ToString(CultureInfo.InvariantCulture);
                        }

                        if (fileWrapper.Exists(fileName))
                        {
                            byte[] readBytes = null;
                            //read the files in the byte format so that you can upload all files
                            if (fileName.EndsWith(".db"))
                            {
                                readBytes = fileWrapper.ReadAllBytes(fileName);
                            }
                            else
                            {
                                var completeFileText = fileWrapper.ReadAllText(fileName);
                                if (completeFileText != null)
                                {
                                    readBytes = encoding.GetBytes(completeFileText);
                                }
                            }

                            if (readBytes != null)
                            {
                                var fileNameToSend = trimmedFileName + (index == 0 ? "" : ("." + index));
                                // The name is recorded when the upload is queued, so a later
                                // failed PUT still appears in FilesDownloaded.
                                successfulFilenames.Add(fileNameToSend);

                                tasks.Add(PostFileResult(request.PutLogFileUrl, new RetrievedFile()
                                {
                                    CustomerId = request.CustomerId,
                                    FileName = fileNameToSend,
                                    Content = readBytes,
                                    Date = request.Date
                                }));
                            }
                        }
                        else
                        {

                            if (index != 0)
                            {
                                break;
                            }
                            Tracer.InfoMsg("File " + fileName + " was not found in the directory. Will not be retrieved");
                            break;
                        }

                        ++index;
                    }

                }
                catch (Exception exe)
                {
                    Tracer.ErrorMsg("Error retrieving files. Still continuing on. Exception: " + exe);
                }
            }

            try
            {
                // WhenAll waits for every upload; if any fails, the exception is logged, but the
                // result is still posted in finally.
                await Task.WhenAll(tasks);
            }
            catch (Exception ex)
            {
                Tracer.ErrorMsg("Encountered exception while retrieving log files: " + ex.Message);
            }
            finally
            {
                RetrieveLogFilesResponse response;

                // The response is Failed only when no file, not even the manifest, was queued.
                if (successfulFilenames.Count == 0)
                {
                    response = new RetrieveLogFilesResponse
                    {
                        State = new State { Result = "Failed", Reason = "NoLogFilesFound" },
                        FilesDownloaded = null
                    };
                }
                else
                {
                    response = new RetrieveLogFilesResponse
                    {
                        State = new State { Result = "Success", Reason = "Applied" },
                        FilesDownloaded = successfulFilenames
                    };
                }

                Tracer.InfoMsg($"Finished retrieving log files.  Successfully found files: {successfulFilenames.Count}");

                PostResult(correlationData, response);
            }
        }

        private static async Task PostFileResult(string address, RetrievedFile retrievedFile)
        {
            // Replacing all Path.DirectorySeparatorChars in file name.
            // This is done so that the files that are retrieved end up being consistent
            // for all devices and device and cloud.
            retrievedFile.FileName = retrievedFile.FileName.Replace(Path.DirectorySeparatorChar, '\\');

            // A null URL falls back to the default upload endpoint.
            address = address ?? "ProxyAPI/UploadLogFile";
            Tracer.DebugMsg($"Posting Log File: {retrievedFile.FileName} from date: {retrievedFile.Date} for CustomerId {retrievedFile.CustomerId}");
            await ralvidorJsonClient.PutAsync(address, retrievedFile);
        }

        private static bool IsPathInsideDirectory(string directory, string path)
        {
            // An empty root falls back to the current directory. The trailing separator stops a
            // sibling such as "dir2" from matching "dir".
            var fullDirectory = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory);
            if (!fullDirectory.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                fullDirectory += Path.DirectorySeparatorChar;
            }
            var fullPath = Path.GetFullPath(path);
            // The prefix check ignores case.
            return fullPath.StartsWith(fullDirectory, StringComparison.OrdinalIgnoreCase);
        }

        private static IEnumerable<string> MapFilesWithDate(DateTime date, string dateString, IEnumerable<string> files)
        {
            var mappedFiles = new List<string>();

            // date log (i.e. ews_jamc-client-emergency#.log-YYYY-MM-DD) for today is stored the same as those yesterday. 
            bool fileIsOfPast = date != DateTime.Today;
            foreach (var f in files)
            {
                // replacing all with the same directory separators
                var replacedFile = f.Replace('\\', Path.DirectorySeparatorChar);

                // Config, EAP and XML names are never rotated by date, so they keep their name.
                // The tests run against the original string f, so the EAP test only matches names
                // that already use the local separator.
                if (!f.Contains("config") && !f.Contains($"{Path.DirectorySeparatorChar}EAP{Path.DirectorySeparatorChar}") && !f.Contains(".xml") && !f.Contains(".XML") && fileIsOfPast)
                {
                    // date format should be the same as default alert rotation (".yyyy-MM-dd")
                    replacedFile = replacedFile + "." + dateString;
                }

                Tracer.DebugMsg($"Requesting File: {replacedFile}");

                mappedFiles.Add(replacedFile);
            }

            return mappedFiles;

        }

    }
}
