using System;
using System.Collections.Specialized;

namespace IXVEVO.Imaging.Wjp.Moab.Resolver
{
    /// <summary>
    /// string constants with oid trees.
    /// </summary>
    internal class Oid
    {
        #region Constants

        /// <summary>
        /// tree oid for mib2 (standard snmp mibs).
        /// </summary>
        internal const string TREE_MIB2 = "1.3.6.1.2.1";

        /// <summary>
        /// tree oid for resource mib (cpu statistics...).
        /// </summary>
        internal const string TREE_RES_MIB = "1.3.6.1.2.1.25";

        /// <summary>
        /// STD Printer MIB tree oid.
        /// 
        /// See RFC 1759.
        /// </summary>
        internal const string TREE_STD_PRINTER_MIB = "1.3.6.1.2.1.43";

        /// <summary>
        /// tree oid for hp enterprise mibs.
        /// </summary>
        internal const string TREE_HP = "1.3.6.1.4.1.11";

        /// <summary>
        /// tree oid for pml entity.
        /// </summary>
        internal const string TREE_PML = "1.3.6.1.4.1.11.2.3.9.4.2";

        #region SNMP Proxy Termination OIDs (v3.2)
        /// <summary>
        /// SNMP Proxy oid to redirect the SNMP message to the first 16 ports.
        /// 
        /// To use the SNMP proxy the port number should be added at the end of
        /// this tree oid. Example for port number 3 in the port list:
        /// 
        ///   1.3.6.1.4.1.11.2.3.9.14.1.5.3
        /// 
        /// The variable returned contains the full address of the destination
        /// (or the SNMP agent address) for the discovery.
        /// </summary>
        internal const string SNMP_PROXY_REDIRECTOR = TREE_HP + ".2.3.9.14.1.5";
        #endregion
        #region SNMP Proxy nuber of ports
        /// <summary>
        /// max port number to request.
        /// </summary>
        internal const int SNMP_PROXY_MAXPORTNUMBER = 16;
        #endregion

        /// <summary>
        /// tail for full instance entity oid
        /// </summary>
        internal const string OID_INSTANCE = ".0";

        /// <summary>
        /// MIB oid for Sys Description
        /// </summary>
        internal const string OID_SYS_DESCR = TREE_MIB2 + ".1.1";

        /// <summary>
        /// Instance oid for sys description
        /// </summary>
        internal const string OID_INSTANCE_SYS_DESCR = OID_SYS_DESCR + OID_INSTANCE;

        /// <summary>
        /// MIB oid for Sys Up Time.
        /// </summary>
        internal const string OID_SYS_UPTIME = TREE_MIB2 + ".1.3";

        /// <summary>
        /// Instance oid for sys up time.
        /// </summary>
        internal const string OID_INSTANCE_SYS_UPTIME = OID_SYS_UPTIME + OID_INSTANCE;

        /// <summary>
        /// MIB oid for Sys Name.
        /// </summary>
        internal const string OID_SYS_NAME = TREE_MIB2 + ".1.5";

        /// <summary>
        /// Instance oid for Sys Name.
        /// </summary>
        internal const string OID_INSTANCE_SYS_NAME = OID_SYS_NAME + OID_INSTANCE;

        /// <summary>
        /// MIB oid for Phisical address (the one we call h/w address).
        /// </summary>
        internal const string OID_IF_PHYS_ADDRESS = TREE_MIB2 + ".2.2.1.6";

        /// <summary>
        /// Instance oid for h/w address
        /// </summary>
        internal const string OID_INSTANCE_IF_PHYS_ADDRESS = OID_IF_PHYS_ADDRESS + OID_INSTANCE;

        #region IP Mibs
        /// <summary>
        /// IP.IPADDR TABLE - IP Address table entry mib.
        /// </summary>
        internal const string OID_IP_AD_ENT_ADDR = TREE_MIB2 + ".4.20.1.1";

        /// <summary>
        /// IP.IPADDR TABLE - IF index row.
        /// </summary>
        internal const string OID_IP_AD_ENT_IFINDEX = TREE_MIB2 + ".4.20.1.2";

        /// <summary>
        /// instance tail for ip address entry.
        /// </summary>
        internal const string OID_INSTANCE_IP_AD_ENT_ADDR = OID_INSTANCE;
        #endregion

        #region RESOURCE_MIB_ID
        /// <summary>
        /// Resource MIB ID.
        /// </summary>
        internal const string OID_RES_MIB_ID = TREE_RES_MIB + ".3.2.1.3";

