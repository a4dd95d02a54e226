/*
 * Turns one network node into zero or more device nodes using WS-Discovery probe results and a
 * WS-Transfer GET for each result. ResolveNode multi-probes the node's address and drops invalid
 * results and those excluded by the proxy and network flags given at construction. It fills a
 * DeviceNode first from the original probe match, then from the adapted one, and keeps it only
 * when the transfer GET returns a document and a NIC model can be found. The single wsTransfer
 * component is shared by all results, and its DeviceId, MacAddress and NetworkId are set just
 * before each Get call. ResolveNodeForLPDWW separately fetches a REST document with the
 * systemconfiguration role to decide LPDWW support.
 */
using System;
using System.Collections.ObjectModel;
using System.Net;
using System.Xml;
using System.Xml.XPath;

using IXVEVO.Imaging.Wjp.Communication.Protocol.Web.Services;
using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Moab.Resolver.Manager;
using IXVEVO.Imaging.Wjp.Moabdevice.Client;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Moab.Resolver.Methods
{
    public class WSResolver : IDeviceMUMResolver
    {
        /// <summary>
        /// The initializer is always replaced by the constructor argument; when false, every
        /// non-proxied probe result is skipped in ResolveNode.
        /// </summary>
        private bool allowWSNetworkDevices = true;
        private const string WSManProxiedPluginName = "WSProxyNic";
        private IXVEVO.Imaging.Wjp.Communication.Protocol.Web.Services.IDiscovery wsDiscovery;
        private IXVEVO.Imaging.Wjp.Communication.Protocol.Web.Services.ITransfer wsTransfer;
        /// <summary>
        /// Static, so every constructor call replaces the tracer used by all instances.
        /// </summary>
        private static ITracer Tracer;
        /// <summary>
        /// Passed to MultiProbeAndAdapt and also checked again per result, so proxied results are
        /// skipped when it is false.
        /// </summary>
        private bool allowWSProxyDevices;
        /// <summary>
        /// Only passed through to MultiProbeAndAdapt.
        /// </summary>
        private bool skipDSSCallforAdaptedProbeMatch;

        public WSResolver(Communication.Protocol.Web.Services.IDiscovery wsDiscoveryComponent,
            Communication.Protocol.Web.Services.ITransfer wsTransferComponent, bool allowWSNetworkDevices,
            bool allowWSProxyDevices,bool skipDSSCallforAdaptedProbeMatch)
        {
            this.wsDiscovery = wsDiscoveryComponent;
            this.wsTransfer = wsTransferComponent;
            this.allowWSNetworkDevices = allowWSNetworkDevices;
            this.allowWSProxyDevices = allowWSProxyDevices;
            this.skipDSSCallforAdaptedProbeMatch = skipDSSCallforAdaptedProbeMatch;
            Tracer = InstrumentationFactory.CreateTracer(typeof (WSResolver));
        }

        #region IDeviceMUMResolver Members

        /// <summary>
        /// Returns null, never an empty collection, when the node or its address is null or when no
        /// probe result produced a device; creds is passed by reference on to each WS-Transfer Get
        /// call.
        /// </summary>
        public NetworkNodeCollection ResolveNode( NetworkNode node,ref CredentialList creds)
        {
            Tracer.Debug("ResolveNode() - ENTRY");
            NetworkNodeCollection returnNodeList = null;
			
			IPAddress address = ResolverHelper.GetNodeAddress(node);

            if ((node == null) || (address == null))
            {
                Tracer.Debug("ResolveNode() - " + (node == null ? "Node is null" : address == null ? "Node's address is null" : "why did I come here, huh?"));
                return null;
            }

            // Multi probe on the device and get all valid probe results in a collection
            Collection <WSProbeResult> probeResults =
                wsDiscovery.MultiProbeAndAdapt(address, node.ProbeMatch, true,
                                          allowWSNetworkDevices, allowWSProxyDevices,skipDSSCallforAdaptedProbeMatch);

            // Each probe result yields at most one DeviceNode.
            foreach (WSProbeResult probeResult in probeResults)
            {
                if(!probeResult.IsValid)
                {
                    Tracer.Debug("ResolveNode() - Invalid probe result for " + node.AddressIpv4);
                    continue;
                }

                // A fresh node copied from the input node per result, so devices found at the same
                // address do not share field values.
                DeviceNode deviceNode = new DeviceNode(node);
                bool added = false;

                if (probeResult.IsProxied)
                {
                    if (!allowWSProxyDevices)
                        continue;
                    // Counts every returned probe result, invalid ones included; for example three
                    // results give NumPorts 3 on each proxied device.
                    deviceNode.NumPorts = probeResults.Count;
                    if (probeResult.IsLEDMDevice)
                    {
                        deviceNode.DeviceType = DeviceType.DEV_HP_LEDM_PROXY.ToString();
                    }
                    else
                    {
                        deviceNode.DeviceType = DeviceType.DEV_HP_PROXY.ToString();
                    }

                }
                else if (!allowWSNetworkDevices)
                    continue;
                
                //Load deviceNode with info from the probe results - probematch and adaptedprobematch
                LoadDeviceNodeWithProbeMatchInfo(deviceNode,probeResult.OriginalProbeMatch);
                // Loaded after the original match; since the loader fills only empty fields,
                // values from the original match win and the adapted match only fills gaps. A
                // proxy DeviceType set above is kept for the same reason.
                LoadDeviceNodeWithProbeMatchInfo(deviceNode, probeResult.AdaptedProbeMatch);

                // Handle the IXPAthNavigable for Proxy devices use
                IXPathNavigable probeMatchNavigable = probeResult.ProbeMatchIXPathNavigable;

                // Results without a navigable probe match never reach the transfer GET and are
                // never added.
                if (probeMatchNavigable != null)
                {
                    //Transfer get new implementation.
                    wsTransfer.DeviceId = GetElementByTag(probeResult.AdaptedProbeMatch, "dd:DeviceID");
                    // Each value is the empty string when the adapted match is null or lacks the
                    // tag.
                    wsTransfer.MacAddress = GetElementByTag(probeResult.AdaptedProbeMatch, "dd:MacAddress");
                    wsTransfer.NetworkId = GetElementByTag(probeResult.AdaptedProbeMatch, "dd:NetworkID");
                    XmlElement transferGetXmlDoc = wsTransfer.Get(probeMatchNavigable,creds,probeResult.IsLEDMDevice);

                    if (transferGetXmlDoc != null)
                    {
                        // NIC model source depends on the result: proxied results get the fixed
                        // plugin name, LEDM devices the model number from the transfer GET, others
                        // the value in the original probe match. If it stays empty the result is
                        // dropped.
                        if (string.IsNullOrEmpty(deviceNode.NicModel))
                        {
                            if (probeResult.IsProxied)
                            {
                                deviceNode.NicModel = WSManProxiedPluginName;
                            }
                            else if (probeResult.IsLEDMDevice)
                            {
                                deviceNode.NicModel = WSHelper.GetModelNumberFromTransferGet(transferGetXmlDoc);
                            }
                            else
                            {
                                deviceNode.NicModel = WSHelper.GetNicModelFromProbeMatch(probeResult.OriginalProbeMatch.DocumentElement);
                            }

                            if (string.IsNullOrEmpty(deviceNode.NicModel))
                            {
                                Tracer.Debug("ResolveNode() - Unable to get Device's NICModel from probe-match and WS-Transfer GET");
                                continue;
                            }
                        }

                        //These three are done to make sure they're properly set for the node.
                        if(string.IsNullOrEmpty(deviceNode.DeviceManufacturer))
                            deviceNode.DeviceManufacturer = WSHelper.GetManufacturerFromTransferGet(transferGetXmlDoc); ;
                        // Serial and model number are taken from the transfer GET only when the
                        // probe matches left them empty.
                        if(string.IsNullOrEmpty(deviceNode.SerialNum))
                            deviceNode.SerialNum = WSHelper.GetSerialNumberFromTransferGet(transferGetXmlDoc);
                        if(string.IsNullOrEmpty(deviceNode.ModellNum))
                            deviceNode.ModellNum = WSHelper.GetModelNumberFromTransferGet(transferGetXmlDoc);

                        if (string.IsNullOrEmpty(deviceNode.NicManufacturer))
                        {
                            // Fallback applied only when no NIC manufacturer was found earlier.
                            deviceNode.NicManufacturer = "IXVEVO";
                        }

                        XmlDocument wstDoc = new XmlDocument();
                        // Reloading the outer XML gives the node its own XmlDocument rather than
                        // the element returned by the transfer component.
                        wstDoc.LoadXml(transferGetXmlDoc.OuterXml);
                        deviceNode.WSTransferGet = wstDoc;

                        if (probeResult.AdaptedProbeMatch != null)
                        {
                            deviceNode.AdaptedProbeMatch = probeResult.AdaptedProbeMatch;
                            // Uuid is set only when an adapted probe match exists.
                            deviceNode.Uuid = WSHelper.GetDeviceIdFromAdaptedProbeMatch(probeResult.AdaptedProbeMatch);
                        }
                        added = true;
                    }
                    else
                        Tracer.Debug("ResolveNode() - Not able to get WS-Transfer GET for " + node.AddressIpv4);

                    if(added)
                    {
                        //Should be saving the original PM as it was passed in.
                        deviceNode.ProbeMatch = probeResult.OriginalProbeMatch;
                        if(returnNodeList == null)
                        {
                            // Created lazily on the first added device, which is why the method
                            // can return null.
                            returnNodeList = new NetworkNodeCollection();
                        }
                        deviceNode.Protocol = "WSMAN";
                        returnNodeList.Add(deviceNode);
                    }
                }
            }

            Tracer.Debug("ResolveNode() - EXIT");
            return returnNodeList;
        }


        /// <summary>
        /// Returns the inner text of the first element whose qualified name equals tagName, such as
        /// "dd:DeviceID", or the empty string when the document is null or has no such element.
        /// </summary>
        private string GetElementByTag(XmlDocument adaptedProbeMatch, string tagName)
        {
            return adaptedProbeMatch == null || adaptedProbeMatch.GetElementsByTagName(tagName)[0] == null ? string.Empty : adaptedProbeMatch.GetElementsByTagName(tagName)[0].InnerText;
        }

        /// <summary>
        /// Returns null when the node or address is null or no REST document comes back; otherwise
        /// true when an LPDWW match string is found and false when it is empty.
        /// </summary>
        public bool? ResolveNodeForLPDWW(NetworkNode node,ref CredentialList creds)
        {
            Tracer.Debug("ResolveNodeForLPDWW() - ENTRY");
            bool? isLPDWWSupported = null;

            IPAddress address = ResolverHelper.GetNodeAddress(node);

            if ((node == null) || (address == null))
            {
                Tracer.Debug("ResolveNodeForLPDWW() - " + (node == null ? "Node is null" : address == null ? "Node's address is null" : "why did I come here, huh?"));
                return null;
            }


            string getRole = "systemconfiguration";
            // Uses only the address and role; the first argument is passed as null.
            var restGetXmlDoc = wsDiscovery.GetXmlRestDoc(null, address, getRole);
            if (restGetXmlDoc != null)
                isLPDWWSupported = !string.IsNullOrEmpty(WSHelper.GetLPDWWMatch(restGetXmlDoc));

            Tracer.Debug("ResolveNodeForLPDWW() - EXIT");

            return isLPDWWSupported;
        }

        /// <summary>
        /// Every field except Port is filled only when it is still empty, and Port only while it is
        /// -1, so the first probe match loaded takes priority for each field.
        /// </summary>
        private void LoadDeviceNodeWithProbeMatchInfo(DeviceNode deviceNode, XmlDocument xmlDoc)
        {
            // A missing document, such as an absent adapted match, leaves the node unchanged.
            if (xmlDoc == null)
                return;

            IXPathNavigable probeResultMatchNavigable = xmlDoc.DocumentElement;
            if (probeResultMatchNavigable != null)
            {
                if(string.IsNullOrEmpty(deviceNode.AddressMac))
                {
                    deviceNode.AddressMac = WSHelper.GetHardwareAddressStringFromProbeMatch(probeResultMatchNavigable);
                    // Colons are stripped, so "00:11:22:33:44:55" is stored as "001122334455".
                    if (deviceNode.AddressMac != null)
                        deviceNode.AddressMac = deviceNode.AddressMac.Replace(":", "");
                }

                if (deviceNode.Port == -1)
                {
                    deviceNode.Port = WSHelper.GetPositionFromProbeMatch(probeResultMatchNavigable);
                    // A probe match without a position gives -1, and the port then falls back to
                    // 1.
                    if (deviceNode.Port == -1)
                    {
                        deviceNode.Port = 1;
                    }
                }
                
                if (string.IsNullOrEmpty(deviceNode.DeviceModel))
                {
                    deviceNode.DeviceModel = WSHelper.GetDeviceModelFromProbeMatch(probeResultMatchNavigable);
                }

                string deviceId = WSHelper.GetDeviceIdStringFromProbeMatch(probeResultMatchNavigable);
                if (deviceId != null)
                {
                    if (string.IsNullOrEmpty(deviceNode.DeviceModel))
                    {
                        // When the probe match has no model, the model is parsed from its device
                        // ID string; the manufacturer is parsed from the same string below.
                        deviceNode.DeviceModel = ResolverHelper.ExtractModelString(deviceId);
                    }

                    if (string.IsNullOrEmpty(deviceNode.DeviceManufacturer))
                    {
                        deviceNode.DeviceManufacturer = ResolverHelper.ExtractMfgString(deviceId);
                    }
                }

                if (string.IsNullOrEmpty(deviceNode.NicVersion))
                {
                    deviceNode.NicVersion = WSHelper.GetNicFirmwareVersionFromProbeMatch(probeResultMatchNavigable);
                }

                if (string.IsNullOrEmpty(deviceNode.PrinterFirmwareVersion))
                {
                    deviceNode.PrinterFirmwareVersion = WSHelper.GetDeviceFirmwareVersionFromProbeMatch(probeResultMatchNavigable);
                }

                if (string.IsNullOrEmpty(deviceNode.DeviceClass))
                {
                    // Defaults are applied only if nothing earlier set class or type, so a proxy
                    // type chosen by ResolveNode is not overwritten.
                    deviceNode.DeviceClass = DeviceClass.PTR_CLASS_PRINTER.ToString();
                }

                if (string.IsNullOrEmpty(deviceNode.DeviceType))
                {
                    deviceNode.DeviceType = DeviceType.DEV_HP_JETDIRECT.ToString();
                }
            }
        }
        #endregion
    }
}
