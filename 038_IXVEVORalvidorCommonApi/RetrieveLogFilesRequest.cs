using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Work asking the connector to upload its log files of a day.
    /// </summary>
    public class RetrieveLogFilesRequest
    {
        public string CustomerId { get; set; }
        public string Date { get; set; }
        public List<string> Files { get; set; }
        public string PutLogFileUrl { get; set; }
    }
}
