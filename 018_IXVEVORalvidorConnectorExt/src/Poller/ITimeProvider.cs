/*
 * Supplies the current time through an interface instead of reading DateTime directly.
 */
using System;

namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    public interface ITimeProvider
    {
        DateTime Now { get; }
    }
}
