// Stand-in for NetToolWorks.Snmp.Management: the end points a TrapListener listens on.
using System.Collections.ObjectModel;
using System.Net;

namespace NetToolWorks.Snmp.Management
{
    /// <summary>
    /// Adding an end point starts listening on it; removing or clearing stops.
    /// </summary>
    public class PortBindingCollection : Collection<IPEndPoint>
    {
        private readonly TrapListener listener;

        internal PortBindingCollection(TrapListener listener)
        {
            this.listener = listener;
        }

        protected override void InsertItem(int index, IPEndPoint item)
        {
            this.listener.Start(item);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, IPEndPoint item)
        {
            this.listener.Stop(this[index]);
            this.listener.Start(item);
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this.listener.Stop(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (IPEndPoint item in this)
            {
                this.listener.Stop(item);
            }

            base.ClearItems();
        }
    }
}
