using System;

namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    /// <summary>
    /// Supplies the local clock through an interface, so callers can substitute a fixed time.
    /// </summary>
    public class TimeProvider: ITimeProvider
    {
        public DateTime Now => DateTime.Now;
    }
}
