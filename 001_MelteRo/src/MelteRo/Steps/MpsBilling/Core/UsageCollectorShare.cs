/*
 * Base for usage collectors, holding the appliance helper and the XML documents that derived
 * collectors share. The parameterless constructor falls back to a new ApplianceHelper.
 */
using System.Xml;
using EapNetworkLib;

namespace MelteRo.Steps.MpsBilling.Core
{
    public class UsageCollectorShare
    {
        protected internal readonly IApplianceHelper ItsApplianceHelper;
        protected internal XmlDocument _request;
        protected internal XmlDocument _resultXmlDocument = new XmlDocument();

        public UsageCollectorShare()
        {
            ItsApplianceHelper = new ApplianceHelper();
        }

        public UsageCollectorShare(IApplianceHelper applianceHelper) 
        {
            ItsApplianceHelper = applianceHelper;
        }
    }
}
