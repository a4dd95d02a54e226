using System;
using System.Collections;

namespace IXVEVO.Imaging.Wjp.Moab.Resolver
{
    /// <summary>
    /// Static data provider for legacy device related data
    /// </summary>
    public class LegacyDevice
    {
        /// <summary>
        /// Keys are boxed ints here and two-character strings in the Jetdirect table; lookups must
        /// use the same key type or they miss.
        /// </summary>
        private static Hashtable LegacyDeviceHash;
        private static Hashtable JetdirectModelHash;

        /// <summary>
        /// Add throws on a duplicate key, so adding an existing ID breaks the static constructor
        /// and makes the whole type unusable.
        /// </summary>
        static LegacyDevice()
        {
            LegacyDeviceHash = new Hashtable(100);
            JetdirectModelHash = new Hashtable(100);

            #region Legacy Device Hashtable Population

            LegacyDeviceHash.Add(10003, "HP LaserJet IIP");    //deviceID = HP_LASERJET_IIP                10003
            LegacyDeviceHash.Add(10000, "HP LaserJet II/III");    //deviceID = HP_LASERJET_II_III            10000
            LegacyDeviceHash.Add(10001, "HP LaserJet II");    //deviceID = HP_LASERJET_II                10001
            LegacyDeviceHash.Add(10002, "HP LaserJet IID");    //deviceID = HP_LASERJET_IID                10002
            LegacyDeviceHash.Add(10006, "HP LaserJet IIIP");    //deviceID = HP_LASERJET_IIIP                10006
            LegacyDeviceHash.Add(10004, "HP LaserJet III");    //deviceID = HP_LASERJET_III                10004
            LegacyDeviceHash.Add(10005, "HP LaserJet IIID");    //deviceID = HP_LASERJET_IIID                10005
            LegacyDeviceHash.Add(1, "HP LaserJet IIISi");    //deviceID = HP_LASERJET_IIISi                1
            LegacyDeviceHash.Add(10007, "HP LaserJet 4L/4ML");    //deviceID = HP_LASERJET_4ML                10007
            LegacyDeviceHash.Add(10016, "HP LaserJet 4LJ/4MLJ Pro");    //deviceID = HP_LASERJET_4MLJ_PRO            10016
            LegacyDeviceHash.Add(10015, "HP LaserJet 4LC/4MLC");    //deviceID = HP_LASERJET_4MLC                10015
            LegacyDeviceHash.Add(10009, "HP LaserJet 4P/4MP");    //deviceID = HP_LASERJET_4MP                10009
            LegacyDeviceHash.Add(10012, "HP LaserJet 4PJ");    //deviceID = HP_LASERJET_4PJ                10012
            LegacyDeviceHash.Add(3, "HP LaserJet 4/4M");    //deviceID = HP_LASERJET_4_4M                3
            LegacyDeviceHash.Add(10, "HP LaserJet 4/4M Plus");    //deviceID = HP_LASERJET_4_4M_PLUS        10
            LegacyDeviceHash.Add(5, "HP LaserJet 4Si");    //deviceID = HP_LASERJET_4SI                5
            LegacyDeviceHash.Add(10014, "HP LaserJet 5L");    //deviceID = HP_LASERJET_5L                    10014
            LegacyDeviceHash.Add(10013, "HP LaserJet 5P/5MP");    //deviceID = HP_LASERJET_5MP                10013
            LegacyDeviceHash.Add(10037, "HP LaserJet 6L");    //deviceID = HP_LASERJET_6L                10037

            LegacyDeviceHash.Add(6, "HP PaintJet XL300");    //deviceID = HP_PAINTJET_XL300            6 
            LegacyDeviceHash.Add(2, "HP Color LaserJet");    //deviceID = HP_COLOR_LASERJET            2
            LegacyDeviceHash.Add(16, "HP Color LaserJet 5/5M");    //deviceID = HP_COLOR_LASERJET_5            16

            LegacyDeviceHash.Add(4, "HP DesignJet");    //deviceID = HP_DESIGNJET                    4
            LegacyDeviceHash.Add(10008, "HP DesignJet 200");    //deviceID = HP_DESIGNJET_200            10008
            LegacyDeviceHash.Add(10019, "HP DesignJet 220");    //deviceID = HP_DESIGNJET_220            10019
            LegacyDeviceHash.Add(10018, "HP DesignJet 230/230 (C4694A, C4694, C4695A, C4695)");    //deviceID = HP_DESIGNJET_230            10018
            LegacyDeviceHash.Add(10017, "HP DesignJet 250C/250C (C3190A, C3190, C3191A, C3191)");    //deviceID = HP_DESIGNJET_250C            10017
            LegacyDeviceHash.Add(9, "HP DesignJet 600");    //deviceID = HP_DESIGNJET600            9
            LegacyDeviceHash.Add(8, "HP DesignJet 650C");    //deviceID = HP_DESIGNJET650            8

            LegacyDeviceHash.Add(10020, "HP DeskJet 500");    //deviceID = HP_DESKJET_500                10020
            LegacyDeviceHash.Add(10021, "HP DeskJet 500C");    //deviceID = HP_DESKJET_500C                10021
            LegacyDeviceHash.Add(10022, "HP DeskJet 550");    //deviceID = HP_DESKJET_550C                10022
            LegacyDeviceHash.Add(10023, "HP DeskJet 550C");    //deviceID = HP_DESKJET_550C_NEW            10023
            LegacyDeviceHash.Add(10024, "HP DeskJet 520");    //deviceID = HP_DESKJET_520                10024
            LegacyDeviceHash.Add(10025, "HP DeskJet 520C");    //deviceID = HP_DESKJET_520C_NEW            10025
            LegacyDeviceHash.Add(10026, "HP DeskJet 540");    //deviceID = HP_DESKJET_540                10026
            LegacyDeviceHash.Add(10027, "HP DeskJet 560");    //deviceID = HP_DESKJET_560                10027
            LegacyDeviceHash.Add(10028, "HP DeskJet 560C");    //deviceID = HP_DESKJET_560C                10028
            LegacyDeviceHash.Add(10029, "HP DeskJet 600");    //deviceID = HP_DESKJET_600                10029
            LegacyDeviceHash.Add(10030, "HP DeskJet 660C");    //deviceID = HP_DESKJET_660C                10030
            LegacyDeviceHash.Add(10031, "HP DeskJet 850C");    //deviceID = HP_DESKJET_850                10031
            LegacyDeviceHash.Add(10036, "HP DeskJet 680C");    //deviceID = HP_DESKJET_680                10036
            LegacyDeviceHash.Add(10033, "HP DeskJet 870C");    //deviceID = HP_DESKJET_870                10033
            LegacyDeviceHash.Add(7, "HP DeskJet 1200C");    //deviceID = HP_DESKJET_1200                7
            LegacyDeviceHash.Add(12, "HP LaserJet 4V4MV");    //deviceID = HP_LASERJET_4V4MV            12
            LegacyDeviceHash.Add(14, "HP DeskJet 1600C/1600CM");    //deviceID = HP_DESKJET_1600            14
            LegacyDeviceHash.Add(11, "HP LaserJet 5Si/5Si MX");    //deviceID = HP_LASERJET_5SI_MX            11
            LegacyDeviceHash.Add(15, "HP LaserJet 5/5M");    //deviceID = HP_LASERJET_5_5M            15
            LegacyDeviceHash.Add(20, "HP DesignJet 750C/750C (C3195A)/750C (C3196A)");    //deviceID = HP_DESIGNJET_750C            20
            LegacyDeviceHash.Add(21, "HP DesignJet 755CM/755CM (C3198A)");    //deviceID = HP_DESIGNJET_755CM            21

            LegacyDeviceHash.Add(9000, "HP CopyJet");    //deviceID = HP_COPYJET                     9000
            LegacyDeviceHash.Add(13, "HP Gas Chromograph");    //deviceID = HP_GAS_CHROMOGRAPH            13

            LegacyDeviceHash.Add(11001, "Lexmark 4039 12R plus");    //deviceID = LEXMARK_4039_12R_PLUS            11001
            LegacyDeviceHash.Add(11002, "Lexmark 4047 5E");    //deviceID = LEXMARK_4047_5E                11002
            LegacyDeviceHash.Add(11003, "Lexmark WinWriter 600");    //deviceID = LEXMARK_WINWRITER_600            11003
            LegacyDeviceHash.Add(11004, "Lexmark Optra Lxi");    //deviceID = LEXMARK_OPTRA_LXI            11004

            // ID 0 maps explicitly to null, so an unknown device gives the same result as an ID
            // missing from the table.
            LegacyDeviceHash.Add(0, null);    //deviceID = DEVICE_ID_UNKNOWN            0

            #endregion

            #region Jetdirect Model Number Mapping

            // Gen 1
            JetdirectModelHash.Add("01", "C2059A"); //HP 150X Print Server
            // Several codes map to the same part number, so the mapping cannot be reversed to a
            // unique code.
            JetdirectModelHash.Add("02", "C2059C"); //HP 150X Print Server
            JetdirectModelHash.Add("03", "C2071A"); //HP 10BASE-T Switch
            JetdirectModelHash.Add("04", "C2071B"); //HP 10BASE-T Switch
            JetdirectModelHash.Add("05", "C2071E"); //HP 10BASE-T Switch
            JetdirectModelHash.Add("06", "J2337A"); //HP 10BASE-T Switch

            // Gen 2
            JetdirectModelHash.Add("80", "J2371A"); //HP 10BASE-T Print Server
            JetdirectModelHash.Add("81", "J2372A"); //HP 10BASE-T Print Server
            JetdirectModelHash.Add("82", "J2373A"); //HP 10BASE-T Print Server
            JetdirectModelHash.Add("83", "J2381A"); //HP BNC Print Server
            JetdirectModelHash.Add("84", "J2382A"); //HP BNC Print Server
            JetdirectModelHash.Add("85", "J2383A"); //HP BNC Print Server
            JetdirectModelHash.Add("86", "J2364B"); //HP TokenRing Print Server
            JetdirectModelHash.Add("87", "J2364B"); //HP TokenRing Print Server
            JetdirectModelHash.Add("88", "J2365B"); //HP TokenRing Print Server
            JetdirectModelHash.Add("89", "J2362B"); //HP 100BaseTX Switch
            JetdirectModelHash.Add("8A", "J2363B"); //HP 100BaseTX Switch
            JetdirectModelHash.Add("8B", "J2424A"); //HP Parallel Print Server

            // 100Base Fast Ethernet HP Switches;
            JetdirectModelHash.Add("8C", "J2381B"); //HP BNC Print Server PLUS
            JetdirectModelHash.Add("8D", "J2382B"); //HP BNC Print Server PLUS    
            JetdirectModelHash.Add("8E", "J2383B"); //HP BNC Print Server PLUS    
            JetdirectModelHash.Add("8F", "J2550A"); //HP 100BaseTX Print Server         
            JetdirectModelHash.Add("8G", "J2551A"); //HP 100BaseTX Print Server
            JetdirectModelHash.Add("8H", "J2552A"); //HP 100BaseTX Print Server
            JetdirectModelHash.Add("8I", "J2555A"); //HP 100BaseTX Print Server

            // Gen 3
            JetdirectModelHash.Add("C0", "J2550A"); //HP 100BaseTX Print Server
            JetdirectModelHash.Add("C1", "J2551A"); //HP 100BaseTX Print Server
            JetdirectModelHash.Add("C2", "J2552A"); //HP 100BaseTX Print Server
            JetdirectModelHash.Add("C3", "J2555A"); //HP 100BaseTX Print Server
            JetdirectModelHash.Add("C4", "J2593A"); //HP 100BaseTX Print Server
            JetdirectModelHash.Add("C5", "J2594A"); //HP 100BaseTX Print Server
            JetdirectModelHash.Add("C6", "J2591A"); //HP Parallel Print Server PLUS
            JetdirectModelHash.Add("C7", "J2590A"); //HP Parallel Print Server PLUS
            JetdirectModelHash.Add("C8", "J2381B"); //HP BNC Print Server PLUS
            JetdirectModelHash.Add("C9", "J2382B"); //HP BNC Print Server PLUS
            JetdirectModelHash.Add("CA", "J2383B"); //HP BNC Print Server PLUS
            JetdirectModelHash.Add("CB", "J2371A"); //HP 10BASE-T Print Server
            JetdirectModelHash.Add("CC", "J2372A"); //HP 10BASE-T Print Server
            JetdirectModelHash.Add("CD", "J2373A"); //HP 10BASE-T Print Server
            JetdirectModelHash.Add("CE", "J2550A"); //HP 100BaseTX Print Server
            JetdirectModelHash.Add("CF", "J2551A"); //HP 100BaseTX Print Server
            JetdirectModelHash.Add("CG", "J2552A"); //HP 100BaseTX Print Server
            JetdirectModelHash.Add("CH", "J2555A"); //HP 100BaseTX Print Server
            JetdirectModelHash.Add("CI", "C2071A"); //HP 10BASE-T Switch
            JetdirectModelHash.Add("CJ", "C2071B"); //HP 10BASE-T Switch
            JetdirectModelHash.Add("CK", "C2071E"); //HP 10BASE-T Switch
            JetdirectModelHash.Add("CL", "J2381B"); //HP BNC Print Server PLUS
            JetdirectModelHash.Add("CM", "J2382B"); //HP BNC Print Server PLUS
            JetdirectModelHash.Add("CN", "J2383B"); //HP BNC Print Server PLUS
            JetdirectModelHash.Add("CO", "J2371A"); //HP 10BASE-T Print Server
            JetdirectModelHash.Add("CP", "J2372A"); //HP 10BASE-T Print Server
            JetdirectModelHash.Add("CQ", "J2373A"); //HP 10BASE-T Print Server
            JetdirectModelHash.Add("CR", "J2550B"); //HP 100BaseTX Print Server
            JetdirectModelHash.Add("CS", "J2551B"); //HP 100BaseTX Print Server
            JetdirectModelHash.Add("CT", "J2552B"); //HP 100BaseTX Print Server
            JetdirectModelHash.Add("CU", "J2555B"); //HP 100BaseTX Print Server
            JetdirectModelHash.Add("CV", "J2592A"); //HP Wireless Print Server
            JetdirectModelHash.Add("CW", "J2556B"); //HP EIO Jetdirect 175x
            JetdirectModelHash.Add("CX", "J3110A"); //HP Jetdirect 170X
            JetdirectModelHash.Add("CY", "J3111A"); //HP Jetdirect EN2400LX
            JetdirectModelHash.Add("CZ", "J3112A"); //HP Jetdirect EN1700
            JetdirectModelHash.Add("D0", "J3113A"); //HP Jetdirect EN2200
            JetdirectModelHash.Add("D1", "J3263A"); //HP Jetdirect EN3300PS plus
            JetdirectModelHash.Add("D2", "J3265A"); //HP Jetdirect LP2400PS plus
            JetdirectModelHash.Add("D4", "J3258A"); //HP Jetdirect EN2300
            JetdirectModelHash.Add("D8", "J4102A"); //HP Jetdirect 395X
            #endregion
        }

