/*
 * Processes certificate-related MCOs. CACertificateResponseProcessor treats a DuplicateCertificate
 * failure as success and any other failure as a device error. CertDeviceCADetailsRequestProcessor
 * reads the device's CA certificate list over an XML REST GET. It turns each certificate into a
 * "thumbprint|subject" string and stores the list on the CertDeviceCADetails MCO as a
 * CertificateDetails parameter. CertDeviceCADetailsResponseProcessor then copies that list into
 * the Value of the MCO being processed.
 */
using System.Collections.Specialized;
using System.Linq;

using McoCommonLib.MCObjectModel;
using McoTranslation.Message;

using MelteRo;
using System.Xml.Linq;
using System.Collections.Generic;
using EapNetworkLib;
using System;

namespace McoTranslation.CustomProcessors.CACertificate
{
    internal class CACertificateResponseProcessor : McoResponseProcessor
    {
        public CACertificateResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
                    : base(mcoResponse, operationType)
        { }

        public override bool Process(string mcoName)
        {
            var result = mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals(mcoName));
            // The NameValueCollection indexer returns null for a missing key, so this only runs
            // when a FailureDetails entry exists.
            if (result.Value?.ResultDetails?["FailureDetails"] != null)
            {
                // The null-conditional makes this a nullable bool, so it is compared with true.
                if (result.Value.ResultDetails?["FailureDetails"].Contains("DuplicateCertificate") == true)
                {
                    result.Value.ResultCode = McoResultCode.Success;
                    result.Value.ResultReason = McoResultReason.None;
                    // The details are replaced by a single clean entry. For example, "Import
                    // failed: DuplicateCertificate" becomes just "DuplicateCertificate".
                    result.Value.ResultDetails = new NameValueCollection { { "FailureDetails", "DuplicateCertificate" } };
                }
                else
                {
                    result.Value.ResultCode = McoResultCode.Failed;
                    result.Value.ResultReason = McoResultReason.DeviceError;
                }
            }
            return true;
        }
    }
    internal class CertDeviceCADetailsRequestProcessor : McoRequestProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        private const string url = "/certificatemanagement";
        public CertDeviceCADetailsRequestProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType)
                   : base(mcoRequest, operationType)
        { }
        public override bool Process(string mcoName)
        {
            // The MCO is found by its fixed name, not by mcoName.
            var targetMco = mcoRequest.mcos.FirstOrDefault((a) => a.Name.Equals("CertDeviceCADetails"));
            List<string> certificateValues = new List<string>();
            if (targetMco != null)
            {
                string deviceAddress = mcoRequest.DeviceAddress;
                XElement xml = XElement.Parse(XmlGet(deviceAddress));
                // The namespaces are stripped so the plain local names below match. Otherwise
                // Descendants("CertificateInfo") would find nothing in namespaced XML.
                RemoveNamespaces(xml);
                foreach (XElement certinfos in xml.Descendants("CertificateInfo"))
                {
                    string thumbprint = certinfos.Element("Thumbprint")?.Value;
                    string subject = certinfos.Element("Subject")?.Value;

                    // A certificate missing either its thumbprint or its subject is skipped.
                    if (!string.IsNullOrEmpty(thumbprint) && !string.IsNullOrEmpty(subject))
                    {
                        // For example, thumbprint "AB12" and subject "CN=Root" give
                        // "AB12|CN=Root".
                        string certificateValue = thumbprint + "|" + subject;
                        certificateValues.Add(certificateValue);
                    }
                }
            }
            // When the MCO exists, the list is added even if it is empty. That way the response
            // processor still finds the key.
            targetMco?.AddParameter("CertificateDetails", certificateValues);
            return true;
        }
        /// <summary>
        /// This performs an HTTP GET on port 7627, using the request's device address and
        /// credentials. The XPath selects the CACertificateInfoList element from the SOAP envelope.
        /// </summary>
        public string XmlGet(string device)
        {
            DeviceAddress address = new DeviceAddress() { HostAddress = mcoRequest.DeviceAddress };
            XmlRestManager mgr = new XmlRestManager(null);
            var dict = new XmlRestSetting(url, "//s:Envelope/s:Body/cert:CACertificateInfoList");
            dict.GetTicketId = "GetRequestJedi.CertificateManagementCACertificateInfoList";
            dict.GetOperation = XmlRestOperationType.HttpGet;
            dict.Port = 7627;
            dict.DeviceCredentials = mcoRequest.DeviceCredentials.NetworkLibraryCredentials;
            return mgr.GetSettingValue(address, dict);
        }
        /// <summary>
        /// This renames element names in place, working down through every descendant. Attribute
        /// names are left unchanged.
        /// </summary>
        private static void RemoveNamespaces(XElement element)
        {
            // Cleanup this element if it has a namespace
            if (element.Name.Namespace != XNamespace.None)
            {
                element.Name = element.Name.LocalName;
            }

            // Recusivly clean child Elements.
            foreach (var e in element.Elements())
            {
                RemoveNamespaces(e);
            }
        }
    }
    internal class CertDeviceCADetailsResponseProcessor : McoResponseProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        public CertDeviceCADetailsResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
                    : base(mcoResponse, operationType)
        { }
        public override bool Process(string mcoName)
        {
            var targetMco = mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("CertDeviceCADetails"));

            var mco = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name.Equals(mcoName));
            // The stored list is copied only when the request side added the CertificateDetails
            // parameter. Otherwise the Value is left as it was.
            if (targetMco.Key.ParametersDictionary.Keys.Contains("CertificateDetails"))
            {
                targetMco.Key.ParametersDictionary.TryGetValue("CertificateDetails", out var certificateDetails);
                mco.Value = certificateDetails;
            }
            return true;
        }
    }
}
