/*
 * Tracks in-flight EAP requests by Guid, attaching a context with its task and later removing it
 * by id.
 */
using System;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    internal interface IActiveEapDeviceRequestTable
    {
        void AttachEapTask(Guid id, EapDeviceRequestTaskContext context, Task eapTask);
        EapDeviceRequestTaskContext TryRemove(Guid id);
    }
}
