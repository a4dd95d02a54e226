/*
 * Gathers the shared vocabulary of the appliance and usage-collection code as static fields of one
 * struct. The fields hold numeric error codes kept as decimal strings, human-readable error texts,
 * XML element and attribute names, attribute values for colours, paper sizes and output kinds,
 * property keys, file paths, and retry and timeout defaults. Every field except snmpOids and
 * recordSnmpOidsRequested is static readonly, so its value is fixed once the type initializer runs
 * on first access. Those two stay writable and form process-wide state that every reader sees
 * alike. Codes and their texts are paired by name only, and several constants hold the same
 * string, so a value alone does not always say which constant it came from.
 */
using System.Collections.Generic;

namespace MelteRo.Steps.MpsBilling.Printers.Common
{
    /// <summary>
    /// Only static fields are declared, so an instance of this struct carries no data and every
    /// member is reached through the type name. The fields are static readonly rather than const,
    /// so their values are read from this type at run time. That means none of them can be a case
    /// label in a switch or an attribute argument; callers compare with == or use them as
    /// dictionary keys. It also means a changed value reaches other assemblies without recompiling
    /// them.
    /// </summary>
    public struct ApplianceDefs
    {
        /**
         * Appliance Common Constants
         */
        public static Dictionary<string, string> snmpOids = new Dictionary<string, string>();
        /// <summary>
        /// Like snmpOids just above it, this flag is static but not readonly, so the whole process
        /// shares one value that any code may change; it starts as false. snmpOids is a single
        /// Dictionary built by the type initializer with the default string comparer, so a key
        /// matches only on exact, case-sensitive text. Add throws on a key that is already present,
        /// while the indexer overwrites it. Dictionary does not support concurrent writers, so
        /// filling it from several threads needs outside locking. Because that field is not
        /// readonly, the whole map can also be replaced.
        /// </summary>
        public static bool recordSnmpOidsRequested = false;
        /// <summary>
        /// A .NET custom format with no separators: four-digit year, two-digit month, then
        /// two-digit day, each zero-padded. The capital MM means month; lowercase mm would mean
        /// minutes. For years 1000 to 9999 the result is always eight digits, so sorting these
        /// strings as text puts them in date order. ToString with only a format string uses the
        /// current culture's calendar, so passing CultureInfo.InvariantCulture keeps the year
        /// Gregorian.
        /// </summary>
        public static readonly string DATE_FORMAT_TIME_YYYYMMDD = "yyyyMMdd";

        /// <summary>
        /// Minor error codes are decimal strings from "0" to "15" with no gaps. The local error
        /// codes below also start at "0" and reuse every one of these strings, so a code string on
        /// its own does not say which set it belongs to. Because they are strings, they compare by
        /// text: "10" matches only "10", not "010", and sorting as text puts "10" before "2".
        /// </summary>
        public static readonly string       kMINOR_ERROR_APPLIANCE      = "0";
        public static readonly string       kMINOR_ERROR_DEVQUERY       = "1";
        public static readonly string       kMINOR_ERROR_USAGECOLL      = "2";
        public static readonly string       kMINOR_ERROR_DEVMAPPER      = "3";
        public static readonly string       kMINOR_ERROR_SWUPDATE       = "4";
        public static readonly string       kMINOR_ERROR_TEST_INFO      = "5";
        public static readonly string       kMINOR_ERROR_GET_FILE       = "6";
        public static readonly string       kMINOR_ERROR_EMAIL_AUDIT    = "7";
        public static readonly string       kMINOR_ERROR_RESTART        = "8";
        public static readonly string       kMINOR_ERROR_GET_WORK       = "9";
        public static readonly string       kMINOR_ERROR_JOBACCT        = "10";
        public static readonly string       kMINOR_ERROR_ERRORHANDLER   = "11";
        public static readonly string       kMINOR_ERROR_DEVICE         = "12";
        public static readonly string       kMINOR_ERROR_TRAPS          = "13";
        public static readonly string       kMINOR_ERROR_SNMPSET        = "14";
        public static readonly string       kMINOR_ERROR_UPDATECONFIG   = "15";

