namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// A log file sent to the cloud.
    /// </summary>
    public class RetrievedFile
    {
        public string CustomerId { get; set; }
        public string Date { get; set; }
        public string FileName { get; set; }
        public byte[] Content { get; set; }
    }
}
