namespace MelteRo.Steps.MpsBilling.Protocols
{
    /// <summary>
    /// SNMP object identifiers that the billing templates query. Only the members that public MIBs define are
    /// here: the Printer-MIB (RFC 3805) marker-supplies and alert table columns and the Host-Resources-MIB
    /// (RFC 2790) printer error state. The vendor-private ones (counters, cartridge and firmware objects, and the
    /// HP_RESTRICTED/CANON_RESTRICTED prefixes) are in no public source, so the files that use them stay out of
    /// the build.
    /// </summary>
    public struct SnmpDefs
    {
        // Printer-MIB prtMarkerSuppliesTable (prtMarkerSuppliesEntry 1.3.6.1.2.1.43.11.1.1)
        public static readonly string kOID_PRTMARKERSUPPLIESDESCRIP = "1.3.6.1.2.1.43.11.1.1.6";
        public static readonly string kOID_PRTMARKERSUPPLIESMAXCAPACITY = "1.3.6.1.2.1.43.11.1.1.8";
        public static readonly string kOID_PRTMARKERSUPPLIESLEVEL = "1.3.6.1.2.1.43.11.1.1.9";

        // Printer-MIB prtAlertTable (prtAlertEntry 1.3.6.1.2.1.43.18.1.1)
        public static readonly string kOID_PRTALERT_SEVERITYLEVEL = "1.3.6.1.2.1.43.18.1.1.2";
        public static readonly string kOID_PRTALERT_TRAININGLEVEL = "1.3.6.1.2.1.43.18.1.1.3";
        public static readonly string kOID_PRTALERT_GROUP = "1.3.6.1.2.1.43.18.1.1.4";
        public static readonly string kOID_PRTALERT_GROUPINDEX = "1.3.6.1.2.1.43.18.1.1.5";
        public static readonly string kOID_PRTALERT_CODE = "1.3.6.1.2.1.43.18.1.1.7";
        public static readonly string kOID_PRTALERT_DESCRIPTION = "1.3.6.1.2.1.43.18.1.1.8";

        // Host-Resources-MIB hrPrinterTable (hrPrinterEntry 1.3.6.1.2.1.25.3.5.1)
        public static readonly string kOID_HR_PRINTER_DETECT_ERROR_STATE = "1.3.6.1.2.1.25.3.5.1.2";
    }
}