        /// <summary>
        /// Local error codes run as decimal strings from "0" to "73", with "57" absent, followed by
        /// a lone "129". Most have a kLOCAL_ERROR_DEF_ text further down with the same suffix, but
        /// that pairing is by name only and no table here joins them. Some codes, such as
        /// kLOCAL_ERROR_ASSET_SN_MISMATCH and kLOCAL_ERROR_HARDWARE, have no text with a matching
        /// suffix. kLOCAL_ERROR_SUCCESS is "0", the same string as kMINOR_ERROR_APPLIANCE and
        /// kBOGUS_EIO_PORT_NUMBER.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_SUCCESS                                    = "0";
        public static readonly string       kLOCAL_ERROR_CREATEDOC                                  = "1"; // _CreateDocWrapper fail
        public static readonly string       kLOCAL_ERROR_ASSET_SN_MISMATCH                          = "2";
        public static readonly string       kLOCAL_ERROR_APP_SN_MISMATCH                            = "3";
        public static readonly string       kLOCAL_ERROR_UNSUPPORTED_OID                            = "4";
        public static readonly string       kLOCAL_ERROR_UNKNOWN_IP                                 = "5";
        public static readonly string       kLOCAL_ERROR_SNMP_ERROR                                 = "6";
        public static readonly string       kLOCAL_ERROR_DNS_RESOLUTION                             = "7";
        public static readonly string       kLOCAL_ERROR_NO_DATA_COLLECTED                          = "8"; // data collector fail
        public static readonly string       kLOCAL_ERROR_UNKNOWN_EXCEPTION                          = "9";
        public static readonly string       kLOCAL_ERROR_USERID_EXCEPTION                           = "10";
        public static readonly string       kLOCAL_ERROR_PASSWD_EXCEPTION                           = "11";
        public static readonly string       kLOCAL_ERROR_SERIAL_NUM_EXCEPTION                       = "12";
        public static readonly string       kLOCAL_ERROR_NO_APP_SERIAL_NUM                          = "13";
        public static readonly string       kLOCAL_ERROR_NO_APP_ELEMENT                             = "14";
        /// <summary>
        /// Codes 15 and 16 cover values from a query that could not be read as an integer or a
        /// float; code 72 further down adds the same case for Counter32. Their texts drop the
        /// QUERY_ part of the name and become kLOCAL_ERROR_DEF_BAD_INTEGER,
        /// kLOCAL_ERROR_DEF_BAD_FLOAT and kLOCAL_ERROR_DEF_BAD_COUNTER32, so a search on the code's
        /// full suffix will not find its text.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_QUERY_BAD_INTEGER                          = "15";
        public static readonly string       kLOCAL_ERROR_QUERY_BAD_FLOAT                            = "16";
        /// <summary>
        /// Codes 17 to 19 split the toner checks by bound. For the maximum level, zero and negative
        /// are both listed as errors. For the current level and for coverage, only negative is, so
        /// a reading of exactly zero is not covered by these two codes. Readings above the upper
        /// bound have their own codes, 32 and 33.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_MAXTONERLEVEL_NEGATIVEORZERO               = "17";
        public static readonly string       kLOCAL_ERROR_TONERLEVEL_NEGATIVE                        = "18";
        public static readonly string       kLOCAL_ERROR_TONERCOVERAGE_NEGATIVE                     = "19";
        public static readonly string       kLOCAL_ERROR_DEVICE_CREATION_EXCEPTION                  = "20";
        public static readonly string       kLOCAL_ERROR_XSP                                        = "21";
        public static readonly string       kLOCAL_ERROR_MISMATCHED_COMPONENT                       = "22";
        public static readonly string       kLOCAL_ERROR_WRITE_FILE                                 = "23";
        public static readonly string       kLOCAL_ERROR_CLOSE_FILE                                 = "24";
        /// <summary>
        /// Codes 25 to 31 belong to install and update handling: transaction, file creation, base64
        /// decoding, untarring, version check, copying and the batch step. Each has a text below
        /// with the same suffix, e.g. kLOCAL_ERROR_UPDATE_FAIL_TAR is "28" and
        /// kLOCAL_ERROR_DEF_UPDATE_FAIL_TAR reads "Error un-tarring install file".
        /// </summary>
        public static readonly string       kLOCAL_ERROR_TRANSACTION                                = "25";
        public static readonly string       kLOCAL_ERROR_CREATE_FILE                                = "26";
        public static readonly string       kLOCAL_ERROR_UPDATE_FAIL_B64                            = "27";
        public static readonly string       kLOCAL_ERROR_UPDATE_FAIL_TAR                            = "28";
        public static readonly string       kLOCAL_ERROR_NO_VERSION_CHANGE                          = "29";
        public static readonly string       kLOCAL_ERROR_UPD_COPY_FAILED                            = "30";
        public static readonly string       kLOCAL_ERROR_UPD_DOS_ERROR                              = "31";
        public static readonly string       kLOCAL_ERROR_TONERLEVEL_OVER100PERCENT                  = "32"; //>100%
        public static readonly string       kLOCAL_ERROR_TONERCOVERAGE_OVER100PERCENT               = "33"; // >1000%
        public static readonly string       kLOCAL_ERROR_BAD_JETDIRECT_PORT_NUMBER                  = "34"; //Jetdirect port error status code 
        /// <summary>
        /// Codes 35 to 38 report parts missing from a test-info request. Their texts name the same
        /// XML parts that kTEST_INFO_REQUEST, kTEST_INFO_TEST_ID, kTEST_INFO_PARM_KEY and
        /// kTEST_INFO_PARM_VALUE hold, so one of these codes and its text name the part that was
        /// absent.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_NO_TESTREQS_SPECIFIED                      = "35";
        public static readonly string       kLOCAL_ERROR_NO_TEST_TESTID                             = "36";
        public static readonly string       kLOCAL_ERROR_NO_PARAM_KEY                               = "37";
        public static readonly string       kLOCAL_ERROR_NO_PARAM_VALUE                             = "38";
        public static readonly string       kLOCAL_ERROR_CREATE_COLLECTOR_FAIL                      = "39";
        public static readonly string       kLOCAL_ERROR_HARD_DISK_MISSING                          = "40";
        public static readonly string       kLOCAL_ERROR_CREATE_ZIP_FILE                            = "41";
        public static readonly string       kLOCAL_ERROR_SEND_ZIP_FILE                              = "42";
        /// <summary>
        /// Codes 43 to 45 cover the email-audit path in order: the data it needs is missing, the
        /// document cannot be serialized, or it cannot be sent. Their texts carry the same
        /// suffixes.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_MISSING_AUDIT_INFO                         = "43";
        public static readonly string       kLOCAL_ERROR_UNABLE_TO_SERIALIZE_DOCUMENT_FOR_EMAIL_AUDIT = "44";
        public static readonly string       kLOCAL_ERROR_UNABLE_TO_SEND_EMAIL_AUDIT                 = "45";
        public static readonly string       kLOCAL_ERROR_CUSTOMER_PIN_EXCEPTION                     = "46";
        public static readonly string       kLOCAL_ERROR_NO_TRANSACTION_ID_ELEMENT                  = "47";
        public static readonly string       kLOCAL_ERROR_DOC_VALIDATION                             = "48";
        public static readonly string       kLOCAL_ERROR_FILE_WRITE                                 = "49";
        public static readonly string       kLOCAL_ERROR_INV_SN                                     = "50";
        public static readonly string       kLOCAL_ERROR_INV_TID                                    = "51";
        /// <summary>
        /// The text for code 52 speaks of a singleton XML node, so this one code covers both a node
        /// that is absent and one that appears more than once; the code alone does not tell the two
        /// cases apart.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_MIS_OR_DUP                                 = "52";
        public static readonly string       kLOCAL_ERROR_NO_DTD                                     = "53";
        public static readonly string       kLOCAL_ERROR_UNHANDLED_DOC                              = "54";
        public static readonly string       kLOCAL_ERROR_UNKNOWN                                    = "55";
        public static readonly string       kLOCAL_ERROR_HARDWARE                                   = "56";
        /// <summary>
        /// Code 58 follows 56 directly, and no "57" is defined. Any loop or lookup that assumes
        /// every number from 0 to 73 exists will find one gap there.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_SNMP_SET                                   = "58";
        public static readonly string       kLOCAL_ERROR_SNMP_FAILED_ERROR                          = "59";
        public static readonly string       kLOCAL_ERROR_UNSUPPORTED_SERIAL_OID                     = "60";
        public static readonly string       kLOCAL_ERROR_SNMP_WRONG_COMMUNITY_NAME                  = "61";
        public static readonly string       kLOCAL_ERROR_INVALID_STRING                             = "62";
        /// <summary>
        /// Code 63 is the only one whose name mentions both SNMP versions; kLOCAL_ERROR_SNMP_ERROR
        /// (6), kLOCAL_ERROR_SNMP_SET (58), kLOCAL_ERROR_SNMP_FAILED_ERROR (59) and
        /// kLOCAL_ERROR_SNMP_WRONG_COMMUNITY_NAME (61) are the other SNMP codes in this set.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_SNMPV3_FAILED_USING_V1                     = "63";
        public static readonly string       kLOCAL_ERROR_MALFORMED_URL                              = "64";
        public static readonly string       kLOCAL_ERROR_TIMEOUT_URL                                = "65";
        public static readonly string       kLOCAL_ERROR_UNKNOWN_IP_AFTER_HTTPS_REDIRECT            = "66";
        public static readonly string       kLOCAL_ERROR_MIDSTREAM_COMMUNICTIONS_FAILURE            = "67";
        public static readonly string       kLOCAL_ERROR_LEDM_SERVICE                               = "68";
        public static readonly string       kLOCAL_ERROR_WS_SERVICE                                 = "69";
        public static readonly string       kLOCAL_ERROR_LEDM_MISSING_TREE                          = "70";
        public static readonly string       kLOCAL_ERROR_HOSTNAME_AND_IP_MISSING                    = "71";
        public static readonly string       kLOCAL_ERROR_QUERY_BAD_COUNTER32                        = "72";
        public static readonly string       kLOCAL_ERROR_QUERY_PAGE_COUNT_MISSING                   = "73";
        /// <summary>
        /// "129" stands far from the 0 to 73 run. A check that treats codes as one contiguous
        /// range, such as parsing to int and comparing against 73, would reject it, and no text
        /// with a matching suffix exists for it here.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_NEW_S2S_HOSTS_RESULTS                      = "129";

        /// <summary>
        /// From here on come the human-readable texts. Several end in a separator so that a detail
        /// can be joined on directly. kLOCAL_ERROR_DEF_MODELNAME_UNSUPPORTED and
        /// kLOCAL_ERROR_DEF_UNSUPPORTED_OID end in ": ", and kLOCAL_ERROR_DEF_CREATEDOC ends in ".
        /// ". Texts that end with no space need one added by the caller if anything is joined after
        /// them.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_DEF_SUCCESS                                = "Success";
        /// <summary>
        /// No code has the MODELNAME suffix. This text is a complete sentence with its own full
        /// stop, unlike the shorter text on the next line, which ends in a colon and a space and
        /// reads properly only with a detail appended, such as a model string.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_DEF_MODELNAME                              = "Device does not understand Model Name Query (device not supported).";
        public static readonly string       kLOCAL_ERROR_DEF_MODELNAME_UNSUPPORTED                  = "Device Not Supported: ";
        public static readonly string       kLOCAL_ERROR_DEF_CREATEDOC                              = "Document Creation Error. ";
        public static readonly string       kLOCAL_ERROR_DEF_APP_SN_MISMATCH                        = "Appliance Serial Number Mismatch";
        /// <summary>
        /// Pairs by suffix with code 4. With the trailing ": ", joining the OID string gives
        /// "Unsupported OID error: " followed by that OID, with no extra space needed.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_DEF_UNSUPPORTED_OID                        = "Unsupported OID error: ";

        // S2S related string begin
        public static readonly string       kLOCAL_ERROR_DEF_HP_RESTRICTED                          = "This is HP Restricted ";
        /// <summary>
        /// Each of these restricted-status texts ends in a space, so text joined after it stays
        /// separated. The STD and HR variants repeat the base wording with one extra word before
        /// that space. An exact comparison keeps them apart, but a StartsWith check on the base
        /// text also matches the two variants.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_DEF_HP_RESTRICTED_STD                      = "This is HP Restricted STD ";
        public static readonly string       kLOCAL_ERROR_DEF_HP_RESTRICTED_HR                       = "This is HP Restricted HR ";
        public static readonly string       kLOCAL_ERROR_DEF_CANON_RESTRICTED                       = "This is Restricted ";
        /// <summary>
        /// Pairs by suffix with code 71, the one text in this block that also has a code.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_DEF_HOSTNAME_AND_IP_MISSING                = "Hostname and IP address missing.";
        // S2S related string end

