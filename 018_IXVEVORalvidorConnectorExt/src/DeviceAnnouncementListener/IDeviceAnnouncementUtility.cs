/*
 * Contract for device announcement helpers: resolve an IP from addressing, build config items
 * naming a config server, check a device response, and choose a local endpoint.
 */
using IXVEVO.Ralvidor.Common.Api.Proxy;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceAnnouncementListener
{
    public interface IDeviceAnnouncementUtility
    {
        Task<string> GetJamcIPAsync(Addressing addressing);

        IList<ConfigItem> CreateInstantOnSetConfigItems(string daConfigServer);

        bool CheckDeviceResponse(DeviceResponse response);

        string GetLocalIPEndpoint(IPAddress deviceIP);
    }
}
