/*
 * Declares XML REST access to device settings. It covers raw string or byte responses, single
 * values, element collections and probe matches, along with immediate sets and a cache that can be
 * cleared or written back.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Xml.Linq;

namespace EapNetworkLib
{
    public interface IXmlRestManager
    {
        void ClearCache(DeviceAddress address);

        Collection<XDocument> GetProbeMatchValue(DeviceAddress device, XmlRestSetting setting);

        /// <summary>
        /// GetRawData returns the response as text, while GetRawDataByte returns the same setting's
        /// response as bytes.
        /// </summary>
        EapHttpResponseMessage<string> GetRawData(DeviceAddress device, XmlRestSetting setting);

        EapHttpResponseMessage<byte[]> GetRawDataByte(DeviceAddress device, XmlRestSetting setting);

        IEnumerable<XElement> GetSettingCollection(DeviceAddress device, XmlRestSetting setting);

        string GetSettingValue(DeviceAddress device, XmlRestSetting setting);

        EapHttpResponseMessage<string> SetRawData(DeviceAddress device, XmlRestSetting xmlRestSetting, string ticket);

        void SetSettingValue(DeviceAddress device, XmlRestSetting setting);

        /// <summary>
        /// Returns an XmlRestResponse at once, where SetSettingValue returns nothing.
        /// </summary>
        XmlRestResponse SetSettingValueNow(DeviceAddress device, XmlRestSetting setting);

        XmlRestResponse WriteBackCache(DeviceAddress device);

        /// <summary>
        /// For NSFrame WS Transfer put request
        /// </summary>
        EapHttpResponseMessage<string> SetRawData(DeviceAddress device, XmlRestSetting xmlRestSetting, int timeOut, MultipartFormDataContent ticket);

        /// <summary>
        /// Return the node value based on the xpath.
        /// </summary>
        string GetXmlNodeValue(XDocument document, string xpath);
    }
}