        public static readonly string       kLOCAL_ERROR_DEF_UNKNOWN_IP                             = "Timeout trying to reach IP";
        /// <summary>
        /// Pairs by suffix with code 66. It is kLOCAL_ERROR_DEF_UNKNOWN_IP plus " after HTTPS
        /// redirect", so a StartsWith or Contains test on the shorter text also matches this one;
        /// only an exact == comparison keeps them apart.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_DEF_UNKNOWN_IP_AFTER_HTTPS_REDIRECT        = "Timeout trying to reach IP after HTTPS redirect";
        /// <summary>
        /// Two texts cover code 67's subject; the HTTPS one is the plain one plus " using HTTPS".
        /// The same caution about prefix matching applies to this pair as to the two timeout texts
        /// above.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_DEF_MIDSTREAM_COMMUNICATION_FAILURE_HTTPS  = "Mid-stream communications failure using HTTPS";
        public static readonly string       kLOCAL_ERROR_DEF_MIDSTREAM_COMMUNICATION_FAILURE        = "Mid-stream communications failure";
        /// <summary>
        /// The LEDM and WS* service texts pair in meaning with codes 68 and 69, though their names
        /// add _ERROR, which the code names do not have.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_DEF_LEDM_SERVICE_ERROR                     = "LEDM service error";
        public static readonly string       kLOCAL_ERROR_DEF_WS_SERVICE_ERROR                       = "WS* service error";
        /// <summary>
        /// The name carries DEV where its neighbours carry DEF, so a search for the
        /// kLOCAL_ERROR_DEF_ prefix misses it. The text ends in "name=" with no space, so the
        /// missing tree or element name is meant to follow straight after the equals sign.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_DEV_LEDM_MISSING_TREE                      = "LEDM required tree/element not found. name=";
        /// <summary>
        /// No code has the UNKNOWN_URL suffix; the code whose name is closest in meaning is
        /// kLOCAL_ERROR_TIMEOUT_URL, "65".
        /// </summary>
        public static readonly string       kLOCAL_ERROR_DEF_UNKNOWN_URL                            = "Timeout trying to reach URL";
        public static readonly string       kLOCAL_ERROR_DEF_MALFORMED_URL                          = "URL is malformed";
        /// <summary>
        /// These four SNMPGet texts, like the SNMP exception texts after them, have no code with a
        /// matching suffix. The SNMP codes defined above are 6, 58, 59, 61 and 63, but nothing here
        /// states which text goes with which of them.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_DEF_SNMPGET_BAD_VALUE                      = "SNMPGet Bad Value Error";        // from SnmpGet
        public static readonly string       kLOCAL_ERROR_DEF_SNMPGET_READ_ONLY                      = "SNMPGet Read Only Error";
        public static readonly string       kLOCAL_ERROR_DEF_SNMPGET_FAILED                         = "SNMPGet Failed Error";
        public static readonly string       kLOCAL_ERROR_DEF_SNMPGET_UNKNOWN_ERROR                  = "SNMPGet Unknown Error";
        public static readonly string       kLOCAL_ERROR_DEF_SNMP_ERROR                             = "SNMP Error";                    // SNMP Error(com.adventnet.snmp.snmp2.SnmpException)
        public static readonly string       kLOCAL_ERROR_DEF_SNMP_BAD_VALUE_EXCEPT                  = "SNMP Bad Value Exception";      // SNMP Error(com.adventnet.snmp.snmp2.SnmpBadValueException) 
        public static readonly string       kLOCAL_ERROR_DEF_SNMP_IO_EXCEPT                         = "SNMP IO Exception";             // SNMP non SNMP Error(java.io.IOException)
        public static readonly string       kLOCAL_ERROR_DEF_SNMP_NULL_RESPONSE_EXCEPT              = "SNMP Null Response Exception";  // SNMP non SNMP Error(com.adventnet.snmp.snmp2.SnmpNullResponseException)
        /// <summary>
        /// Pairs by suffix with code 7. The text has no trailing space or separator, so it reads as
        /// a complete message.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_DEF_DNS_RESOLUTION                         = "DNS could not resolve address";
        /// <summary>
        /// Shares the SNMP_SET stem with code 58 but adds _EXCEPTION, so the names do not match
        /// exactly.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_DEF_SNMP_SET_EXCEPTION                     = "SNMPSet Exception";
        public static readonly string       kLOCAL_ERROR_DEF_NO_DATA_COLLECTED                      = "No Usage Data Collected";
        /// <summary>
        /// These three texts end in ". " so that whatever follows, such as an exception message,
        /// reads as a new sentence. They pair by suffix with codes 10, 11 and 12.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_DEF_USERID_EXCEPTION                       = "Get User ID Exception. ";
        public static readonly string       kLOCAL_ERROR_DEF_PASSWD_EXCEPTION                       = "Get Password Exception. ";
        public static readonly string       kLOCAL_ERROR_DEF_SERIAL_NUM_EXCEPTION                   = "Get Serial Number Exception. ";
        /// <summary>
        /// Texts for codes 13 and 14. Both name a missing part of the incoming request; the first
        /// ends with a full stop and the second does not, so joined output will differ slightly.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_DEF_NO_APP_SERIAL_NUM                      = "No Appliance Serial # in Request DTD.";
        public static readonly string       kLOCAL_ERROR_DEF_NO_APP_ELEMENT                         = "No Appliance Element in Request DTD";
        public static readonly string       kLOCAL_ERROR_DEF_BAD_INTEGER                            = "Invalid Integer value returned from Query";
        public static readonly string       kLOCAL_ERROR_DEF_BAD_COUNTER32                          = "Invalid Counter32 value returned from Query";
        public static readonly string       kLOCAL_ERROR_DEF_BAD_FLOAT                              = "Invalid Float value returned from Query";
        /// <summary>
        /// Texts for codes 17 to 19. Each states only the failed bound, without the value that was
        /// read; a message that needs the number must add it.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_DEF_MAXTONERLEVEL_NEGATIVEORZERO          = "Max toner level negative or zero";
        public static readonly string       kLOCAL_ERROR_DEF_TONERLEVEL_NEGATIVE                    = "Toner level negative";
        public static readonly string       kLOCAL_ERROR_DEF_TONERCOVERAGE_NEGATIVE                 = "Toner coverage negative";
        /// <summary>
        /// Starts with " - " and names no subject, so it reads correctly only after a preceding
        /// text, e.g. some identifying string followed by " - device does not support page count
        /// queries". Shown alone, it begins with a space and a dash.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_DEF_UNSUPPORTED_MODEL                      = " - device does not support page count queries";
        /// <summary>
        /// Has no code with the UNSUPPORTED_SERIAL_OID suffix among the texts, but code 60 carries
        /// that exact suffix, so the two pair by name.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_DEF_UNSUPPORTED_SERIAL_OID                 = "Device does not support serial number query";
        /// <summary>
        /// Pairs by suffix with code 21 and describes an Error element inside a response document;
        /// the element name itself is kAPP_ERROR_ELEMENT, "Error".
        /// </summary>
        public static readonly string       kLOCAL_ERROR_DEF_XSP                                    = "Error element in XSP Response document";
        public static readonly string       kLOCAL_ERROR_DEF_MISMATCHED_COMPONENT                   = "Component information does not match request";
        public static readonly string       kLOCAL_ERROR_DEF_WRITE_FILE                             = "Unable to write to output file";
        public static readonly string       kLOCAL_ERROR_DEF_CLOSE_FILE                             = "Unable to close output file";
        public static readonly string       kLOCAL_ERROR_DEF_TRANSACTION                            = "Error with Transaction";
        public static readonly string       kLOCAL_ERROR_DEF_CREATE_FILE                            = "Error creating install file";
        public static readonly string       kLOCAL_ERROR_DEF_UPDATE_FAIL_B64                        = "Error decoding install file";
        public static readonly string       kLOCAL_ERROR_DEF_UPDATE_FAIL_TAR                        = "Error un-tarring install file";
        public static readonly string       kLOCAL_ERROR_DEF_NO_VERSION_CHANGE                      = "Software Update properties version number not changed";
        public static readonly string       kLOCAL_ERROR_DEF_UPD_COPY_FAILED                        = "Error copying files during software update";
        public static readonly string       kLOCAL_ERROR_DEF_UPD_DOS_ERROR                          = "DOS error during software update batch execution";
        public static readonly string       kLOCAL_ERROR_DEF_TONERLEVEL_OVER100PERCENT              = "Toner level greater than 100 percent";
        public static readonly string       kLOCAL_ERROR_DEF_TONERCOVERAGE_OVER100PERCENT           = "Toner coverage greater than 100 percent";
        /// <summary>
        /// Pairs by suffix with code 34, the one code whose own trailing comment gives its meaning
        /// as a port error status.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_DEF_BAD_JETDIRECT_PORT_NUMBER              = "Bad JetDirect Port Number";
        /// <summary>
        /// The element the text names, InfoReq, is the same string as kTEST_INFO_REQUEST further
        /// down, so the message names the element as it appears in the document.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_DEF_NO_TESTREQS_SPECIFIED                  = "InfoReq Element Not Specified";
        public static readonly string       kLOCAL_ERROR_DEF_NO_TEST_TESTID                         = "Test ID Attribute Not Specified";
        public static readonly string       kLOCAL_ERROR_DEF_NO_PARAM_KEY                           = "Test Parameter Key Attribute Not Specified";
        public static readonly string       kLOCAL_ERROR_DEF_NO_PARAM_VALUE                         = "Test Parameter Value Element Not Specified";
        public static readonly string       kLOCAL_ERROR_DEF_CREATE_COLLECTOR_FAIL                  = "Failed to create Info Collector";
        public static readonly string       kLOCAL_ERROR_DEF_HARD_DISK_MISSING                      = "Required Hard Disk Missing from device";
        public static readonly string       kLOCAL_ERROR_DEF_CREATE_ZIP_FILE                        = "Error creating zip file";
        public static readonly string       kLOCAL_ERROR_DEF_SEND_ZIP_FILE                          = "Error sending zip file";
        public static readonly string       kLOCAL_ERROR_DEF_MISSING_AUDIT_INFO                     = "Missing required data for email audit";
        public static readonly string       kLOCAL_ERROR_DEF_UNABLE_TO_SERIALIZE_DOCUMENT_FOR_EMAIL_AUDIT = "Unable to serialize document for email audit";
        public static readonly string       kLOCAL_ERROR_DEF_UNABLE_TO_SEND_EMAIL_AUDIT             = "Unable to send email audit";
        /// <summary>
        /// Ends in ". " like the user ID, password and serial number texts, so a detail can follow;
        /// it pairs with code 46.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_DEF_CUSTOMER_PIN_EXCEPTION                 = "GetCustomerPin Exception. ";
        public static readonly string       kLOCAL_ERROR_DEF_NO_TRANSACTION_ID_ELEMENT              = "No Transaction ID Element in Request DTD";
        public static readonly string       kLOCAL_ERROR_DEF_DOC_VALIDATION                         = "Validation error in incoming document";
        public static readonly string       kLOCAL_ERROR_DEF_FILE_WRITE                             = "File system write error";
        public static readonly string       kLOCAL_ERROR_DEF_INV_SN                                 = "Invalid appliance serial number";
        public static readonly string       kLOCAL_ERROR_DEF_INV_TID                                = "Invalid transaction id";
        /// <summary>
        /// Texts for codes 48 to 55, running in the same order as the codes themselves.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_DEF_MIS_OR_DUP                             = "Missing or duplicate singleton xml node";
        public static readonly string       kLOCAL_ERROR_DEF_NO_DTD                                 = "Unable to find appliance dtd file";
        public static readonly string       kLOCAL_ERROR_DEF_UNHANDLED_DOC                          = "Unhandled incoming document";
        public static readonly string       kLOCAL_ERROR_DEF_UNKNOWN                                = "Unknown error";
        /// <summary>
        /// No code has the VERIFY_TIMEOUT suffix; a caller reporting it must choose a code
        /// separately.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_DEF_VERIFY_TIMEOUT                         = "Verification timeout";
        public static readonly string       kLOCAL_ERROR_DEF_SNMP_WRONG_COMMUNITY_NAME              = "SNMP community name misconfigured";
        /// <summary>
        /// Pairs by suffix with code 62. The text fixes the rule as a length under two, so a string
        /// of zero or one characters is covered by it; the trailing space allows a detail to
        /// follow.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_DEF_INVALID_STRING                         = "Invalid String length - less than 2. ";
        /// <summary>
        /// Pairs by suffix with code 73. It is a complete message, with no trailing separator.
        /// </summary>
        public static readonly string       kLOCAL_ERROR_DEF_QUERY_PAGE_COUNT_MISSING               = "Page Count for device not found. Device needs firmware update.";

