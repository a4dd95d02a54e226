/*
 * Splits the previous step's text on '|' into XML fragments and deserializes each one into a
 * CertificateInfo. It returns the upper-cased thumbprints of those whose UsageList contains
 * "None", joined with '|'. Empty or whitespace input succeeds with an empty string, and null input
 * fails. Any fragment that cannot be deserialized fails the whole step and marks the pipeline
 * Failed with InvalidInput. CertificateInfoX509Extensions is an XML-serialization shape for a
 * certificate's extension data, and each property is a plain get/set over its backing field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace MelteRo.Steps
{
    /// <summary>
    /// The type is anonymous in the schema and bound to the given XML namespace, which the
    /// serializer uses when matching these elements.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.hp.com/schemas/imaging/con/service/certificatemanagement/dev")]
    public class CertificateInfoX509Extensions
    {
        /// <summary>
        /// Several extensions are typed as object, so their XML content is accepted without a typed
        /// model; only the extended key usages and basic constraints are read as strings.
        /// </summary>
        private object keyUsageListField;

        private string[] extendedKeyUsageListField;

        private object authorityKeyIdentifierField;

        private object subjectKeyIdentifierField;

        private string basicConstraintsField;

        private object additionalExtensionListField;

        private object subjectAlternativeNameListField;

        public object KeyUsageList
        {
            get
            {
                return this.keyUsageListField;
            }
            set
            {
                this.keyUsageListField = value;
            }
        }

        /// <summary>
        /// Each array entry is read from and written as an ExtendedKeyUsage child element inside
        /// the ExtendedKeyUsageList element.
        /// </summary>
        [XmlArrayItem("ExtendedKeyUsage", IsNullable = false)]
        public string[] ExtendedKeyUsageList
        {
            get
            {
                return this.extendedKeyUsageListField;
            }
            set
            {
                this.extendedKeyUsageListField = value;
            }
        }

        public object AuthorityKeyIdentifier
        {
            get
            {
                return this.authorityKeyIdentifierField;
            }
            set
            {
                this.authorityKeyIdentifierField = value;
            }
        }

        public object SubjectKeyIdentifier
        {
            get
            {
                return this.subjectKeyIdentifierField;
            }
            set
            {
                this.subjectKeyIdentifierField = value;
            }
        }

        public string BasicConstraints
        {
            get
            {
                return this.basicConstraintsField;
            }
            set
            {
                this.basicConstraintsField = value;
            }
        }

        public object AdditionalExtensionList
        {
            get
            {
                return this.additionalExtensionListField;
            }
            set
            {
                this.additionalExtensionListField = value;
            }
        }

        public object SubjectAlternativeNameList
        {
            get
            {
                return this.subjectAlternativeNameListField;
            }
            set
            {
                this.subjectAlternativeNameListField = value;
            }
        }
    }

    /// <summary>
    /// Reads the certificate list produced by an earlier step. Only the thumbprints of certificates
    /// whose usage list contains "None" reach the step result.
    /// </summary>
    class PipelineStepGetIdentityCertificateMatch : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
           if (Pipeline.LastResult == null)
            {
                stepResult = string.Empty;
                var msg = string.Format("pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.");
                PipelineStep.Log.Error(msg);
                AddResultDetails(msg);
                return false;
            }

            try
            {
                var resultDetails = Pipeline.LastResult.ToString();
                stepResult = string.Empty;
                var doc = new XmlDocument();

                // Empty input is treated as having nothing to match; the step
                // succeeds with an empty result and does not try to parse it.
                if (string.IsNullOrWhiteSpace(resultDetails))
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Success;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.None;
                    stepResult = string.Empty;
                    return true;                    
                }

                // Each '|'-separated piece must be a complete CertificateInfo XML document.
                // "<a/>|<b/>" yields two fragments, while a trailing '|' yields an empty fragment
                // that fails deserialization and so fails the step.
                List<string> items = resultDetails.Split('|').ToList();
                List<CertificateInfo> lstCertificateInfo = new List<CertificateInfo>();

                items.ForEach(e =>
                {
                    lstCertificateInfo.Add(Extract(e));
                });

                var availableIdentityCertificate =  lstCertificateInfo.FirstOrDefault(e => e.UsageList.Contains("NetworkIdentity"));
                // The query is lazy and is enumerated twice, once by Count and once by Join;
                // thumbprints keep the input order.
                var availableCACertificates = lstCertificateInfo.Where(e => e.UsageList.Contains("None")).Select(e => e.Thumbprint);

                string aggregateCACertificates = string.Empty;
         
                if (availableCACertificates.Count() > 0)
                {
                    aggregateCACertificates = string.Join("|", availableCACertificates);
                }

                // Example: thumbprints "ab12" and "cd34" give "AB12|CD34". With no match the
                // result is an empty string and the step still succeeds.
                stepResult = aggregateCACertificates.ToUpperInvariant();
                return true;
            }
            catch (Exception exception)
            {
                // Any exception in splitting, deserializing or filtering is reported as invalid
                // input. The inner message is preferred because XmlSerializer wraps XML parse
                // errors in an outer exception.
                var msg = string.Format("Exception while deserializing Xml {0}", exception.InnerException == null ? exception.Message : exception.InnerException.Message);
                Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                stepResult = string.Empty;
                PipelineStep.Log.Debug(msg);
                AddResultDetails(msg);
                return false;
            }
        }

        private static CertificateInfo Extract(string xmlToWork)
        {
            // A new serializer and reader are created for every fragment. The text must have a
            // CertificateInfo root, or Deserialize throws.
            var xs = new XmlSerializer(typeof(CertificateInfo));
            var strReader = new StringReader(xmlToWork);
            return (CertificateInfo)xs.Deserialize(strReader);
        }
    }
}