        /// <summary>
        /// Resource MIB ID instance.
        /// </summary>
        internal const string OID_INSTANCE_RES_MIB_ID = OID_RES_MIB_ID + ".1";
        #endregion

        #region GD_STATUS_ID
        /// <summary>
        /// Gd status ID.
        /// </summary>
        internal const string OID_GD_STATUS_ID = TREE_HP + ".2.3.9.1.1.7";

        /// <summary>
        /// Gd status ID instance.
        /// </summary>
        internal const string OID_INSTANCE_GD_STATUS_ID = OID_GD_STATUS_ID + OID_INSTANCE;
        #endregion

        #region SCANNER MODEL (v4.0)

        /// <summary>
        /// Scanner model.
        /// </summary>
        internal const string OID_SCANNER_SCN_MODEL = TREE_HP + ".2.3.9.5.1.3";
        
        /// <summary>
        /// First instance Scanner model.
        /// </summary>
        internal const string OID_INSTANCE_SCANNER_SCN_MODEL = OID_SCANNER_SCN_MODEL + ".1.4" + OID_INSTANCE;
        #endregion

        #region NP_NPI_PAE_CLASS (tuscany)
        /// <summary>
        /// NP Entity id for hardware type.
        /// </summary>
        internal const string OID_NP_NPI_PAE_CLASS = TREE_HP + ".2.4.3.8.3.2";

        /// <summary>
        /// NP Entity id for hardware type instance.
        /// </summary>
        internal const string OID_INSTANCE_NP_NPI_PAE_CLASS = OID_NP_NPI_PAE_CLASS + OID_INSTANCE;
        #endregion

        #region NP_NPI_PAE_ID (tuscany)
        /// <summary>
        /// NP Entity id mib oid.
        /// </summary>
        internal const string OID_NP_NPI_PAE_ID = TREE_HP + ".2.4.3.8.3.3";

        /// <summary>
        /// NP Entity id instance mib oid.
        /// </summary>
        internal const string OID_INSTANCE_NP_NPI_PAE_ID = OID_NP_NPI_PAE_ID + OID_INSTANCE;
        #endregion

        #region NP_PORT_NUM_PORTS (v1.8)
        /// <summary>
        /// NP number of sccessaful hardware (nic) ports.
        /// </summary>
        internal const string OID_NP_PORT_NUM_PORTS = TREE_HP + ".2.4.3.13.1";

        /// <summary>
        /// NP number of hardware ports instance oid.
        /// </summary>
        internal const string OID_INSTANCE_NP_PORT_NUM_PORTS = OID_NP_PORT_NUM_PORTS + OID_INSTANCE;
        #endregion

        #region PRINTER_FIRM_VER (tuscany)
        /// <summary>
        /// Printer firware version oid.
        /// </summary>
        internal const string OID_PRINTER_FIRM_VER = TREE_PML + ".1.1.3.6";

        /// <summary>
        /// Printer firware version instance oid.
        /// </summary>
        internal const string OID_INSTANCE_PRINTER_FIRM_VER = OID_PRINTER_FIRM_VER + OID_INSTANCE;
        #endregion

        #region NP_IPX_SAP_INFO (tuscany)
        /// <summary>
        /// NP IPX Sap information oid.
        /// </summary>
        internal const string OID_NP_IPX_SAP_INFO = TREE_HP + ".2.4.3.10.7";

        /// <summary>
        /// NP IPX Sap information instance oid.
        /// </summary>
        internal const string OID_INSTANCE_NP_IPX_SAP_INFO = OID_NP_IPX_SAP_INFO + OID_INSTANCE;
        #endregion

        #region NP_IPX_RCFG_ADDR (tuscany)
        /// <summary>
        /// NP IPX Addr oid.
        /// 
        /// In hexa string for full oid.
        /// </summary>
        internal const string OID_NP_IPX_RCFG_ADDR = TREE_HP + ".2.4.3.10.13";

        /// <summary>
        /// NP IPX Addr instance oid.
        /// </summary>
        internal const string OID_INSTANCE_NP_IPX_RCFG_ADDR = OID_NP_IPX_RCFG_ADDR + OID_INSTANCE;
        #endregion

        #region JETDIRECT_MODEL (v1.8)
        /// <summary>
        /// NP Model string description such as 'IXVEVO JetDirect 615n Fast Ethernet Print Server'.
        /// </summary>
        internal const string OID_JETDIRECT_MODEL = TREE_HP + ".2.4.3.1.10";