        /**
         * Usage Collection Common Constants
         */
        
        // tag names
        public static readonly string       kUSAGE_COLLECTION                                       = "UsageCollection";

        /// <summary>
        /// XML element names for the usage-collection documents. XML names are case-sensitive, so
        /// each string must match the document exactly as written, and "userid" would not match
        /// kUSER_ID_ELEMENT.
        /// </summary>
        public static readonly string       kPASSWORD_ELEMENT                                       = "Password";
        public static readonly string       kUSER_ID_ELEMENT                                        = "UserId";
        public static readonly string       kLOGIN_ELEMENT                                          = "Login";
        public static readonly string       kAPPLIANCE_ELEMENT                                      = "Appliance";
        /// <summary>
        /// Four constants in this struct hold "SerialNumber": this one,
        /// kFROM_XSP_SERIAL_NUMBER_ELEMENT, kCONSUMABLE_STATUS_SERIAL_NUMBER_ELEMENT and
        /// kSERIAL_NUMBER_XML. A lookup by tag name alone matches them all, so the parent element
        /// decides which one is meant.
        /// </summary>
        public static readonly string       kAPP_SERIAL_NUMBER_ELEMENT                              = "SerialNumber";
        public static readonly string       kCUSTOMER_PIN_ELEMENT                                   = "CustomerPin";
        public static readonly string       kTRANSACTION_ID_ELEMENT                                 = "TransactionID";
        public static readonly string       kASSET_ELEMENT                                          = "Asset";
        public static readonly string       kASSET_ID_ELEMENT                                       = "AssetId";
        public static readonly string       kFROM_XSP_SERIAL_NUMBER_ELEMENT                         = "SerialNumber";
        /// <summary>
        /// Despite its name, this constant holds "AssetSerialNumber", not "SerialNumber". Searching
        /// a document for the plain "SerialNumber" will not find the element this names.
        /// </summary>
        public static readonly string       kSERIAL_NUMBER_ELEMENT                                  = "AssetSerialNumber";
        public static readonly string       kMODEL_NAME_ELEMENT                                     = "ModelName";
        public static readonly string       kMODEL_NUMBER_ELEMENT                                   = "ModelNumber";
        public static readonly string       kPRODUCT_NUMBER_ELEMENT                                 = "ProductNumber";
        /// <summary>
        /// kFIRMWARE_DATECODE_ELEMENT on the next line and kFIRMWARE_DATE_CODE_ELEMENT further down
        /// both hold "FirmwareDateCode", so either constant finds the same element.
        /// </summary>
        public static readonly string       kFIRMWARE_VERSION_ELEMENT                               = "FirmwareVersion";
        public static readonly string       kFIRMWARE_DATECODE_ELEMENT                              = "FirmwareDateCode";
        public static readonly string       kHOSTNAME_ELEMENT                                       = "HostName";
        public static readonly string       kIP_ADDRESS_ELEMENT                                     = "IpAddress";
        public static readonly string       kPORT_ELEMENT                                           = "Port";

        /// <summary>
        /// Element names for where an audit is sent, with the recipient list as a plural parent and
        /// singular children.
        /// </summary>
        public static readonly string       kAUDIT_DESTINATION_ELEMENT                              = "AuditDestination";
        public static readonly string       kEMAIL_RECIPIENTS_ELEMENT                               = "EmailRecipients";
        public static readonly string       kEMAIL_RECIPIENT_ELEMENT                                = "EmailRecipient";

        /// <summary>
        /// SMTP settings are carried as separate child elements, one for each of the server, user
        /// name and password.
        /// </summary>
        public static readonly string       kSMTP_AUTHORIZATION_ELEMENT                             = "SmtpAuthorization";
        public static readonly string       kSMTP_SERVER_ELEMENT                                    = "SmtpServer";
        public static readonly string       kSMTP_USERNAME_ELEMENT                                  = "SmtpUserName";
        public static readonly string       kSMTP_PASSWORD_ELEMENT                                  = "SmtpPassword";

        public static readonly string       kCOLLECT_PROTOCOL_ELEMENT                               = "CollectProtocol";
        /// <summary>
        /// The element and its attribute differ only by the "Type" suffix, so code reading the
        /// attribute must not take the element name by mistake.
        /// </summary>
        public static readonly string       kCOLLECT_PROTOCOL_TYPE_ATTR                             = "CollectProtocolType";

        public static readonly string       kCOLLECTION_FLAGS_ELEMENT                               = "CollectionFlags";
        /// <summary>
        /// If these are used as shift counts, 1 &lt;&lt; kSNMP_COLLECTION_BIT is 4 and all three
        /// together make 7. Used directly as masks, the WS value 0 would set no bit at all.
        /// </summary>
        public static readonly int          kWS_COLLECTION_BIT                                      = 0;
        public static readonly int          kLEDM_COLLECTION_BIT                                    = 1;
        public static readonly int          kSNMP_COLLECTION_BIT                                    = 2;

        /// <summary>
        /// Mixed-case protocol names. Their casing differs from the group element names below,
        /// which use "LEDMUsage" and "WsUsage", so none of these strings can be reused as the
        /// other.
        /// </summary>
        public static readonly string       kSNMP                                                   = "Snmp";
        public static readonly string       kLEDM                                                   = "Ledm";
        public static readonly string       kWS                                                     = "Ws";

