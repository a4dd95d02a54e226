/*
 * Holds the public string constants used as parameter names, grouped loosely by topic with blank
 * lines and short headings. Most values are camelCase, but several are PascalCase and a few differ
 * from their field names, so each must be used exactly as it is stored. Being const, the values
 * are copied into calling assemblies at compile time.
 */
namespace MelteRo.Metadata
{
    public static class ParameterNames
    {
        /// <summary>
        /// Every Cert field drops the Cert prefix in its value; for example, CertCommonName holds
        /// "commonName" and CertRsaKeyLength holds "rsaKeyLength".
        /// </summary>
        public const string CertCommonName = "commonName";
        public const string CertOrganization = "organization";
        public const string CertOrganizationalUnit = "organizationalUnit";
        public const string CertCity = "city";
        public const string CertState = "state";
        public const string CertCountry = "country";
        public const string CertRsaKeyLength = "rsaKeyLength";
        public const string CertSignatureAlgorithm = "signatureAlgorithm";
        public const string CertCaAllowIntermediate = "caAllowIntermediate";
        /// <summary>
        /// Unlike the camelCase certificate values above, this value is PascalCase and equals
        /// ConfigItemNames.SubjectAlternativeName. The two fields are separate, so editing one
        /// leaves the other unchanged.
        /// </summary>
        public const string CertSubjectAlternativeName = "SubjectAlternativeName";

        /// <summary>
        /// ThumbPrint is PascalCase with a capital P, as are Data, CertificateFileFormat and
        /// PrivateKeyExportable below.
        /// </summary>
        public const string CertThumbPrint = "ThumbPrint";

        public const string CertData = "Data";
        public const string CertCertificateFileFormat = "CertificateFileFormat";
        public const string CertPrivateKeyExportable = "PrivateKeyExportable";

        public const string Oid = "oid";
        public const string Url = "url";
        public const string Field = "field";

        public const string ItemXPath = "itemXPath";

        public const string SequenceXPath = "sequenceXPath";
        public const string SortXPath = "sortXPath";
        public const string SecondaryKey = "secondaryKey";

        /// <summary>
        /// The value is all lower case, "xpath", while ItemXPath, SequenceXPath and SortXPath keep
        /// a capital X and P in theirs.
        /// </summary>
        public const string XPath = "xpath";

        public const string TicketName = "ticketName";
        public const string Password = "password";
        public const string GetTicket = "getTicket";
        public const string SetTicket = "setTicket";

        public const string IgnoreRootElement = "ignoreRootElement";

        public const string EmptyTicket = "emptyTicket";

        public const string SetOperation = "setOperation";

        // Snmp
        public const string SnmpMcoGroupName = "snmpMcoGroupName";

        //
        // Dictionary
        //
        public const string DictionaryName = "dictionaryName";
        public const string DictionaryItemKey = "dictionaryItemKey";
        public const string DictionaryItemType = "dictionaryItemType";

        /// <summary>
        /// The field name says ItemName but the value is "dictionaryForEachKeyName", unlike its
        /// neighbour DictionaryForEachItemValue, whose value matches its name.
        /// </summary>
        public const string DictionaryForEachItemName = "dictionaryForEachKeyName";
        public const string DictionaryForEachItemValue = "dictionaryForEachItemValue";
        public const string DictionaryKeyNames = "dictionaryKeyNames";

        //
        // List
        //
        public const string ListItemType = "listItemType";
        public const string ListName = "listName";

        public const string ListForEachItemValue = "listForEachItemValue";
        public const string ListItemIndex = "listItemIndex";

        public const string ListRootXmlTag = "listRootXmlTag";
        public const string ListItemXmlTag = "listItemXmlTag";

        public const string XmlDocName = "xmlDocName";
        public const string XmlDocRootTag = "xmlDocRootTag";

        /// <summary>
        /// FailedValueNotPresent, ItemNotSupported and McoItems have PascalCase values, unlike the
        /// camelCase entries around them.
        /// </summary>
        public const string FailedValueNotPresent = "FailedValueNotPresent";

        public const string ItemNotSupported = "ItemNotSupported";

        public const string McoItems = "McoItems";
        public const string McoTicketInfoXPath = "mcoTicketInfoXPath";

        public const string ProbeMatch = "probeMatch";
        public const string Mcid = "mcid";
        public const string Uuid = "uuid";
        public const string ReturnNullAs = "returnNullAs";
        public const string ServiceUrlPath = "serviceUrlPath";
        public const string UseGuestUser = "useGuestUser";

        public const string AppId = "appId";
        public const string DescriptionsLocValue = "descriptionsLocValue";
        public const string IconStream = "iconStream";
        public const string RequestedPosition = "requestedPosition";
        public const string InitialPostQueryFormatString = "initialPostQueryFormatString";
        public const string NetworkDomain = "networkDomain";
        public const string NetworkPassword = "networkPassword";
        public const string NetworkUserName = "networkUserName";
        public const string TitleLocValue = "titleLocValue";
        public const string WebUri = "webUri";
        public const string Binding = "binding";
        public const string LocalizedApplicationTitles = "localizedApplicationTitles";
        public const string LocalizedApplicationDescriptions = "localizedApplicationDescriptions";
    }
}