        /// <summary>
        /// NP Model string description instance oid.
        /// </summary>
        internal const string OID_INSTANCE_JETDIRECT_MODEL = OID_JETDIRECT_MODEL + OID_INSTANCE;
        #endregion

        /// <summary>
        /// Canon nic model number.
        /// </summary>
        internal const string OID_CANON_NIC_MODEL = "1.3.6.1.4.1.1602.1.3.1.1.1.1";

        #region JETDIRECT_MODEL (v1.8)
        /// <summary>
        /// NP model numbernumeric model code string such as 'J7974A'.
        /// </summary>
        internal const string OID_JETDIRECT_CODE = TREE_HP + ".2.4.3.10.6";

        /// <summary>
        /// NP Model code instance oid.
        /// </summary>
        internal const string OID_INSTANCE_JETDIRECT_CODE = OID_JETDIRECT_CODE + OID_INSTANCE;
        #endregion

        #region NP_NPI_PAE_APPLETALK_ID
        /// <summary>
        /// NP appletalk id of the unit.
        /// </summary>
        internal const string OID_NP_NPI_PAE_APPLETALK_ID = TREE_HP + ".2.4.3.8.3.5";

        /// <summary>
        /// NP appletalk id of the unit instance oid.
        /// </summary>
        internal const string OID_INSTANCE_NP_NPI_PAE_APPLETALK_ID = OID_NP_NPI_PAE_APPLETALK_ID + OID_INSTANCE;
        #endregion

        #region PRINTER MODEL NUMBER (v1.8)
        /// <summary>
        /// Model number (hp only).
        /// </summary>
        internal const string OID_MODEL_NUM = TREE_PML + ".1.1.3.1";
        #endregion

        #region SERIAL NUM (v1.8)
        /// <summary>
        /// IXVEVO serial number oid (hp only).
        /// </summary>
        internal const string OID_SERIAL_NUM = TREE_PML + ".1.1.3.3";

        /// <summary>
        /// Standard serial number (standard printer mib).
        /// </summary>
        internal const string OID_STD_MIB_SERIAL_NUM = TREE_STD_PRINTER_MIB + ".5.1.1.17";

        /// <summary>
        /// Brother propietary tree
        /// </summary>
        internal const string OID_BROTHER_SERIAL_NUM = "1.3.6.1.4.1.2435.2.3.9.4.2.1.5.5.1";

        /// <summary>
        /// Canon propietary tree
        /// </summary>
        internal const string OID_CANON_SERIAL_NUM = "1.3.6.1.4.1.1602.1.2.1.4";

        /// <summary>
        /// Lexmark propietary tree
        /// </summary>
        internal const string OID_LEXMARK_SERIAL_NUM = "1.3.6.1.4.1.641.2.1.2.1.6";

        /// <summary>
        /// OkiData propietary tree
        /// </summary>
        internal const string OID_OKIDATA_SERIAL_NUM = "1.3.6.1.4.1.2001.1.1.1.1.11.1.10.45";

        /// <summary>
        /// Panasonic propietary tree
        /// </summary>
        internal const string OID_PANASONIC_SERIAL_NUM = "1.3.6.1.4.1.258.405.1.1.1.5";

        /// <summary>
        /// Ricoh propietary tree
        /// </summary>
        internal const string OID_RICOH_SERIAL_NUM = "1.3.6.1.4.1.367.3.2.1.2.1.4";

        /// <summary>
        /// Samsung propietary tree
        /// </summary>
        internal const string OID_SAMSUNG_SERIAL_NUM = "1.3.6.1.4.1.236.11.5.1.1.1.4";

        /// <summary>
        /// Toshiba propietary tree
        /// </summary>
        internal const string OID_TOSHIBA_SERIAL_NUM = "1.3.6.1.4.1.1129.2.3.50.1.2.4.1.28.1";

        /// <summary>
        /// Xerox propietary tree
        /// </summary>
        internal const string OID_XEROX_SERIAL_NUM = "1.3.6.1.4.1.253.8.53.3.2.1.3";
        #endregion

        #region NICFW Related OIDs

        #region NICFW Related Variables (v3.2)

        /// <summary>
        /// OID: error performing image download operation.
        /// Returns zero when no error was found.
        /// 
        /// Return types:
        /// notError (0),
        /// invalidImageData (1),
        /// massStorageMalfunction (2),
        /// notEnoughSpace (3),
        /// conflictingRequest (4),
        /// unsafeImageFormat (5),
        /// unknownError (6)
        /// </summary>
        internal const string OID_DOWNLOAD_IMAGE = TREE_HP + ".2.14.11.1.3.1.1.12";

