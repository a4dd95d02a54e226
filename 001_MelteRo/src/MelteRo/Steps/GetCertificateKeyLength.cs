/*
 * XML-serializable data classes describing one certificate in the certificate-management
 * namespace, for XmlSerializer to fill from or write to XML. CertificateInfo is the root element
 * and holds identity, usage, issuer, subject and signature-algorithm values. Its ValidityDates and
 * PublicKeyInfo properties hold nested elements of the same namespace. Every property shown only
 * reads or writes its backing field, with no checks, so any range limit comes from the field's
 * type when XmlSerializer converts the text.
 */
using System;
using System.Xml.Serialization;





namespace MelteRo.Steps
{

    /// <summary>
    /// AnonymousType keeps the class name out of the schema type, and IsNullable on the root makes
    /// XmlSerializer write a null instance as an element marked xsi:nil instead of writing nothing.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.hp.com/schemas/imaging/con/service/certificatemanagement/dev")]
    [XmlRoot(Namespace = "http://www.hp.com/schemas/imaging/con/service/certificatemanagement/dev", IsNullable = true)]
    public class CertificateInfo
    {

        /// <summary>
        /// Kept as a byte, so XML with a version outside 0 to 255 makes deserialization throw
        /// instead of truncating the value.
        /// </summary>
        private byte versionField;

        private string thumbprintField;

        private string serialNumberField;

        /// <summary>
        /// Filled through the UsageList property, where each string is one Usage child element; it
        /// stays null when the element is absent.
        /// </summary>
        private string[] usageListField;

        /// <summary>
        /// Parsed as xs:boolean, so "true", "false", "1" and "0" are the accepted texts.
        /// </summary>
        private bool keyGeneratedOnTPMField;

        private bool privateKeyExportableField;

        private string issuerField;

        private string subjectField;

        private string typeField;

        /// <summary>
        /// Stays null when the XML has no ValidityDates element, so readers must check before using
        /// NotBefore or NotAfter.
        /// </summary>
        private CertificateInfoValidityDates validityDatesField;

        /// <summary>
        /// Stays null when the XML has no PublicKeyInfo element.
        /// </summary>
        private CertificateInfoPublicKeyInfo publicKeyInfoField;

        private CertificateInfoX509Extensions x509ExtensionsField;

        private string signatureAlgorithmField;

        public byte Version
        {
            get
            {
                return this.versionField;
            }
            set
            {
                this.versionField = value;
            }
        }

        public string Thumbprint
        {
            get
            {
                return this.thumbprintField;
            }
            set
            {
                this.thumbprintField = value;
            }
        }

        public string SerialNumber
        {
            get
            {
                return this.serialNumberField;
            }
            set
            {
                this.serialNumberField = value;
            }
        }

        /// <summary>
        /// IsNullable = false makes XmlSerializer leave null entries out of the output instead of
        /// writing them as nil Usage elements.
        /// </summary>
        [XmlArrayItem("Usage", IsNullable = false)]
        public string[] UsageList
        {
            get
            {
                return this.usageListField;
            }
            set
            {
                this.usageListField = value;
            }
        }

        public bool KeyGeneratedOnTPM
        {
            get
            {
                return this.keyGeneratedOnTPMField;
            }
            set
            {
                this.keyGeneratedOnTPMField = value;
            }
        }

        public bool PrivateKeyExportable
        {
            get
            {
                return this.privateKeyExportableField;
            }
            set
            {
                this.privateKeyExportableField = value;
            }
        }

        public string Issuer
        {
            get
            {
                return this.issuerField;
            }
            set
            {
                this.issuerField = value;
            }
        }

        public string Subject
        {
            get
            {
                return this.subjectField;
            }
            set
            {
                this.subjectField = value;
            }
        }

        public string Type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        public CertificateInfoValidityDates ValidityDates
        {
            get
            {
                return this.validityDatesField;
            }
            set
            {
                this.validityDatesField = value;
            }
        }

        public CertificateInfoPublicKeyInfo PublicKeyInfo
        {
            get
            {
                return this.publicKeyInfoField;
            }
            set
            {
                this.publicKeyInfoField = value;
            }
        }

        public CertificateInfoX509Extensions X509Extensions
        {
            get
            {
                return this.x509ExtensionsField;
            }
            set
            {
                this.x509ExtensionsField = value;
            }
        }

        public string SignatureAlgorithm
        {
            get
            {
                return this.signatureAlgorithmField;
            }
            set
            {
                this.signatureAlgorithmField = value;
            }
        }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.hp.com/schemas/imaging/con/service/certificatemanagement/dev")]
    public class CertificateInfoValidityDates
    {

        /// <summary>
        /// Each date defaults to DateTime.MinValue when its element is missing, and that cannot be
        /// told apart from a real value.
        /// </summary>
        private System.DateTime notBeforeField;

        private System.DateTime notAfterField;

        public System.DateTime NotBefore
        {
            get
            {
                return this.notBeforeField;
            }
            set
            {
                this.notBeforeField = value;
            }
        }

        public System.DateTime NotAfter
        {
            get
            {
                return this.notAfterField;
            }
            set
            {
                this.notAfterField = value;
            }
        }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.hp.com/schemas/imaging/con/service/certificatemanagement/dev")]
    public class CertificateInfoPublicKeyInfo
    {

        private string algorithmField;

        /// <summary>
        /// A ushort holds 0 to 65535, so common RSA lengths such as 2048 or 4096 bits fit, while
        /// larger text fails to deserialize.
        /// </summary>
        private ushort lengthField;

        /// <summary>
        /// Kept as raw text; nothing here parses or checks its encoding.
        /// </summary>
        private string modulusField;

        /// <summary>
        /// A uint, so the common public exponent 65537 fits, and any value above 4294967295 fails
        /// deserialization.
        /// </summary>
        private uint exponentField;

        public string Algorithm
        {
            get
            {
                return this.algorithmField;
            }
            set
            {
                this.algorithmField = value;
            }
        }

        public ushort Length
        {
            get
            {
                return this.lengthField;
            }
            set
            {
                this.lengthField = value;
            }
        }

        public string Modulus
        {
            get
            {
                return this.modulusField;
            }
            set
            {
                this.modulusField = value;
            }
        }

        public uint Exponent
        {
            get
            {
                return this.exponentField;
            }
            set
            {
                this.exponentField = value;
            }
        }
    }
}
