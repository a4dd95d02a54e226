/*
 * Holds the access settings for one device's usage collection, plus a base class that gives
 * derived collectors a shared appliance helper and request and result XML documents.
 */
using System.Xml;
using EapNetworkLib;
using EapXmlRepository;
using log4net;
using MPSBilling.Printers.Common;

namespace MPSBilling.Core
{
    public class UsageDeviceAccess
    {
        public NetLibDeviceCredentials Credentials { get; set; }
        public DeviceAddress Address { get; set; }
        public string DeviceGuid { get; set; }
        public string ModelName { get; set; }
        public int BucketId { get; set; }
        public bool UseHttpKeepAlives { get; set; }
        public int GetDelay { get; set; }
        public int SnmpTimeout { get; set; }
    }

    public class UsageCollectorShare
    {
        protected internal readonly IApplianceHelper ItsApplianceHelper;
        protected internal XmlDocument _request;
        /// <summary>
        /// Starts as an empty document. UsageCollector.Usage replaces it on each call, so every
        /// call overwrites the result of the previous one.
        /// </summary>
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
