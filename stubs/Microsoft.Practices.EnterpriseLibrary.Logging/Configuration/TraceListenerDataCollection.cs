// Stand-in for Enterprise Library's Logging.Configuration.TraceListenerDataCollection.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Configuration
{
    public class TraceListenerDataCollection : IEnumerable<TraceListenerData>
    {
        private readonly List<TraceListenerData> items = new List<TraceListenerData>();

        public int Count
        {
            get { return items.Count; }
        }

        public void Add(TraceListenerData data)
        {
            items.Add(data);
        }

        public TraceListenerData Get(string name)
        {
            return items.Find(i => i.Name == name);
        }

        public IEnumerator<TraceListenerData> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