        public static string TranslateDeviceID(int deviceID)
        {
            // A Hashtable returns null for a missing key rather than throwing, so unknown IDs
            // yield null.
            return (string)LegacyDeviceHash[deviceID];
        }

        /// <summary>
        /// Codes are matched exactly and case-sensitively, so "c0" does not find "C0".
        /// </summary>
        public static string TranslateJetdirectCode(string code)
        {
            string retval = null;
            if (string.IsNullOrEmpty(code))
                return retval;
            retval = (string)JetdirectModelHash[code];
            return retval;
        }

        /*
         * use sysDescr to determine manufacturer. 
         * Depending on the MIB2 query, this should be a fairly reliable indicator
         */
        public static string GetManufacturer(int deviceID, string sysDescr)
        {
            string mfg = null;

            // this should work for all "old schoold" legacy J prints
            if (sysDescr != null)
            {
                // new old imaging devices
                if (sysDescr.IndexOf("MDL:hp print server appliance;") > -1)
                {
                    mfg = Manufacturer.HP.ToString();
                }
                // Jet Direct sysDescr variations
                else if (sysDescr.IndexOf("JetSpool") > -1
                    || sysDescr.IndexOf("JetDirect Print System") > -1
                    || sysDescr.IndexOf("JetDirect 4000 Print Appliance") > -1
                    || sysDescr.IndexOf("hp print server appliance") > -1
                    || sysDescr.IndexOf("JetDirect 4200 Print Appliance") > -1)
                {
                    mfg = Manufacturer.HP.ToString();
                }
                else if (sysDescr.IndexOf("JETDIRECT") > -1
                    || sysDescr.IndexOf("JETPS.NLM") > -1
                    || (sysDescr.IndexOf("HP ") > -1 && sysDescr.IndexOf("MULTI-ENVIRONMENT") > -1)      
                    || sysDescr.IndexOf("HP-NPI") > -1) 
                {
                    mfg = Manufacturer.HP.ToString();
                } // HP wireless sysDescr
                else if (sysDescr.IndexOf("HP wireless print server wp110") > -1
                         || (sysDescr.IndexOf("wireless") > -1 && (sysDescr.IndexOf(Manufacturer.HP.ToString()) > -1
                                                            && sysDescr.IndexOf("print server") > -1))) {
                    mfg = Manufacturer.HP.ToString();
                }	// Unix sysDescr variations
                else if (sysDescr.IndexOf("HP-UX") > -1
                    || sysDescr.IndexOf("HP700/") > -1
                    || sysDescr.IndexOf("HP3000 SERIES") > -1
                    || sysDescr.IndexOf("MellaDor ENVIZEX") > -1
                    || sysDescr.IndexOf("MellaDor 700/") > -1
                    || sysDescr.IndexOf("9000/7") > -1
                    || sysDescr.IndexOf("9000/8") > -1
                    || sysDescr.IndexOf("hpux") > -1)
                {
                    mfg = Manufacturer.HP.ToString();
                } // additional legacy j stuff 
                else if (sysDescr.IndexOf("HP ") > -1 && sysDescr.IndexOf("CD-ROM") > -1)
                {
                    mfg = Manufacturer.HP.ToString();
                } // HP ScanJet sysDescr
                else if (sysDescr.IndexOf("ScanJet") > -1)
                {
                    mfg = Manufacturer.HP.ToString();
                } // Check to see if its a Microsoft Print Server
                else if (sysDescr.IndexOf("Windows") > -1)
                {
                    mfg = Manufacturer.Microsoft.ToString();
                } // Check to see if its a NetWare Print Server
                else if (sysDescr.IndexOf("NetWare") > -1)
                {
                    mfg = Manufacturer.NetWare.ToString();
                } // Check to see if its a Tek print server
                else if (sysDescr.IndexOf("Tektronix",StringComparison.InvariantCultureIgnoreCase) > -1)
                {
                    mfg = Manufacturer.Tektronix.ToString();
                } // Check to see if its a FastPort
                else if (sysDescr.IndexOf("FastPort Network Print Server") > -1 || sysDescr.IndexOf("FastPort II Model MIL") > -1)
                {
                    mfg = Manufacturer.FastPort.ToString();
                } // Lexmark sysDescr variations
                else if (sysDescr.IndexOf("Lexmark") > -1)
                {
                    mfg = Manufacturer.Lexmark.ToString();
                } // IBM PSF sysDescr variations
                else if (sysDescr.IndexOf("IBM Network Printer") > -1)
                {
                    mfg = Manufacturer.IBM.ToString();
                } // Canon sysDescr variations
                else if (sysDescr.IndexOf("Canon",StringComparison.InvariantCultureIgnoreCase) > -1)
                {
                    mfg = Manufacturer.Canon.ToString();
                } // Xerox sysDescr variations
                else if (sysDescr.IndexOf("Xerox",StringComparison.InvariantCultureIgnoreCase) > -1)
                {
                    mfg = Manufacturer.Xerox.ToString();
                } // Samsung sysDescr variations
                else if (sysDescr.IndexOf("Samsung",StringComparison.InvariantCultureIgnoreCase) > -1)
                {
                    mfg = Manufacturer.Samsung.ToString();
                } // Kyocera sysDescr variations
                else if (sysDescr.IndexOf("Kyocera",StringComparison.InvariantCultureIgnoreCase) > -1)
                {
                    mfg = Manufacturer.Kyocera.ToString();
                } // Ricoh sysDescr variations
                else if (sysDescr.IndexOf("Ricoh",StringComparison.InvariantCultureIgnoreCase) > -1)
                {
                    mfg = Manufacturer.Ricoh.ToString();
                } // Konica sysDescr variations
                else if (sysDescr.IndexOf("Konica",StringComparison.InvariantCultureIgnoreCase) > -1)
                {
                    mfg = Manufacturer.Konica.ToString();
                } // Sun sysDescr variations
                else if (sysDescr.IndexOf("SunOS") > -1
                    || sysDescr.IndexOf("Sun SNMP Agent") > -1
                    || sysDescr.IndexOf("SPARCstation") > -1
                    || sysDescr.IndexOf("Solaris") > -1)
                {
                    mfg = Manufacturer.Sun.ToString();
                } // Check to see if its a Cisco Print Server
                else if (sysDescr.IndexOf("Cisco") > -1 && sysDescr.IndexOf("Software") > -1)
                {
                    mfg = Manufacturer.Cisco.ToString();
                } // Old Novell Queue based printers ( IBM Queue-based technology )
                else if (sysDescr.IndexOf("IBM RISC System/6000") > -1
                    || sysDescr.IndexOf("Runtime AIX version") > -1)
                {
                    mfg = Manufacturer.IBM.ToString();
                } // Check to see if its a Linux Print Server (All Linux boxes params seem to revolve around the device offering LPR services)
                else if (sysDescr.IndexOf("Linux") > -1)
                {
                    mfg = Manufacturer.Linux.ToString();
                } // COMPAQ sysDescr variations
                else if (sysDescr.IndexOf("AlphaServer") > -1
                    || sysDescr.IndexOf("AlphaStation") > -1
                    || sysDescr.IndexOf("COMPAQ Professional Workstation") > -1)
                {
                    mfg = Manufacturer.COMPAQ.ToString();
                } // HP LanProbe sysDescr variations
                else if (sysDescr.IndexOf("HP LanProbe") > -1
                    || sysDescr.IndexOf("HP Fast Ethernet LanProbe") > -1
                    || (sysDescr.IndexOf("HP") > -1 && sysDescr.IndexOf("WanProbe") > -1)
                    || ((sysDescr.IndexOf("Agilent") > -1 || sysDescr.IndexOf("HP") > -1) && sysDescr.IndexOf("LanProbe") > -1))
                {
                    mfg = Manufacturer.HP.ToString();
                } // HP BUG sysDescr variations
                else if (sysDescr.IndexOf("C3230A") > -1
                    || sysDescr.IndexOf("C3232A") > -1
                    || sysDescr.IndexOf("C3234A") > -1
                    || sysDescr.IndexOf("C3262A") > -1
                    || sysDescr.IndexOf("C3264A") > -1)
                {
                    mfg = Manufacturer.HP.ToString();
                } // SCO sysDescr variations
                else if (sysDescr.IndexOf("SCO") > -1)
                {
                    mfg = Manufacturer.SCO.ToString();
                } // FreeBSD sysDescr variations
                else if (sysDescr.IndexOf("FreeBSD") > -1)
                {
                    mfg = Manufacturer.FreeBSD.ToString();
                } // VxWorks sysDescr variations
                else if (sysDescr.IndexOf("VxWorks") > -1)
                {
                    mfg = Manufacturer.VxWorks.ToString();
                } // Network General Sniffer sysDescr variations
                else if (sysDescr.IndexOf("Network General Sniffer") > -1)
                {
                    mfg = Manufacturer.NetworkGeneralSniffer.ToString();
                } // Network Associates sysDescr variations
                else if (sysDescr.IndexOf("Network Associates") > -1)
                {
                    mfg = Manufacturer.NetworkAssociates.ToString();
                }
                else if (sysDescr.IndexOf("APC Web/SNMP Management Card") > -1 || sysDescr.IndexOf("APC MasterSwitch PDU") > -1 || sysDescr.IndexOf("APC Embedded PowerNet SNMP Agent") > -1 || (sysDescr.IndexOf("APC ") > -1 && sysDescr.IndexOf("SNMP") > -1) || sysDescr.IndexOf("Powerware") > -1) {
                    mfg = Manufacturer.APC.ToString();
                } // Check to see if its maccess
                else if (sysDescr.IndexOf("Macintosh") > -1)
                {
                    mfg = Manufacturer.Macintosh.ToString();
                } else if (sysDescr.IndexOf("D6028A") > -1) {
                    mfg = Manufacturer.HP.ToString();
                } else if (sysDescr.IndexOf("HP Tape Library Remote") > -1) {
                    mfg = Manufacturer.HP.ToString();
                } else if (sysDescr.IndexOf("MellaDor SureStore Optical LAN Jukebox") > -1 || (sysDescr.IndexOf("Optical") > -1 && sysDescr.IndexOf("Jukebox") > -1 && sysDescr.IndexOf("MellaDor") > -1)) {
                    mfg = Manufacturer.HP.ToString();
                } else if (sysDescr.IndexOf("HP SureStore") > -1) {
                    mfg = Manufacturer.HP.ToString();
                }
            }

            // A device with ID 17 that sent an unmatched sysDescr is assumed to be IXVEVO; with a
            // null sysDescr the result stays null.
            if (mfg == null && deviceID == 17 && sysDescr != null)
            {
                // if we got the sysDescr, but didn't match, it may be because of ip segmentation of the message... 
                // all the DJs I've seen are HP.
                mfg = Manufacturer.HP.ToString();
            }
            // there may bee additional legacy hp devices out there that we don't know about..

            return mfg;
        }
    }
}