        /// <summary>
        /// Several of these strings repeat elsewhere: "Result" is also kTEST_INFO_RESULT, "Error"
        /// is also kERROR_XML, "ErrorCode" is also kERROR_CODE_XML and "ErrorDescription" is also
        /// kERROR_DESCRIPTION_XML. A tag lookup cannot tell which document a match came from.
        /// </summary>
        public static readonly string       kCOLLECTION_DATETIME_ELEMENT                            = "CollectionDateTime";
        public static readonly string       kRESULT_ELEMENT                                         = "Result";
        public static readonly string       kUSAGE_ELEMENT                                          = "Usage";
        public static readonly string       kAPP_ERROR_ELEMENT                                      = "Error";
        public static readonly string       kASSET_ERROR_ELEMENT                                    = "AssetError";
        public static readonly string       kASSET_WARNING_ELEMENT                                  = "AssetWarning";
        public static readonly string       kERRORCODE_ELEMENT                                      = "ErrorCode";
        public static readonly string       kERROR_DEF_ELEMENT                                      = "ErrorDescription";

        /// <summary>
        /// Device log entries are named with an event number, the page count at logging time and an
        /// event code, as separate elements.
        /// </summary>
        public static readonly string       kDEVICELOG_ELEMENT                                      = "DeviceLog";
        public static readonly string       kEVENT_NUMBER_ELEMENT                                   = "EventNumber";
        public static readonly string       kLOG_PAGE_COUNT_ELEMENT                                 = "LogPageCount";
        public static readonly string       kEVENT_CODE_ELEMENT                                     = "EventCode";

        /// <summary>
        /// EIO card details, each slot reported with its type, model name and manufacture info.
        /// </summary>
        public static readonly string       kEIOINFO_ELEMENT                                        = "EIOInfo";
        public static readonly string       kEIO_SLOT_ELEMENT                                       = "EIOSlot";
        public static readonly string       kEIO_TYPE_ELEMENT                                       = "EIOType";
        public static readonly string       kEIO_MODEL_NAME_ELEMENT                                 = "EIOModelName";
        public static readonly string       kEIO_MANUF_INFO_ELEMENT                                 = "EIOManufactureInfo";

        /// <summary>
        /// Holds the singular "TonerInfo", so a document search for a plural "TonerInfos" would not
        /// match.
        /// </summary>
        public static readonly string       kTONERINFOS_ELEMENT                                     = "TonerInfo";
        public static readonly string       kTONERLEVEL_ELEMENT                                     = "TonerLevel";
        /// <summary>
        /// Secondary and tertiary variants repeat the base name with a suffix, for the level and
        /// the control-panel state alike.
        /// </summary>
        public static readonly string       kTONERLEVELSECONDARY_ELEMENT                            = "TonerLevelSecondary";
        public static readonly string       kTONERLEVELTERTIARY_ELEMENT                             = "TonerLevelTertiary";
        public static readonly string       kTONERCOVERAGE_ELEMENT                                  = "TonerCoverage";
        public static readonly string       kTONERCONTROLPANELSTATE_ELEMENT                         = "TonerControlPanelState";
        public static readonly string       kTONERCONTROLPANELSTATESECONDARY_ELEMENT                = "TonerControlPanelStateSecondary";
        public static readonly string       kTONERCONTROLPANELSTATETERTIARY_ELEMENT                 = "TonerControlPanelStateTertiary";
        public static readonly string       kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT               = "MaintenanceKitControlPanelState";
        public static readonly string       kTONERCOLOR_ATTRIBUTE                                   = "TonerColor";

        /// <summary>
        /// PageCounts is an element and the three names after it are attributes, so a reader
        /// fetches them with attribute access, not as child elements.
        /// </summary>
        public static readonly string       kPAGECOUNTS_ELEMENT                                     = "PageCounts";
        public static readonly string       kHARDCOPYOUTPUTTYPE_ATTRIBUTE                           = "HardCopyOutputType";
        public static readonly string       kMARKINGTYPE_ATTRIBUTE                                  = "MarkingType";
        public static readonly string       kMEDIATYPE_ATTRIBUTE                                    = "MediaType";
        public static readonly string       kTOTALPAGECOUNT_ELEMENT                                 = "TotalPageCount";
        public static readonly string       kPAGECOUNTSOURCE_ATTRIBUTE                              = "PageCountSource";
        /// <summary>
        /// These are named with the kATTR_ prefix that the attribute values below use, unlike the
        /// element and attribute names around them.
        /// </summary>
        public static readonly string       kATTR_PAGECOUNT                                         = "PageCount";
        public static readonly string       kATTR_IMAGECOUNT                                        = "ImageCount";

        /// <summary>
        /// Simplex and duplex counts come as totals and as count-and-unit pairs;
        /// "TotalDimplexCount" is its own name, distinct from both.
        /// </summary>
        public static readonly string       kMEDIASIDES_ELEMENT                                     = "MediaSides";
        public static readonly string       kTOTALSIMPLEXCOUNT_ELEMENT                              = "TotalSimplexCount";
        public static readonly string       kTOTALDUPLEXCOUNT_ELEMENT                               = "TotalDuplexCount";
        public static readonly string       kTOTALDIMPLEXCOUNT_ELEMENT                              = "TotalDimplexCount";
        public static readonly string       kSIMPLEXCOUNT_ELEMENT                                   = "SimplexCount";
        public static readonly string       kSIMPLEXUNIT_ELEMENT                                    = "SimplexUnit";
        public static readonly string       kDUPLEXCOUNT_ELEMENT                                    = "DuplexCount";
        public static readonly string       kDUPLEXUNIT_ELEMENT                                     = "DuplexUnit";

        public static readonly string       kACCENT_THRESHOLD_ELEMENT                               = "AccentThreshold";

        public static readonly string       kCONSUMABLE_ELEMENT                                     = "Consumable";
        public static readonly string       kCONSUMABLE_MODEL_NUMBER_ELEMENT                        = "ConsumableModelNumber";
        public static readonly string       kMAINTENANCE_KIT_TYPE_ATTRIBUTE                         = "MaintenanceKitType";
        public static readonly string       kMAINTENANCE_KIT_ELEMENT                                = "MaintenanceKit";
        public static readonly string       kMARKING_AGENT_DENSITY_ELEMENT                          = "MarkingAgentDensity";
        public static readonly string       kCARTRIDGE_MANUFACTURE_DATE_ELEMENT                     = "CartridgeManufactureDate";
        public static readonly string       kCARTRIDGE_MODEL_NUMBER_ELEMENT                         = "CartridgeModelNumber";
        public static readonly string       kCARTRIDGE_SERIAL_NUMBER_ELEMENT                        = "CartridgeSerialNumber";

        /// <summary>
        /// The consumption constants do not hold the words of their names:
        /// kPRINT_HEAD_CONSUMPTION_ELEMENT is "InkVolumeFired" and its secondary form is
        /// "InkVolumeFiredSecondary".
        /// </summary>
        public static readonly string       kPRINT_HEAD_STATUS_ELEMENT                              = "PrintHeadStatus";
        public static readonly string       kPRINT_HEAD_MODEL_NUMBER_ELEMENT                        = "PrintHeadModelNumber";
        public static readonly string       kPRINT_HEAD_STATUS_2ND_ELEMENT                          = "PrintHeadStatusSecondary";
        public static readonly string       kPRINT_HEAD_CONSUMPTION_ELEMENT                         = "InkVolumeFired";
        public static readonly string       kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT                     = "InkVolumeFiredSecondary";

        public static readonly string       kCARTRIDGE_AUTHENTICATION_ELEMENT                       = "CartridgeAuthentication";
        public static readonly string       kREPORTED_SERIAL_NUMBER                                 = "ReportedSerialNumber";

        /// <summary>
        /// Consumable-status names. kCONSUMABLE_STATUS_SERIAL_NUMBER_ELEMENT is another
        /// "SerialNumber", so it finds the right element only under its own parent.
        /// </summary>
        public static readonly string       kCARTRIDGE_VALIDATION_SUPPLY_DATA_ELEMENT               = "OnlineCartridgeValidationSupplyData";
        public static readonly string       kCONSUMABLE_STATUS_CARTRIDGE_MODEL_ELEMENT              = "CartridgeModel";
        public static readonly string       kCONSUMABLE_STATUS_TOTAL_CAPACITY_ELEMENT               = "TotalCapacity";
        public static readonly string       kCONSUMABLE_STATUS_MANUFACTURING_DATE_ELEMENT           = "ManufacturingDate";
        public static readonly string       kCONSUMABLE_STATUS_SERIAL_NUMBER_ELEMENT                = "SerialNumber";
        public static readonly string       kCONSUMABLE_STATUS_MANUFACTURING_DIGITAL_SIGNATURE_ELEMENT = "ManufacturingDigitalSignature";
        public static readonly string       kCONSUMABLE_STATUS_PARTNUMBER_ELEMENT                   = "PartNumber";
        public static readonly string       kCONSUMABLE_CURRENT_STATE_ELEMENT                       = "CurrentState";

        /// <summary>
        /// The same string as kFIRMWARE_DATECODE_ELEMENT above, so either constant matches the same
        /// element.
        /// </summary>
        public static readonly string       kFIRMWARE_DATE_CODE_ELEMENT                             = "FirmwareDateCode";

