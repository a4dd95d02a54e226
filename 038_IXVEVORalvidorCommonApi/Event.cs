namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// One device event.
    /// </summary>
    public class Event
    {
        public int SequenceNumber { get; set; }
        public string EventCategory { get; set; }
    }
}
