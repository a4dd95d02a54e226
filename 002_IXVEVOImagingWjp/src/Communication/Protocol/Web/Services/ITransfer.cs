/*
 * Declares a Web Services transfer client. Get takes a probe match as an XPath-navigable document,
 * a credential list and a flag marking an LEDM-adapted match, and it returns an XmlElement. The
 * device, MAC and network identifiers are read-write strings on the same object.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Web.Services
{
    //==============================================================================
    // ITransfer
    //
    // This interface describes the functions that a Web Services Transfer impl provides.
    //===============================================================================
    public interface ITransfer
    {
        String DeviceId
        {
            get;
            set;
        }

        String MacAddress
        {
            get;
            set;
        }

        String NetworkId
        {
            get;
            set;
        }

        XmlElement Get(IXPathNavigable xpathProbeMatch, CredentialList creds, bool isLEDMAdapted);
    }
}
