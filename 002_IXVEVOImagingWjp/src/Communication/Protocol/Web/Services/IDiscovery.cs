using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Sockets;
using System.Xml;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Web.Services
{
    //==============================================================================
    // IDiscovery
    //
    // This interface describes the functions a Web Services Discovery impl provides.
    //===============================================================================
    public interface IDiscovery
    {
        // Prob a IP address for a single probe match xml doc
        XmlDocument Probe(IPAddress ipAddress);

        // Probe returning a xml collection
        Collection<XmlDocument> Probe(int port, int ttl);

        // Probes returning xml collections by families (v4 and v6).
        Dictionary<AddressFamily, Collection<XmlDocument>> Probes(int port, int ttl);

        //Multi probes for the given ipAddress 
        Collection<WSProbeResult> MultiProbeAndAdapt(IPAddress ipAddress, XmlDocument originalProbeMatch, bool adaptIfLEDM, bool allowWSNetworkDevices, bool allowWSProxyDevices, bool skipDSSCallforAdaptedProbeMatch);

        // Manipulate an LEDM register to support LEDM 2.0
        XmlDocument GetAdaptedProbeMatch(XmlDocument ledmProbeMatch);

        // Manipulate an LEDM register to support LEDM 2.0
        XmlDocument GetAdaptedProbeMatch(XmlDocument ledmProbeMatch, WebCredential cred);

        // To get the XmlRest doc with a simple data 
        XmlDocument GetXmlRestDoc(string messageId, IPAddress ipAddress, string endPoint);
    }
}