        /// <summary>
        /// Group elements for data collected through LEDM. The usage element is written in capitals
        /// as "LEDMUsage", while the device-log element is "LedmDeviceLogs".
        /// </summary>
        public static readonly string       kLEDM_USAGE_ELEMENT                                     = "LEDMUsage";
        public static readonly string       kLEDM_PRODUCT_USAGE_DATA_ELEMENT                        = "ProductUsage";
        public static readonly string       kLEDM_CONSUMABLE_CONFIG_DATA_ELEMENT                    = "ConsumableConfig";
        public static readonly string       kLEDM_PRODUCT_CONFIG_DATA_ELEMENT                       = "ProductConfig";
        public static readonly string       kLEDM_MAINTENANCE_SETTINGS_DATA_ELEMENT                 = "MaintenanceSettings";
        public static readonly string       kLEDM_PRODUCT_STATUS_DATA_ELEMENT                       = "ProductStatus";
        public static readonly string       kLEDM_DEVICE_LOGS_DATA_ELEMENT                          = "LedmDeviceLogs";

        /// <summary>
        /// The WS device-log element is "WsDeviceLogs", distinct from "LedmDeviceLogs", so the
        /// element name alone tells which protocol a log block came from.
        /// </summary>
        public static readonly string       kWS_USAGE_ELEMENT                                       = "WsUsage";
        public static readonly string       kWS_DEVICE_IDENTIFICATION_DATA_ELEMENT                  = "DeviceIdentification";
        public static readonly string       kWS_DEVICE_INFORMATION_DATA_ELEMENT                     = "DeviceInformation";
        public static readonly string       kWS_DEVICE_USAGE_DATA_ELEMENT                           = "DeviceUsage";
        public static readonly string       kWS_DEVICE_SUPPLIES_DATA_ELEMENT                        = "DeviceSupplies";
        public static readonly string       kWS_DEVICE_LOGS_DATA_ELEMENT                            = "WsDeviceLogs";

        // attribute values
        public static readonly string       kATTR_PRINT                                             = "Print";
        /// <summary>
        /// Attribute values for job kind and sidedness. The four Simplex variants each add one
        /// digit and one letter to "Simplex", so a StartsWith("Simplex") test matches all five
        /// strings.
        /// </summary>
        public static readonly string       kATTR_COPY                                              = "Copy";
        public static readonly string       kATTR_SCAN                                              = "Scan";
        public static readonly string       kATTR_DIGITAL_SEND                                      = "DigitalSend";
        public static readonly string       kATTR_FAXREC                                            = "FaxReceive";
        public static readonly string       kATTR_FAXSEND                                           = "FaxSend";
        public static readonly string       kATTR_SIMPLEX                                           = "Simplex";
        public static readonly string       kATTR_SIMPLEX1B                                         = "Simplex1B";
        public static readonly string       kATTR_SIMPLEX1G                                         = "Simplex1G";
        public static readonly string       kATTR_SIMPLEX2B                                         = "Simplex2B";
        public static readonly string       kATTR_SIMPLEX2G                                         = "Simplex2G";
        public static readonly string       kATTR_DUPLEX                                            = "Duplex";
        public static readonly string       kATTR_MONOCHROME                                        = "Monochrome";
        public static readonly string       kATTR_COLOR                                             = "Color";
        public static readonly string       kATTR_COLOR_PROF                                        = "ColorProfessional";
        public static readonly string       kATTR_COLOR_PROF_ACCENT                                 = "ColorProfessionalAccent";
        public static readonly string       kATTR_COLOR_ACCENT                                      = "ColorAccent";

        /// <summary>
        /// Colour and supply values. "All" sits apart from the colour names, and exact matching
        /// matters because "Black" is also a prefix of "BlackDrum" and "BlackDeveloper".
        /// </summary>
        public static readonly string       kATTR_ALL                                               = "All";
        public static readonly string       kATTR_BLACK                                             = "Black";
        public static readonly string       kATTR_CYAN                                              = "Cyan";
        public static readonly string       kATTR_MAGENTA                                           = "Magenta";
        public static readonly string       kATTR_YELLOW                                            = "Yellow";
        public static readonly string       kATTR_LIGHT_CYAN                                        = "LightCyan";
        public static readonly string       kATTR_LIGHT_MAGENTA                                     = "LightMagenta";
        public static readonly string       kATTR_RED                                               = "Red";
        public static readonly string       kATTR_CHROMATIC_RED                                     = "ChromaticRed";
        public static readonly string       kATTR_GREEN                                             = "Green";
        public static readonly string       kATTR_BLUE                                              = "Blue";
        public static readonly string       kATTR_ORANGE                                            = "Orange";
        public static readonly string       kATTR_GRAY                                              = "Gray";
        public static readonly string       kATTR_LIGHT_GRAY                                        = "LightGray";
        public static readonly string       kATTR_PHOTO_BLACK                                       = "PhotoBlack";
        public static readonly string       kATTR_MATTE_BLACK                                       = "MatteBlack";
        public static readonly string       kATTR_DARK_GRAY                                         = "DarkGray";
        public static readonly string       kATTR_GLOSS_ENHANCER                                    = "GlossEnhancer";
        public static readonly string       kATTR_TRI                                               = "TriColor";
        public static readonly string       kATTR_BONDING_AGENT                                     = "BondingAgent";
        /// <summary>
        /// Drum and developer values: the bare form plus one value per colour, each formed as
        /// colour name + "Drum" or colour name + "Developer".
        /// </summary>
        public static readonly string       kATTR_DRUM                                              = "Drum";
        public static readonly string       kATTR_BLACK_DRUM                                        = "BlackDrum";
        public static readonly string       kATTR_CYAN_DRUM                                         = "CyanDrum";
        public static readonly string       kATTR_MAGENTA_DRUM                                      = "MagentaDrum";
        public static readonly string       kATTR_YELLOW_DRUM                                       = "YellowDrum";
        public static readonly string       kATTR_DEVELOPER                                         = "Developer";
        public static readonly string       kATTR_BLACK_DEVELOPER                                   = "BlackDeveloper";
        public static readonly string       kATTR_CYAN_DEVELOPER                                    = "CyanDeveloper";
        public static readonly string       kATTR_MAGENTA_DEVELOPER                                 = "MagentaDeveloper";
        public static readonly string       kATTR_YELLOW_DEVELOPER                                  = "YellowDeveloper";
        public static readonly string       kATTR_CLEANING                                          = "CleaningKit";
        public static readonly string       kATTR_ROLLER                                            = "RollerKit";
        public static readonly string       kATTR_MAINT_COMBO                                       = "MaintenanceComboKit";
        public static readonly string       kATTR_DOC_FEEDER_KIT                                    = "DocumentFeederKit";
        public static readonly string       kATTR_FUSER                                             = "Fuser";
        public static readonly string       kATTR_TRANSFER                                          = "Transfer";
        public static readonly string       kATTR_STAPLE                                            = "StapleCartridge";
        /// <summary>
        /// Count totals, kept separate from the colour names above, so "ColorTotal" is not the same
        /// string as "Color".
        /// </summary>
        public static readonly string       kATTR_MONO_TOTAL                                        = "MonoTotal";
        public static readonly string       kATTR_COLOR_TOTAL                                       = "ColorTotal";
        public static readonly string       kATTR_TOTAL                                             = "Total";
        public static readonly string       kATTR_PEN_WIPE                                          = "PenWipe";
        public static readonly string       kATTR_COLLECTION_UNIT                                   = "CollectionUnit";

        // JIS - http://online.lexmark.com/JMA/JIS_sizes.jsp
        // ISO - http://en.wikipedia.org/wiki/Paper_size_%28A1,_A2,_A3_etc.%29
        // US  - http://en.wikipedia.org/wiki/Paper_size

