/*
 * Gives each do-not-call entry one hour from the current local time. An entry counts as expired
 * from the moment that time is reached.
 */
using System;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    public class DoNotCallExpiration : IDoNotCallExpiration
    {
        public DateTime CreateExpiration()
        {
            return DateTime.Now.AddHours(1);
        }

        public bool IsExpired(DateTime expiration)
        {
            return (expiration <= DateTime.Now);
        }
    }
}
