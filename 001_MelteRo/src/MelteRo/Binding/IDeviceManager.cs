/*
 * Contract for mapping between model names, code names and model ids, giving per-device request
 * and reboot delays and keep-alive use, and exposing the supported device list plus XPath and
 * namespace helpers for device XML.
 */
using System.Collections.ObjectModel;
using System.Xml;
using EapXmlRepository;

namespace MelteRo.Binding
{
    public interface IDeviceManager
    {
        string GetModelCodeName(string modelName);

        string FormatModelId(string modelName);

        string GetDeviceModelName(string codeName);

        int GetRequestDelay(string id, DeviceInstance deviceInstance);

        int GetRebootDelay(string id, DeviceInstance deviceInstance);

        bool GetUseHttpKeepAlives(string id, DeviceInstance deviceInstance);

        ReadOnlyCollection<OzDevice> SupportedDevices { get; }

        XPathBuilder DevicePathBuilder { get; }

        XmlNamespaceManager DeviceNsMgr { get; }

        /// <summary>
        /// Try-pattern lookup: the result tells whether devRef was found for the id.
        /// </summary>
        bool GetDeviceReference(string id, out OzDevice devRef);
    }
}