        // JIS
        public static readonly string       kATTR_EXEC_1                                            = "Exec";
        /// <summary>
        /// Paper size values. Letter case is not uniform: "8.5X13" uses a capital X while "11x17"
        /// uses a lowercase one, and "16K_195x270" mixes both. A case-sensitive comparison must use
        /// each string exactly as written.
        /// </summary>
        public static readonly string       kATTR_LETTER_2                                          = "Letter";
        public static readonly string       kATTR_LEGAL_3                                           = "Legal";
        public static readonly string       kATTR_85X13_10                                          = "8.5X13";
        public static readonly string       kATTR_11X17_11                                          = "11x17";
        public static readonly string       kATTR_55X85_15                                          = "5.5X8.5";
        public static readonly string       kATTR_16K_17                                            = "16K"; 
        public static readonly string       kATTR_JEXEC_18                                          = "JEXEC"; 	
        public static readonly string       kATTR_8K_19                                             = "8K"; 		
        public static readonly string       kATTR_A6_24                                             = "A6"; 		
        public static readonly string       kATTR_A5_25                                             = "A5"; 		
        public static readonly string       kATTR_A4_26                                             = "A4"; 		
        public static readonly string       kATTR_A3_27                                             = "A3"; 		
        public static readonly string       kATTR_8K_270X390_33                                     = "8K_270x390"; 					
        public static readonly string       kATTR_16K_195X270_34                                    = "16K_195x270"; 					
        public static readonly string       kATTR_8K_260X368_35                                     = "8K_260x368"; 					
        public static readonly string       kATTR_RA4_36                                            = "RA4"; 			
        public static readonly string       kATTR_SRA4_37                                           = "SRA4"; 			
        public static readonly string       kATTR_ISO_SRA3_38                                       = "SRA3"; 			
        public static readonly string       kATTR_ISORA3_39                                         = "RA3"; 		
        public static readonly string       kATTR_JISB6_44                                          = "JISB6"; 			
        public static readonly string       kATTR_JISB5_45                                          = "JISB5"; 			
        public static readonly string       kATTR_JISB4_46                                          = "JISB4"; 			
        public static readonly string       kATTR_ISOB5_65                                          = "ISOB5"; 			
        public static readonly string       kATTR_JPOSTS_71                                         = "JPOST"; 			
        public static readonly string       kATTR_JPOSTD_72                                         = "JPOSTD";					
        public static readonly string       kATTR_4X6_74                                            = "4X6"; 			
        public static readonly string       kATTR_5X8_75                                            = "5X8";						
        public static readonly string       kATTR_3X5_78                                            = "3X5"; 					
        public static readonly string       kATTR_MONARCH_80                                        = "Monarch"; 				
        public static readonly string       kATTR_COM10_81                                          = "COM10";					
        public static readonly string       kATTR_16K_184X260_89                                    = "16K_184x260"; 					
        /// <summary>
        /// Three of these values drop the INT part of their constant names ("DL", "C5", "B5") while
        /// kATTR_INTC6_92 keeps it as "INTC6". "B5" is also a different string from "ISOB5" and
        /// "JISB5".
        /// </summary>
        public static readonly string       kATTR_INTDL_90                                          = "DL";
        public static readonly string       kATTR_INTC5_91                                          = "C5";
        public static readonly string       kATTR_INTC6_92                                          = "INTC6"; 							
        public static readonly string       kATTR_INTB5_100                                         = "B5";						
        public static readonly string       kATTR_CUSTOM_101                                        = "Custom";					
        public static readonly string       kATTR_ENV9_102                                          = "ENV9";					
        public static readonly string       kATTR_PHOTO10X15_118                                    = "10X15cm";
        public static readonly string       kATTR_TABLOID_EXTRA_120                                 = "12X18";
        public static readonly string       kATTR_5X7_122                                           = "5X7";

        /// <summary>
        /// Each rotated size is its base value with "R" appended, e.g. "A4" becomes "A4R", so a
        /// base value is a prefix of its rotated form.
        /// </summary>
        public static readonly string       kATTR_EXEC_R_257                                        = "ExecR";
        public static readonly string       kATTR_LETTER_R_258                                      = "LetterR";
        public static readonly string       kATTR_A5_R_281                                          = "A5R";
        public static readonly string       kATTR_A4_R_282                                          = "A4R";
        public static readonly string       kATTR_JISB5_R_301                                       = "JISB5R";

        /// <summary>
        /// A single fallback value for a size that matches none of the names above.
        /// </summary>
        public static readonly string       kATTR_UNKNOWN_32767                                     = "Unknown";

        /// <summary>
        /// Cartridge sizes by colour and large or small, then scan destinations, each starting with
        /// "To".
        /// </summary>
        public static readonly string       kATTR_COLOR_LARGE                                       = "ColorLarge";
        public static readonly string       kATTR_COLOR_SMALL                                       = "ColorSmall";
        public static readonly string       kATTR_BLACK_LARGE                                       = "BlackLarge";
        public static readonly string       kATTR_BLACK_SMALL                                       = "BlackSmall";
        public static readonly string       kATTR_TOCOPY                                            = "ToCopy";
        public static readonly string       kATTR_TOFAX                                             = "ToFax";
        public static readonly string       kATTR_TOEMAIL                                           = "ToEmail";
        public static readonly string       kATTR_TOFOLDER                                          = "ToFolder";
        public static readonly string       kATTR_TOWORKFLOW                                        = "ToWorkflow";
        public static readonly string       kATTR_TOMIXED                                           = "ToMixed";

        /// <summary>
        /// Names for a link-quality result: a quality value, a hop count and a round-trip time.
        /// </summary>
        public static readonly string       kQUALITY_ELEMENT                                        = "Quality";
        public static readonly string       kHOPS_ELEMENT                                           = "Hops";
        public static readonly string       kROUNDTRIPTIME_ELEMENT                                  = "RoundTripTime";

        /// <summary>
        /// Software and component names used in update handling. The byte-range attributes are
        /// names only; nothing here fixes their units or limits.
        /// </summary>
        public static readonly string       kQUERYRESULT_ELEMENT                                    = "QueryResult";
        public static readonly string       kSOFTWARE_ELEMENT                                       = "Software";
        public static readonly string       kSOFTWARE_NAME_ATTRIBUTE                                = "SoftwareName";
        public static readonly string       kSOFTWARE_VERSION_ATTRIBUTE                             = "SoftwareVersion";

        public static readonly string       kCOMPONENT_ELEMENT                                      = "Component";
        public static readonly string       kCOMPONENT_NAME_ATTRIBUTE                               = "ComponentName";
        public static readonly string       kCOMPONENT_VERSION_ATTRIBUTE                            = "ComponentVersion";
        public static readonly string       kCOMPONENT_ID_ATTRIBUTE                                 = "ComponentId";
        public static readonly string       kCOMPONENT_SIZE_ATTRIBUTE                               = "ComponentByteSize";
        public static readonly string       kMAX_READ_SIZE_ATTRIBUTE                                = "MaxReadSize";
        public static readonly string       kSTART_BYTE_ATTRIBUTE                                   = "StartByte";
        public static readonly string       kNUMBER_OF_BYTES_ATTRIBUTE                              = "NumberOfBytes";
        public static readonly string       kINSTALL_DATA_ATTRIBUTE                                 = "InstallData";

        /// <summary>
        /// The test-info attribute names are lowercase ("testid", "key") while the element names
        /// are capitalised. XML matching is case-sensitive, so "TestId" or "Key" would not match.
        /// </summary>
        public static readonly string       kTEST_INFO_REQUEST                                      = "InfoReq";
        public static readonly string       kTEST_INFO_RESPONSE                                     = "InfoResp";
        public static readonly string       kTEST_INFO_TEST_ID                                      = "testid";
        public static readonly string       kTEST_INFO_PARAMETER                                    = "Parameter";
        public static readonly string       kTEST_INFO_RESULT                                       = "Result";
        public static readonly string       kTEST_INFO_PARM_KEY                                     = "key";
        public static readonly string       kTEST_INFO_PARM_VALUE                                   = "Value";

        /// <summary>
        /// Named booleans, true and false, so a call site reads kDEEP or kNOT_DEEP instead of a
        /// bare literal.
        /// </summary>
        public static readonly bool         kDEEP                                                   = true;
        public static readonly bool         kNOT_DEEP                                               = false;

        /**
         * default options that can be set from the command line (over-riding
         * what is listed in the current config file)
         */
        public static readonly string       kNO_IP                                                  = "noIP";
        /// <summary>
        /// These values and kNO_IP just above come under the command-line defaults.
        /// kBOGUS_EIO_PORT_NUMBER is "0", the same string as kLOCAL_ERROR_SUCCESS and
        /// kMINOR_ERROR_APPLIANCE.
        /// </summary>
        public static readonly string       kNO_HOST                                                = "noHost";
        public static readonly string       kBOGUS_DATA                                             = "bogus";
        public static readonly string       kBOGUS_EIO_PORT_NUMBER                                  = "0";

        // timer period - never send transactions faster than every x seconds
        public static readonly long         kDEFAULT_SEND_RETRIES                                   = 3;
        /// <summary>
        /// Read in the seconds named by the heading comment, three retries 15 apart add up to 45
        /// seconds of waiting, and 1800 seconds is 30 minutes. Holding them as long keeps products
        /// such as 1800 * 1000 = 1,800,000 milliseconds in a 64-bit type.
        /// </summary>
        public static readonly long         kDEFAULT_SEND_RETRY_DELAY                               = 15;
        public static readonly long         kDEFAULT_SEND_TIMEOUT                                   = 1800;

        // information to use if none is present
        public static readonly string       kDEFAULT_CUSTOMER_PIN                                   = "1111";
        /// <summary>
        /// Fixed values used when none is present, per the heading. Every caller that falls back to
        /// them reports the same serial number and version text.
        /// </summary>
        public static readonly string       kDEFAULT_SERIAL_NUMBER                                  = "1234";
        public static readonly string       kDEFAULT_SOFTWARE_VERSION                               = "1.0";

