/*
 * Patches a WPP device identified by a Guid and returns a WppResponse. It takes either a
 * CloudIdRequest or a plain cloud id string.
 */
using System;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Connector.Base;

namespace IXVEVO.Ralvidor.Connector.Ext.Wpp
{
    public interface IJamServicesWppClient
    {
        Task<WppResponse> PatchWppDevicesAsync(Guid uuid, CloudIdRequest cloudIdRequest);

        Task<WppResponse> PatchWppDevicesAsync(Guid uuid, string cloudId);
    }
}
