/*
 * Creates an expiration time and checks whether a given one has passed.
 */
using System;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    public interface IDoNotCallExpiration
    {
        DateTime CreateExpiration();
        bool IsExpired(DateTime expiration);
    }
}