        // timer period - check for stuff - 1 minute on a timer
        public static readonly long         kDEFAULT_TIMER_RETRIES                                  = 3;
        /// <summary>
        /// Three retries 60 seconds apart add up to three minutes of waiting before giving up.
        /// </summary>
        public static readonly long         kDEFAULT_TIMER_RETRY_DELAY                              = 60;       // 1 minute

        // wait for a response - in the directory - wait up to 15 seconds before giving up
        public static readonly long         kDEFAULT_WAIT_RETRIES                                   = 1;
        /// <summary>
        /// As the trailing comment says, 15 becomes 15 * 1000 = 15000 milliseconds, and with one
        /// retry the wait gives up after that single period.
        /// </summary>
        public static readonly long         kDEFAULT_WAIT_TIMEOUT                                   = 15;       // kDEFAULT_WAIT_TIMEOUT * 1000 cause data is in ms

        // usage collection
        public static readonly long         kDEFAULT_USAGE_THREADS                                  = 5;

        /**
         * setup file properties keywords
         */
        public static readonly string       kAPPLIANCE_COMPONENTS_FILE                              = "components.properties";
        /// <summary>
        /// The components file name and the key inside it are separate strings; code reading a
        /// properties file needs both.
        /// </summary>
        public static readonly string       kAPPLIANCE_COMPONENTS_PROPERTY                          = "com.hp.dws.bighorn.app.Components";

        public static readonly string       kAPPLIANCE_PROPERTIES_FILE                              = "appliance.properties";
        /// <summary>
        /// Every appliance property key shares one dotted prefix with the setting name last. A
        /// lookup must use the full key exactly as written, since the final part alone will not
        /// match.
        /// </summary>
        public static readonly string       kAPPLIANCE_SERIAL_NUMBER_PROPERTY                       = "com.hp.dws.bighorn.app.appliance.SerialNumber";
        public static readonly string       kAPPLIANCE_PRODUCT_NUMBER_PROPERTY                      = "com.hp.dws.bighorn.app.appliance.ProductNumber";
        public static readonly string       kAPPLIANCE_FAMILY_NAME_PROPERTY                         = "com.hp.dws.bighorn.app.appliance.FamilyName";
        public static readonly string       kAPPLIANCE_SOFTWARE_VERSION_PROPERTY                    = "com.hp.dws.bighorn.app.appliance.SoftwareVersion";
        public static readonly string       kAPPLIANCE_USER_ID_PROPERTY                             = "com.hp.dws.bighorn.app.appliance.UserId";
        public static readonly string       kAPPLIANCE_CUSTOMER_PIN_PROPERTY                        = "com.hp.dws.bighorn.app.appliance.CustomerPin";
        public static readonly string       kAPPLIANCE_SOFTWARE_UPDATE_TIMEOUT_PROPERTY             = "com.hp.dws.bighorn.app.appliance.SoftwareUpdateTimeout";
        public static readonly string       kAPPLIANCE_RESTART_TIMER_RETRIES_PROPERTY               = "com.hp.dws.bighorn.app.appliance.RestartTimerRetries";
        public static readonly string       kAPPLIANCE_RESTART_TIMER_RETRY_DELAY_PROPERTY           = "com.hp.dws.bighorn.app.appliance.RestartTimerRetryDelay";
        public static readonly string       kAPPLIANCE_GET_WORK_PERIOD_OVERRIDE_PROPERTY            = "com.hp.dws.bighorn.app.appliance.GetWorkPeriodOverride";
        public static readonly string       kAPPLIANCE_GET_WORK_PERIOD_PROPERTY                     = "com.hp.dws.bighorn.app.appliance.GetWorkPeriod";
        public static readonly string       kAPPLIANCE_MAX_USAGE_THREADS_OVERRIDE_PROPERTY          = "com.hp.dws.bighorn.app.appliance.MaxUsageThreadsOverride";
        public static readonly string       kAPPLIANCE_DEBUG_PROPERTY                               = "com.hp.dws.bighorn.app.appliance.Debug";
        /// <summary>
        /// Uppercase switch values. With == or ordinal comparison, only "ON" and "OFF" match
        /// exactly, so "on" counts as neither.
        /// </summary>
        public static readonly string       kAPPLIANCE_DEBUG_ON                                     = "ON";
        public static readonly string       kAPPLIANCE_DEBUG_OFF                                    = "OFF";

        /**
        * files used to control system
        */
        public static readonly string        kREBOOT_FILE                                           = "../reboot";
        /// <summary>
        /// Relative paths are resolved against the process's current working directory, so these
        /// name files in the parent of that directory and move if the working directory changes.
        /// </summary>
        public static readonly string        kHALT_FILE                                             = "../halt";

        /**
        * Error Document Constants
        */
        public static readonly string       kERROR_XML                                              = "Error";
        /// <summary>
        /// Names for the error document. "Error", "Appliance", "ErrorCode" and "ErrorDescription"
        /// are the same strings as constants in the usage group, so either set of constants finds
        /// these elements.
        /// </summary>
        public static readonly string       kAPPLIANCE_XML                                          = "Appliance";
        public static readonly string       kERROR_CODE_XML                                         = "ErrorCode";
        public static readonly string       kERROR_DESCRIPTION_XML                                  = "ErrorDescription";
        public static readonly string       kERROR_DOCUMENT_XML                                     = "ErrorDocument";
        /// <summary>
        /// A bare file name with no directory part, resolved against the working directory if it is
        /// opened as a path.
        /// </summary>
        public static readonly string       kERROR_DTD_FILE                                         = "error.dtd";
        public static readonly string       kERROR_MESSAGE_XML                                      = "ErrorMessage";

        /**
        * Login Document Constants
        */
        public static readonly string       kSERIAL_NUMBER_XML                                      = "SerialNumber";
        /// <summary>
        /// Login names. kPASSWORD_XML is the same string as kPASSWORD_ELEMENT, and
        /// kSERIAL_NUMBER_XML is one of the four "SerialNumber" constants.
        /// </summary>
        public static readonly string       kPRODUCT_NUMBER_XML                                     = "ProductNumber";
        public static readonly string       kFAMILY_NAME_XML                                        = "FamilyName";
        public static readonly string       kAPP_SERIAL_NUMBER_XML                                  = "ApplianceSerialNumber";
        public static readonly string       kPASSWORD_XML                                           = "Password";
        public static readonly string       kAPP_PASSWORD_XML                                       = "AppPassword";
        /// <summary>
        /// "SwVersion" is a different string from kSOFTWARE_VERSION_ATTRIBUTE, "SoftwareVersion",
        /// so the two cannot stand in for each other.
        /// </summary>
        public static readonly string       kSOFTWARE_VERSION_XML                                   = "SwVersion";

        /**
         * Update Config Constants
         */
        public static readonly string       kSNMP_COMMUNITY_NAME_XML                                = "SnmpCommunityName";
        /// <summary>
        /// SNMP settings for config updates. The version 3 names share the "Snmpv3" prefix, while
        /// the community name and the version use "Snmp".
        /// </summary>
        public static readonly string       kSNMP_GET_ATTRIB_XML                                    = "Get";
        public static readonly string       kSNMP_PRIV_PROTOCOL                                     = "Snmpv3PrivProtocol";
        public static readonly string       kSNMP_PRIV_PASSPHRASE                                   = "Snmpv3PrivPassphrase";
        public static readonly string       kSNMP_VERSION                                           = "SnmpVersion";
        public static readonly string       kSNMP_AUTH_PROTOCOL                                     = "Snmpv3AuthProtocol";
        public static readonly string       kSNMP_AUTH_PASSPHRASE                                   = "Snmpv3AuthPassphrase";
        public static readonly string       kSNMP_SECURITY_NAME                                     = "Snmpv3SecurityName";
        public static readonly string       kSNMP_CONTEXT                                           = "Snmpv3Context";
        public static readonly string       kSNMPV3_ONLY                                            = "Snmpv3Only";

        /// <summary>
        /// A relative path with a forward slash, which .NET accepts as a separator on every
        /// platform. Like the other relative paths here, it depends on the working directory.
        /// </summary>
        public static readonly string       kAPPLIANCE_CURRENT_CONFIG_FILE                          = "config/current-config";
        public static readonly string       kAPPLIANCE_USAGE_COLLECTION_CONFIG                      = "bighorn";
        public static readonly string       kAPPLIANCE_USAGE_COLLECTION_AND_EVENT_MONITORING_CONFIG = "callahan";
        
        /// <summary>
        /// An int, unlike the long retry and timeout values above. In arithmetic with one of those
        /// long values, C# widens it to long.
        /// </summary>
        public static readonly int          kTIMEOUT_FUDGE_FACTOR                                   = 20;
    }
}
