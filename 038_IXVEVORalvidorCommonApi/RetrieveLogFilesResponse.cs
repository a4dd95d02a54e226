using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The answer to a log file request: the files sent.
    /// </summary>
    public class RetrieveLogFilesResponse
    {
        public List<string> FilesDownloaded { get; set; }
        public State State { get; set; }
    }
}
