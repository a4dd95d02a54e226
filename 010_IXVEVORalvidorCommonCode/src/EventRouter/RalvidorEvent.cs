using System;
using System.Collections.Specialized;

namespace IXVEVO.Ralvidor.Common.Code.EventRouter
{
    /// <summary>
    /// Class representing an event in the ESB.
    /// </summary>
    [Serializable]
    public class RalvidorEvent
    {
        private readonly HybridDictionary dictionary;
        private readonly DateTime timeStamp;

        /// <summary>
        /// Initializes a new instance of the RalvidorEvent class.
        /// </summary>
        public RalvidorEvent()
        {
            // Keys are compared case-insensitively, so event["Type"] and event["type"] refer to
            // the same entry.
            this.dictionary = new HybridDictionary(true); // ignore case
            // Local time, captured once at construction, so it is affected by time-zone and
            // daylight-saving changes.
            this.timeStamp = System.DateTime.Now;
        }

        /// <summary>
        /// Gets/sets a dictionary entry with the given name.
        /// </summary>
        public string this[string key]
        {
            // A missing key, or a non-string value, yields null rather than throwing.
            get { return this.dictionary[key] as string; }
            set { this.dictionary[key] = value; }
        }

        /// <summary>
        /// Gets the creation time of this event. 
        /// </summary>
        public DateTime CreationTime
        {
            get { return this.timeStamp; }
        }
    }
}
