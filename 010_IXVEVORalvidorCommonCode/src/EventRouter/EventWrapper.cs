namespace IXVEVO.Ralvidor.Common.Code.EventRouter
{
    /// <summary>
    /// Pairs an event with the sequence number it was given when routed, so a listener queue can
    /// keep its order.
    /// </summary>
    internal class EventWrapper
    {
        public EventWrapper(long sequenceNumber, RalvidorEvent ralvidorEvent)
        {
            this.SeqNumber = sequenceNumber;
            this.InternalEvent = ralvidorEvent;
        }

        /// <summary>
        /// Gets or sets the sequence number of this event.
        /// </summary>
        public long SeqNumber { get; set; }

        /// <summary>
        /// Gets or sets the event, including event data.
        /// </summary>
        public RalvidorEvent InternalEvent { get; set; }
    }
}