        /// <summary>
        /// OID:  download error status.
        /// </summary>
        internal const string OID_DOWNLOAD_ERROR_STATUS = TREE_HP + ".2.14.11.1.3.1.1.8.1";

        /// <summary>
        /// OIC: download error text.
        /// </summary>
        internal const string OID_DOWNLOAD_ERROR_TEXT = TREE_HP + ".2.14.11.1.3.1.1.9.1";
        #endregion

        #endregion // NICFW OID for flash related variables

        #region FP Cobranding related variable (v3.2)
        /// <summary>
        /// OID: Cobranding text or product text for the devices.
        /// 
        /// Example: C615nw
        /// </summary>
        internal const string OID_HP_CANON_COBRAND = "1.3.6.1.4.1.1602.1.1.1.1";
        #endregion

        /// <summary>
        /// OID: model name
        /// </summary>
        internal const string OID_MODEL_NAME = TREE_PML + ".1.1.3.2";

        /// <summary>
        /// OID: trap version
        /// </summary>
        internal const string OID_NP_CTL_SNMP_VERSION_ACCESS = TREE_HP + ".2.4.3.7.27";
        #endregion // Constants

        /// <summary>
        /// static string object with the oids for device data collection.
        /// </summary>
        private static StringCollection oidCollectionDeviceList = null;

        /// <summary>
        /// static string object with the oids for proprietary serial numbers
        /// </summary>
        private static StringCollection proprietarySerialNumberOidsList = null;

        /// <summary>
        /// static string object with the oids for device data collection.
        /// </summary>
        private static StringCollection oidCollectionHwAddrList = null;

        /// <summary>
        /// lock object for sync.
        /// </summary>
        private static Object lockObject = new Object();

        /// <summary>
        /// Gets the collection of the OIDs to get the productspecific serial numbers
        /// </summary>
        public static StringCollection GetProprietarySerialNumberOids()
        {
            // One lock guards all three cached lists, so the first call from any thread builds
            // this list exactly once, and no caller sees a list that is still being filled.
            lock (lockObject)
            {
                // The list is built on the first call only. Every later call returns the same
                // instance, so an entry a caller adds or removes is seen by all later callers.
                if (proprietarySerialNumberOidsList == null)
                {
                    // The order follows the constants above: Brother, Canon, Lexmark, OkiData,
                    // Panasonic, Ricoh, Samsung, Toshiba, Xerox. Callers that walk the list get
                    // nine vendor trees in this order.
                    proprietarySerialNumberOidsList = new StringCollection();
                    proprietarySerialNumberOidsList.Add(OID_BROTHER_SERIAL_NUM);
                    proprietarySerialNumberOidsList.Add(OID_CANON_SERIAL_NUM);
                    proprietarySerialNumberOidsList.Add(OID_LEXMARK_SERIAL_NUM);
                    proprietarySerialNumberOidsList.Add(OID_OKIDATA_SERIAL_NUM);
                    proprietarySerialNumberOidsList.Add(OID_PANASONIC_SERIAL_NUM);
                    proprietarySerialNumberOidsList.Add(OID_RICOH_SERIAL_NUM);
                    proprietarySerialNumberOidsList.Add(OID_SAMSUNG_SERIAL_NUM);
                    proprietarySerialNumberOidsList.Add(OID_TOSHIBA_SERIAL_NUM);
                    proprietarySerialNumberOidsList.Add(OID_XEROX_SERIAL_NUM);
                }
            }

            // The reference is read after the lock is released. By then it is never null, because
            // the block above assigned it under the lock on this or an earlier call.
            return proprietarySerialNumberOidsList;
        }

