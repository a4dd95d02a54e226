namespace IXVEVO.Imaging.Wjp.Moab.Resolver
{
    /// <summary>
    /// Members take implicit values counted from zero, and each trailing comment gives the decimal
    /// and hex value. Inserting, removing or reordering a member shifts every later value, so new
    /// kinds belong only at the end.
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        /// DEV_UNKNOWN is 0, so a default or zero-initialised DeviceType reads as unknown.
        /// </summary>
        DEV_UNKNOWN,	/*	0	0	unknown				*/
        DEV_OTHER,	/*	1	1	OTHER devices			*/
        DEV_HUB,	/*	2	2	HUB devices			*/
        DEV_BRIDGE,   /*	3	3	BRIDGE				*/
        DEV_HP_WKSTN,   /*	4	4	HP Workstation			*/
        DEV_MS_WKSTN,   /*	5	5	Microsoft Devices		*/
        DEV_SUN_WKSTN,  /*	6	6	Sun Devices			*/
        DEV_SCO_WKSTN,  /*	7	7	SCO Devices			*/
        DEV_NW_SERVER,  /*	8	8	Network Server			*/
        DEV_HP_SCANNER, /*	9	9	HP Scanner			*/
        DEV_HP_JETDIRECT, /*	10	A	HP JetDirect Server		*/
        DEV_TEK_PRINTER,  /*	11	B	Tektronix Printer		*/
        DEV_LEX_PRINTER,  /*	12	C	Lexmark Printer		*/
        DEV_IBM_PRINTER,  /*	13	D	IBM Printer			*/
        DEV_KYO_PRINTER,  /*	14	E	Kyocera Printer		*/
        DEV_XER_PRINTER,  /*	15	F	Xerox Printer			*/
        DEV_HP_CDROM,   /*	16	10	HP CD-ROM CD-Writer		*/
        DEV_HP_NAUTILUS,  /*	17	11	HP Nautilus Data Tape Device	*/
        DEV_CANON_PRINTER,/*	18	12	Canon Printer			*/
        DEV_AIX_WKSTN,	/*	19	13	IBM AIX Workstation		*/
        DEV_LINUX_WKSTN,  /*	20	14	Linux Workstation		*/
        DEV_SWITCH,	/*	21	15	Network switch			*/
        DEV_ROUTER,	/*	22	16	Network router			*/
        DEV_SERIAL,	/*	23	17	serial stand_alone device	*/
        DEV_FASTPORT_PRINT_SERVER,    /* 24   18  FastPort Print server	*/
        DEV_HP_TOPTOOLS_REMOTE_CARD,  /* 25   19  HP TopTools Remote Network Interface Card */
        DEV_HP_TAPELIB_REMOTE_CARD,   /* 26   1A  HP Tape Library Remote Network Interface Card */
        DEV_HP_OPTICAL_LAN_JUKEBOX,   /* 27   1B  HP Optical Juke Box LAN Agent	*/
        DEV_MACINTOSH_WKSTN,  /* 28	1C  Macintosh  OR	Apple Device		*/
        DEV_NETWORK_GENERAL_SNIFFER,  /* 29	1D  HP Softlink/Network General Sniffer Pro 3X */
        DEV_WIRELESS_NETWORK, /* 30	1E  WirelessNetwork				*/
        DEV_CISCO_OS,	/* 31	1F  Cisco operation system- CatOSCiscoSwitch	*/
        DEV_HP_LANWAN_PROBE,  /* 32	20  HP LANWAN Probe 			*/
        DEV_HP_XTERMINAL, /* 33	21  HP XTerminal 				*/
        DEV_POWER_MANAGEMENT, /* 34	22  Power Management-  APC 		*/
        DEV_HP_WIRELESS_PS,   /* 35	23  HP Wirelss Print server		*/
        DEV_RICOH,	/* 36	24  Ricoh printer				*/
        DEV_KONICA,	/* 37	25  Konica printer				*/
        DEV_WJA_WIN_SERVER,   /* 38	26  WinRTC 				*/
        DEV_WJA_LINUX_SERVER, /* 39	27  Linux Resource Owning Device 	*/
        DEV_WJA_HP_SERVER,    /* 40	28  HP Resource Owning Device 		*/
        DEV_WJA_SUN_SERVER,   /* 41	29  Solaris Resource Owning Device	*/
        DEV_COMPAQ_ALPHA,	/* 42	2A  Not Supported			*/
        DEV_FREEBSD,	/* 43	2B  FREE Berkeley Software Distribution 	*/
        DEV_VXWORKS,	/* 44	2C  8021 Ports MUST BE DISABLED (LAN Industry uses this )	*/
        DEV_NETWORK_ASSOCIATES,     /* 45	2D  NETWORK ASSOCIATES MRTG routorswitch Network.Probe,Firebox2Ms and SNIFFER PRO	*/
	    DEV_HP_SURESTORE,			/* 46	2E  The Actual Name defined in the TC but Does not support anywhere	*/
        DEV_MINOLTA,				/* 47	2F  Minolta Product				*/
        DEV_DELL,					/* 48	30  Dell Product				*/
        DEV_EPSON,					/* 49	31  Epson Product (SNMP optional)		*/
        DEV_HP_PSA,					/* 50	32  HP Print Servers and PSA2.0			*/
        DEV_HP_PROXY,				/* 51	33  Device that functions as a Proxy for MIO Devices*/
        DEV_BROTHER,				/* 52	34  Brother Printer */
        /// <summary>
        /// This is the last member, 53 (hex 35). A kind appended after it gets 54 (hex 36) without
        /// changing any earlier value.
        /// </summary>
        DEV_HP_LEDM_PROXY           /* 53   35  LEDM Proxy  */
    };

}
