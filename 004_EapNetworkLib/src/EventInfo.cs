/*
 * Holds one received event: the sender's address and an insertion-ordered set of named values,
 * where the event trappers store the raw payload under a single key.
 */
using System;
using System.Net;
using System.Collections.Specialized;

namespace EapNetworkLib
{
    public class EventInfo
    {
        private IPAddress source;
        private OrderedDictionary list;
        public System.Net.IPAddress Source
        {
            get { return source; }
            set { source = value; }
        }
        public System.Collections.Specialized.OrderedDictionary List
        {
            get { return list; }
        }

        public EventInfo()
        {
            list = new OrderedDictionary();
        }
        /// <summary>
        /// Renders a header, the source, then one "key: value" line per entry in insertion order; a
        /// null source prints as an empty string.
        /// </summary>
        public override string ToString()
        {
            var retVal = "EventInfo: " + Environment.NewLine
                + "Source: " + Source + Environment.NewLine;
            foreach (System.Collections.DictionaryEntry listItem in list)
            {
                retVal += listItem.Key + ": " + listItem.Value + Environment.NewLine;
            }
            return retVal;
        }
    }
}