        /// <summary>
        /// Creates and initializes the list of the OIDs to collect device data.
        /// </summary>
        public static StringCollection GetOidCollectionDevice()
        {
            // This shares the lock with the other cached getters. A thread building the serial
            // number list delays a thread asking for this one, and the reverse, but neither list
            // is ever built twice.
            lock (lockObject)
            {
                // The list is built lazily once and then shared. Callers get the same
                // StringCollection instance every time rather than a copy.
                if (oidCollectionDeviceList == null)
                {
                    // The entries are base object identifiers without the ".0" instance tail. For
                    // example, the list holds OID_SYS_DESCR "1.3.6.1.2.1.1.1", not
                    // OID_INSTANCE_SYS_DESCR "1.3.6.1.2.1.1.1.0".
                    oidCollectionDeviceList = new StringCollection();
                    oidCollectionDeviceList.Add(OID_SYS_DESCR);
                    oidCollectionDeviceList.Add(OID_SYS_UPTIME);
                    oidCollectionDeviceList.Add(OID_SYS_NAME);
                    oidCollectionDeviceList.Add(OID_IF_PHYS_ADDRESS);
                    // The IP address table column is added without an instance tail. The table is
                    // keyed by address, so each row appears beneath this column under its own
                    // address suffix.
                    oidCollectionDeviceList.Add(OID_IP_AD_ENT_ADDR);
                    oidCollectionDeviceList.Add(OID_RES_MIB_ID);
                    oidCollectionDeviceList.Add(OID_GD_STATUS_ID);
                    oidCollectionDeviceList.Add(OID_NP_NPI_PAE_CLASS);
                    oidCollectionDeviceList.Add(OID_NP_NPI_PAE_ID);
                    oidCollectionDeviceList.Add(OID_NP_PORT_NUM_PORTS);
                    oidCollectionDeviceList.Add(OID_PRINTER_FIRM_VER);
                    oidCollectionDeviceList.Add(OID_JETDIRECT_MODEL);
                    oidCollectionDeviceList.Add(OID_JETDIRECT_CODE);
                    // This adds the whole standard Printer MIB tree "1.3.6.1.2.1.43", not a single
                    // object. Everything beneath it is in scope for this entry, including
                    // OID_STD_MIB_SERIAL_NUM, which is also listed on its own further down.
                    oidCollectionDeviceList.Add(TREE_STD_PRINTER_MIB);
                    oidCollectionDeviceList.Add(OID_MODEL_NUM);
                    oidCollectionDeviceList.Add(OID_SERIAL_NUM);
                    oidCollectionDeviceList.Add(OID_STD_MIB_SERIAL_NUM);
                    // The scanner model base is added here. The instance form with ".1.4.0" is
                    // kept separately in OID_INSTANCE_SCANNER_SCN_MODEL and is not part of this
                    // list.
                    oidCollectionDeviceList.Add(OID_SCANNER_SCN_MODEL);
                    oidCollectionDeviceList.Add(OID_NP_CTL_SNMP_VERSION_ACCESS);
                    oidCollectionDeviceList.Add(OID_MODEL_NAME);
                }
            }

            // The list is returned outside the lock. The reference is already set, and after the
            // first build it is never reassigned.
            return oidCollectionDeviceList;
        }

        /// <summary>
        /// Creates and initializes the list of the OIDs to collect device hw address.
        /// </summary>
        public static StringCollection GetOidCollectionHwAddr()
        {
            // The same lock object is used as in the other cached getters, so the hardware address
            // list is also built only once across threads.
            lock (lockObject)
            {
                // The list is built on the first call and reused after that. It always ends up
                // with 11 entries: the base column followed by 10 indexed forms.
                if (oidCollectionHwAddrList == null)
                {
                    oidCollectionHwAddrList = new StringCollection();
                    // The bare interface physical address column is listed first, ahead of the
                    // indexed entries below.
                    oidCollectionHwAddrList.Add(OID_IF_PHYS_ADDRESS);
                    // The indexes run from 1 to 10 inclusive, so interfaces numbered above 10 get
                    // no entry of their own in this list.
                    for (int i = 1; i <= 10; ++i)
                    {
                        // The interface index is appended as the last arc. For i = 3 the entry is
                        // "1.3.6.1.2.1.2.2.1.6.3", and for i = 10 it is "1.3.6.1.2.1.2.2.1.6.10".
                        oidCollectionHwAddrList.Add(string.Concat(OID_IF_PHYS_ADDRESS, "." + i));
                    }
                }
            }

            // Every caller receives the same shared instance. After the first build it always
            // holds the same 11 identifiers.
            return oidCollectionHwAddrList;
        }
        /// <summary>
        /// Creates and initializes the list of the OIDs to collect device nic model number.
        /// </summary>
        public static StringCollection GetProprietaryNicModelOids()
        {
            // Unlike the other getters, this one builds a new collection on every call, with no
            // cache and no lock. A caller may change the result without affecting anyone else. It
            // currently holds only the Canon network card model identifier.
            return new StringCollection()
            {
                OID_CANON_NIC_MODEL
            };
        }

    }
}
