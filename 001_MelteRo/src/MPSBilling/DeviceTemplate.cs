/*
 * Provides the shared base for printer device objects that read billing, supply and identity data
 * over SNMP. The constructor calls Init, which creates the result piles and an SNMP manager. The
 * public pile getters then call overridable Do*Queries hooks; those hooks are empty here, so
 * subclasses must supply the real queries. Every single-value read goes through the Query*
 * helpers, which build a fresh SnmpSetting carrying the current TimeoutMillis and a Core.Query
 * bound to the shared manager, Ex3Port, credentials and address. Identity values are fetched
 * lazily, cached with Got* flags, and fall back across brand OIDs when an OID is unsupported. The
 * paper-size tables map media attributes to counter OIDs, and BuildPaperSizeArray and
 * SumIndividualPaperSizeCounts select rows from them and merge per-size counts.
 */
using EapNetworkLib;
using MPSBilling.Core;
using MPSBilling.Interfaces;
using MPSBilling.Printers;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MPSBilling
{
	/// <summary>
	/// Abstract base for IDevice. Most Query* helpers and all pile hooks are virtual, so a subclass
	/// can replace how a value is read as well as which values are read.
	/// </summary>
	public abstract class DeviceTemplate : IDevice
	{
		/// <summary>
		/// Passed unchanged into every Core.Query built here. Init overwrites it, so
		/// re-initialising an instance makes all later queries use the new credentials.
		/// </summary>
		public NetLibDeviceCredentials Credentials;
		/// <summary>
		/// Target address handed to each Core.Query. Init sets it. It is separate from the public
		/// Address property: the constructor sets Address to null and Init never assigns Address.
		/// </summary>
		protected DeviceAddress DeviceAddress;
		/// <summary>
		/// Backing field for the SnmpManager property. DestroySnmpMgr sets it to null, and the next
		/// property read or CreateSnmpMgr call builds a fresh manager.
		/// </summary>
		protected SnmpManager SnmpMgr;
		/// <summary>
		/// Init replaces this with a new empty list on every call, so anything queued before a
		/// re-initialisation is discarded.
		/// </summary>
		protected List<Tuple<SnmpGetOperationType, string>> OidsListToQuery;
		/// <summary>
		/// Static, so a single logger is shared by every device instance. Each Init replaces it
		/// with a new ApplianceLogger typed to DeviceTemplate, whatever the concrete subclass is.
		/// </summary>
		public static ApplianceLogger Log;
		protected internal string AssetAddress;
		protected internal bool AssetAddressIsValid;
		/// <summary>
		/// Port value passed to every Core.Query. Nothing in this class assigns it, so it stays 0
		/// unless a subclass or caller sets it before the first query.
		/// </summary>
		protected internal int Ex3Port;
		/// <summary>
		/// Recreated as an empty DOM by every Init call through CreatePiles.
		/// </summary>
		protected internal DOM Configuration;
		protected internal bool PageCountsQueried;
		protected internal bool TonerInfosQueried;
		protected internal bool ConsumablesQueried;
		protected internal bool DeviceLogQueried;
		protected internal bool EioInfoQueried;
		/// <summary>
		/// The Got* flags stop the identity getters from querying again once a setter has stored a
		/// value. A lookup that ends without calling its setter leaves the flag false, so the next
		/// getter call goes back to the device.
		/// </summary>
		protected internal bool GotModelName;
		protected internal bool GotSerialNum;
		protected internal bool GotFwVersion;
		protected internal bool GotFwDateCode;
		protected internal bool GotModelNumber;
		/// <summary>
		/// Never assigned, so it keeps its default 0. That value names the attribute column of the
		/// paper-size tables, just as the KPaper* indexes name the other columns.
		/// </summary>
		protected internal int KPaperAttr;

		protected internal string HostName = ApplianceDefs.kNO_HOST;
		/// <summary>
		/// Per-query timeout in milliseconds, read every time an SnmpSetting is created.
		/// SetTimeoutMillis, QueryCounter32Object and CalculateAndSetQueryTimeout change it, and
		/// only queries built after a change pick up the new value.
		/// </summary>
		protected internal int TimeoutMillis = SnmpDefs.kDEFAULT_QUERY_TIMEOUT;
		protected internal string ReqModelName = "";
		protected internal string ModelName = "";  //Model name of the device. Set by querying the device OID.
		protected internal string ReqSerialNum = "";
		protected internal string SerialNum = "";  //Serial number of the device.  Set by querying the device OID.
		protected internal string FwVersion = "";
		protected internal string FwDateCode = "";
		protected internal string ModelNumber = "";
		/// <summary>
		/// Each row maps one media-size attribute to its OIDs, in the column order named by the
		/// KPaper* indexes: 0 attribute, 1 total charge, 2 simplex count, 3 simplex unit, 4 duplex
		/// count, 5 duplex unit. Sizes with no duplex counter hold null in columns 4 and 5. The
		/// kATTR_UNKNOWN_32767 row holds only a total-charge OID. Code reading these rows must
		/// therefore test each OID for null before querying it.
		/// </summary>
		protected internal string[][] MonoPaperSizeOids =
			{
				new[] {ApplianceDefs.kATTR_EXEC_1,        SnmpDefs.kOID_EXEC_TOTAL_CHARGE,               SnmpDefs.kOID_EXEC_SIMPLEX_COUNT,               SnmpDefs.kOID_EXEC_SIMPLEX_UNIT,                  SnmpDefs.kOID_EXEC_DUPLEX_COUNT,               SnmpDefs.kOID_EXEC_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_LETTER_2,      SnmpDefs.kOID_LETTER_TOTAL_CHARGE,             SnmpDefs.kOID_LETTER_SIMPLEX_COUNT,             SnmpDefs.kOID_LETTER_SIMPLEX_UNIT,                SnmpDefs.kOID_LETTER_DUPLEX_COUNT,             SnmpDefs.kOID_LETTER_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_LEGAL_3,       SnmpDefs.kOID_LEGAL_TOTAL_CHARGE,              SnmpDefs.kOID_LEGAL_SIMPLEX_COUNT,              SnmpDefs.kOID_LEGAL_SIMPLEX_UNIT,                 SnmpDefs.kOID_LEGAL_DUPLEX_COUNT,              SnmpDefs.kOID_LEGAL_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_85X13_10,      SnmpDefs.kOID_85X13_TOTAL_CHARGE,              SnmpDefs.kOID_85X13_SIMPLEX_COUNT,              SnmpDefs.kOID_85X13_SIMPLEX_UNIT,                 SnmpDefs.kOID_85X13_DUPLEX_COUNT,              SnmpDefs.kOID_85X13_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_11X17_11,      SnmpDefs.kOID_11X17_TOTAL_CHARGE,              SnmpDefs.kOID_11X17_SIMPLEX_COUNT,              SnmpDefs.kOID_11X17_SIMPLEX_UNIT,                 SnmpDefs.kOID_11X17_DUPLEX_COUNT,              SnmpDefs.kOID_11X17_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_55X85_15,      SnmpDefs.kOID_55X85_TOTAL_CHARGE,              SnmpDefs.kOID_55X85_SIMPLEX_COUNT,              SnmpDefs.kOID_55X85_SIMPLEX_UNIT,                 SnmpDefs.kOID_55X85_DUPLEX_COUNT,              SnmpDefs.kOID_55X85_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_16K_17,        SnmpDefs.kOID_16K_TOTAL_CHARGE,                SnmpDefs.kOID_16K_SIMPLEX_COUNT,                SnmpDefs.kOID_16K_SIMPLEX_UNIT,                   SnmpDefs.kOID_16K_DUPLEX_COUNT,                SnmpDefs.kOID_16K_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_JEXEC_18,      SnmpDefs.kOID_JEXEC_TOTAL_CHARGE,              SnmpDefs.kOID_JEXEC_SIMPLEX_COUNT,              SnmpDefs.kOID_JEXEC_SIMPLEX_UNIT,                 SnmpDefs.kOID_JEXEC_DUPLEX_COUNT,              SnmpDefs.kOID_JEXEC_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_8K_19,         SnmpDefs.kOID_8K_TOTAL_CHARGE,                 SnmpDefs.kOID_8K_SIMPLEX_COUNT,                 SnmpDefs.kOID_8K_SIMPLEX_UNIT,                    SnmpDefs.kOID_8K_DUPLEX_COUNT,                 SnmpDefs.kOID_8K_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_A6_24,         SnmpDefs.kOID_A6_TOTAL_CHARGE,                 SnmpDefs.kOID_A6_SIMPLEX_COUNT,                 SnmpDefs.kOID_A6_SIMPLEX_UNIT,                    SnmpDefs.kOID_A6_DUPLEX_COUNT,                 SnmpDefs.kOID_A6_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_A5_25,         SnmpDefs.kOID_A5_TOTAL_CHARGE,                 SnmpDefs.kOID_A5_SIMPLEX_COUNT,                 SnmpDefs.kOID_A5_SIMPLEX_UNIT,                    SnmpDefs.kOID_A5_DUPLEX_COUNT,                 SnmpDefs.kOID_A5_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_A4_26,         SnmpDefs.kOID_A4_TOTAL_CHARGE,                 SnmpDefs.kOID_A4_SIMPLEX_COUNT,                 SnmpDefs.kOID_A4_SIMPLEX_UNIT,                    SnmpDefs.kOID_A4_DUPLEX_COUNT,                 SnmpDefs.kOID_A4_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_A3_27,         SnmpDefs.kOID_A3_TOTAL_CHARGE,                 SnmpDefs.kOID_A3_SIMPLEX_COUNT,                 SnmpDefs.kOID_A3_SIMPLEX_UNIT,                    SnmpDefs.kOID_A3_DUPLEX_COUNT,                 SnmpDefs.kOID_A3_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_8K_270X390_33, SnmpDefs.kOID_8K_270X390_TOTAL_CHARGE,         SnmpDefs.kOID_8K_270X390_SIMPLEX_COUNT,         SnmpDefs.kOID_8K_270X390_SIMPLEX_UNIT,            SnmpDefs.kOID_8K_270X390_DUPLEX_COUNT,         SnmpDefs.kOID_8K_270X390_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_16K_195X270_34, SnmpDefs.kOID_16K_195X270_TOTAL_CHARGE,        SnmpDefs.kOID_16K_195X270_SIMPLEX_COUNT,        SnmpDefs.kOID_16K_195X270_SIMPLEX_UNIT,           SnmpDefs.kOID_16K_195X270_DUPLEX_COUNT,        SnmpDefs.kOID_16K_195X270_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_8K_260X368_35, SnmpDefs.kOID_8K_260X368_TOTAL_CHARGE,         SnmpDefs.kOID_8K_260X368_SIMPLEX_COUNT,         SnmpDefs.kOID_8K_260X368_SIMPLEX_UNIT,            SnmpDefs.kOID_8K_260X368_DUPLEX_COUNT,         SnmpDefs.kOID_8K_260X368_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_RA4_36,        SnmpDefs.kOID_RA4_TOTAL_CHARGE,                SnmpDefs.kOID_RA4_SIMPLEX_COUNT,                SnmpDefs.kOID_RA4_SIMPLEX_UNIT,                   SnmpDefs.kOID_RA4_DUPLEX_COUNT,                SnmpDefs.kOID_RA4_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_SRA4_37,       SnmpDefs.kOID_SRA4_TOTAL_CHARGE,               SnmpDefs.kOID_SRA4_SIMPLEX_COUNT,               SnmpDefs.kOID_SRA4_SIMPLEX_UNIT,                  SnmpDefs.kOID_SRA4_DUPLEX_COUNT,               SnmpDefs.kOID_SRA4_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_ISO_SRA3_38,   SnmpDefs.kOID_ISO_SRA3_TOTAL_CHARGE,           SnmpDefs.kOID_ISO_SRA3_SIMPLEX_COUNT,           SnmpDefs.kOID_ISO_SRA3_SIMPLEX_UNIT,              SnmpDefs.kOID_ISO_SRA3_DUPLEX_COUNT,           SnmpDefs.kOID_ISO_SRA3_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_ISORA3_39,     SnmpDefs.kOID_ISORA3_TOTAL_CHARGE,             SnmpDefs.kOID_ISORA3_SIMPLEX_COUNT,             SnmpDefs.kOID_ISORA3_SIMPLEX_UNIT,                SnmpDefs.kOID_ISORA3_DUPLEX_COUNT,             SnmpDefs.kOID_ISORA3_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_JISB6_44,      SnmpDefs.kOID_JISB6_TOTAL_CHARGE,              SnmpDefs.kOID_JISB6_SIMPLEX_COUNT,              SnmpDefs.kOID_JISB6_SIMPLEX_UNIT,                 SnmpDefs.kOID_JISB6_DUPLEX_COUNT,              SnmpDefs.kOID_JISB6_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_JISB5_45,      SnmpDefs.kOID_JISB5_TOTAL_CHARGE,              SnmpDefs.kOID_JISB5_SIMPLEX_COUNT,              SnmpDefs.kOID_JISB5_SIMPLEX_UNIT,                 SnmpDefs.kOID_JISB5_DUPLEX_COUNT,              SnmpDefs.kOID_JISB5_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_JISB4_46,      SnmpDefs.kOID_JISB4_TOTAL_CHARGE,              SnmpDefs.kOID_JISB4_SIMPLEX_COUNT,              SnmpDefs.kOID_JISB4_SIMPLEX_UNIT,                 SnmpDefs.kOID_JISB4_DUPLEX_COUNT,              SnmpDefs.kOID_JISB4_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_ISOB5_65,      SnmpDefs.kOID_ISOB5_TOTAL_CHARGE,              SnmpDefs.kOID_ISOB5_SIMPLEX_COUNT,              SnmpDefs.kOID_ISOB5_SIMPLEX_UNIT,                 null,                                          null},
				new[] {ApplianceDefs.kATTR_JPOSTS_71,     SnmpDefs.kOID_JPOSTS_TOTAL_CHARGE,             SnmpDefs.kOID_JPOSTS_SIMPLEX_COUNT,             SnmpDefs.kOID_JPOSTS_SIMPLEX_UNIT,                null,                                          null},
				new[] {ApplianceDefs.kATTR_JPOSTD_72,     SnmpDefs.kOID_JPOSTD_TOTAL_CHARGE,             SnmpDefs.kOID_JPOSTD_SIMPLEX_COUNT,             SnmpDefs.kOID_JPOSTD_SIMPLEX_UNIT,                null,                                          null},
				new[] {ApplianceDefs.kATTR_4X6_74,        SnmpDefs.kOID_4X6_TOTAL_CHARGE,                SnmpDefs.kOID_4X6_SIMPLEX_COUNT,                SnmpDefs.kOID_4X6_SIMPLEX_UNIT,                   SnmpDefs.kOID_4X6_DUPLEX_COUNT,                SnmpDefs.kOID_4X6_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_5X8_75,        SnmpDefs.kOID_5X8_TOTAL_CHARGE,                SnmpDefs.kOID_5X8_SIMPLEX_COUNT,                SnmpDefs.kOID_5X8_SIMPLEX_UNIT,                   SnmpDefs.kOID_5X8_DUPLEX_COUNT,                SnmpDefs.kOID_5X8_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_3X5_78,        SnmpDefs.kOID_3X5_TOTAL_CHARGE,                SnmpDefs.kOID_3X5_SIMPLEX_COUNT,                SnmpDefs.kOID_3X5_SIMPLEX_UNIT,                   SnmpDefs.kOID_3X5_DUPLEX_COUNT,                SnmpDefs.kOID_3X5_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_MONARCH_80,    SnmpDefs.kOID_MONARCH_TOTAL_CHARGE,            SnmpDefs.kOID_MONARCH_SIMPLEX_COUNT,            SnmpDefs.kOID_MONARCH_SIMPLEX_UNIT,               null,                                          null},
				new[] {ApplianceDefs.kATTR_COM10_81,      SnmpDefs.kOID_COM10_TOTAL_CHARGE,              SnmpDefs.kOID_COM10_SIMPLEX_COUNT,              SnmpDefs.kOID_COM10_SIMPLEX_UNIT,                 null,                                          null},
				new[] {ApplianceDefs.kATTR_16K_184X260_89, SnmpDefs.kOID_16K_184X260_TOTAL_CHARGE,        SnmpDefs.kOID_16K_184X260_SIMPLEX_COUNT,        SnmpDefs.kOID_16K_184X260_SIMPLEX_UNIT,           SnmpDefs.kOID_16K_184X260_DUPLEX_COUNT,        SnmpDefs.kOID_16K_184X260_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_INTDL_90,      SnmpDefs.kOID_INTDL_TOTAL_CHARGE,              SnmpDefs.kOID_INTDL_SIMPLEX_COUNT,              SnmpDefs.kOID_INTDL_SIMPLEX_UNIT,                 null,                                          null},
				new[] {ApplianceDefs.kATTR_INTC5_91,      SnmpDefs.kOID_INTC5_TOTAL_CHARGE,              SnmpDefs.kOID_INTC5_SIMPLEX_COUNT,              SnmpDefs.kOID_INTC5_SIMPLEX_UNIT,                 null,                                          null},
				new[] {ApplianceDefs.kATTR_INTC6_92,      SnmpDefs.kOID_INTC6_TOTAL_CHARGE,              SnmpDefs.kOID_INTC6_SIMPLEX_COUNT,              SnmpDefs.kOID_INTC6_SIMPLEX_UNIT,                 null,                                          null},
				new[] {ApplianceDefs.kATTR_INTB5_100,     SnmpDefs.kOID_INTB5_TOTAL_CHARGE,              SnmpDefs.kOID_INTB5_SIMPLEX_COUNT,              SnmpDefs.kOID_INTB5_SIMPLEX_UNIT,                 null,                                          null},
				new[] {ApplianceDefs.kATTR_CUSTOM_101,    SnmpDefs.kOID_CUSTOM_TOTAL_CHARGE,             SnmpDefs.kOID_CUSTOM_SIMPLEX_COUNT,             SnmpDefs.kOID_CUSTOM_SIMPLEX_UNIT,                SnmpDefs.kOID_CUSTOM_DUPLEX_COUNT,             SnmpDefs.kOID_CUSTOM_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_ENV9_102,      SnmpDefs.kOID_ENV9_TOTAL_CHARGE,               SnmpDefs.kOID_ENV9_SIMPLEX_COUNT,               SnmpDefs.kOID_ENV9_SIMPLEX_UNIT,                  null,                                          null},
				new[] {ApplianceDefs.kATTR_PHOTO10X15_118, SnmpDefs.kOID_PHOTO_10X15_TOTAL_CHARGE,       SnmpDefs.kOID_PHOTO_10X15_SIMPLEX_COUNT,        SnmpDefs.kOID_PHOTO_10X15_SIMPLEX_UNIT,           null,                                          null},
				new[] {ApplianceDefs.kATTR_TABLOID_EXTRA_120, SnmpDefs.kOID_TABLOID_EXTRA_TOTAL_CHARGE,  SnmpDefs.kOID_TABLOID_EXTRA_SIMPLEX_COUNT,     SnmpDefs.kOID_TABLOID_EXTRA_SIMPLEX_UNIT,         SnmpDefs.kOID_TABLOID_EXTRA_DUPLEX_COUNT,      SnmpDefs.kOID_TABLOID_EXTRA_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_5X7_122,       SnmpDefs.kOID_5X7_TOTAL_CHARGE,                SnmpDefs.kOID_5X7_SIMPLEX_COUNT,                SnmpDefs.kOID_5X7_SIMPLEX_UNIT,                   SnmpDefs.kOID_5X7_DUPLEX_COUNT,                SnmpDefs.kOID_5X7_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_LETTER_R_258,  SnmpDefs.kOID_LETTER_R_TOTAL_CHARGE,           SnmpDefs.kOID_LETTER_R_SIMPLEX_COUNT,           SnmpDefs.kOID_LETTER_R_SIMPLEX_UNIT,              SnmpDefs.kOID_LETTER_R_DUPLEX_COUNT,           SnmpDefs.kOID_LETTER_R_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_A4_R_282,      SnmpDefs.kOID_A4_R_TOTAL_CHARGE,               SnmpDefs.kOID_A4_R_SIMPLEX_COUNT,               SnmpDefs.kOID_A4_R_SIMPLEX_UNIT,                  SnmpDefs.kOID_A4_R_DUPLEX_COUNT,               SnmpDefs.kOID_A4_R_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_UNKNOWN_32767, SnmpDefs.kOID_UNKNOWN_TOTAL_CHARGE,            null,                                           null,                                             null,                                          null},
			};

		/// <summary>
		/// Same six-column layout as the mono table, with colour count OIDs in columns 1, 2 and 4.
		/// The unit columns reuse the mono unit OIDs, so each size reports the same unit OIDs in
		/// both tables. The kATTR_PHOTO10X15_118 row has a null total-charge OID in addition to its
		/// null duplex columns.
		/// </summary>
		protected internal string[][] ColorPaperSizeOids =
			{
				new[] {ApplianceDefs.kATTR_EXEC_1,        SnmpDefs.kOID_EXEC_COLOR_TOTAL_CHARGE,               SnmpDefs.kOID_EXEC_COLOR_SIMPLEX_COUNT,               SnmpDefs.kOID_EXEC_SIMPLEX_UNIT,                  SnmpDefs.kOID_EXEC_COLOR_DUPLEX_COUNT,               SnmpDefs.kOID_EXEC_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_LETTER_2,      SnmpDefs.kOID_LETTER_COLOR_TOTAL_CHARGE,             SnmpDefs.kOID_LETTER_COLOR_SIMPLEX_COUNT,             SnmpDefs.kOID_LETTER_SIMPLEX_UNIT,                SnmpDefs.kOID_LETTER_COLOR_DUPLEX_COUNT,             SnmpDefs.kOID_LETTER_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_LEGAL_3,       SnmpDefs.kOID_LEGAL_COLOR_TOTAL_CHARGE,              SnmpDefs.kOID_LEGAL_COLOR_SIMPLEX_COUNT,              SnmpDefs.kOID_LEGAL_SIMPLEX_UNIT,                 SnmpDefs.kOID_LEGAL_COLOR_DUPLEX_COUNT,              SnmpDefs.kOID_LEGAL_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_85X13_10,      SnmpDefs.kOID_85X13_COLOR_TOTAL_CHARGE,              SnmpDefs.kOID_85X13_COLOR_SIMPLEX_COUNT,              SnmpDefs.kOID_85X13_SIMPLEX_UNIT,                 SnmpDefs.kOID_85X13_COLOR_DUPLEX_COUNT,              SnmpDefs.kOID_85X13_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_11X17_11,      SnmpDefs.kOID_11X17_COLOR_TOTAL_CHARGE,              SnmpDefs.kOID_11X17_COLOR_SIMPLEX_COUNT,              SnmpDefs.kOID_11X17_SIMPLEX_UNIT,                 SnmpDefs.kOID_11X17_COLOR_DUPLEX_COUNT,              SnmpDefs.kOID_11X17_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_55X85_15,      SnmpDefs.kOID_55X85_COLOR_TOTAL_CHARGE,              SnmpDefs.kOID_55X85_COLOR_SIMPLEX_COUNT,              SnmpDefs.kOID_55X85_SIMPLEX_UNIT,                 SnmpDefs.kOID_55X85_COLOR_DUPLEX_COUNT,              SnmpDefs.kOID_55X85_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_16K_17,        SnmpDefs.kOID_16K_COLOR_TOTAL_CHARGE,                SnmpDefs.kOID_16K_COLOR_SIMPLEX_COUNT,                SnmpDefs.kOID_16K_SIMPLEX_UNIT,                   SnmpDefs.kOID_16K_COLOR_DUPLEX_COUNT,                SnmpDefs.kOID_16K_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_JEXEC_18,      SnmpDefs.kOID_JEXEC_COLOR_TOTAL_CHARGE,              SnmpDefs.kOID_JEXEC_COLOR_SIMPLEX_COUNT,              SnmpDefs.kOID_JEXEC_SIMPLEX_UNIT,                 SnmpDefs.kOID_JEXEC_COLOR_DUPLEX_COUNT,              SnmpDefs.kOID_JEXEC_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_8K_19,         SnmpDefs.kOID_8K_COLOR_TOTAL_CHARGE,                 SnmpDefs.kOID_8K_COLOR_SIMPLEX_COUNT,                 SnmpDefs.kOID_8K_SIMPLEX_UNIT,                    SnmpDefs.kOID_8K_COLOR_DUPLEX_COUNT,                 SnmpDefs.kOID_8K_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_A6_24,         SnmpDefs.kOID_A6_COLOR_TOTAL_CHARGE,                 SnmpDefs.kOID_A6_COLOR_SIMPLEX_COUNT,                 SnmpDefs.kOID_A6_SIMPLEX_UNIT,                    SnmpDefs.kOID_A6_COLOR_DUPLEX_COUNT,                 SnmpDefs.kOID_A6_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_A5_25,         SnmpDefs.kOID_A5_COLOR_TOTAL_CHARGE,                 SnmpDefs.kOID_A5_COLOR_SIMPLEX_COUNT,                 SnmpDefs.kOID_A5_SIMPLEX_UNIT,                    SnmpDefs.kOID_A5_COLOR_DUPLEX_COUNT,                 SnmpDefs.kOID_A5_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_A4_26,         SnmpDefs.kOID_A4_COLOR_TOTAL_CHARGE,                 SnmpDefs.kOID_A4_COLOR_SIMPLEX_COUNT,                 SnmpDefs.kOID_A4_SIMPLEX_UNIT,                    SnmpDefs.kOID_A4_COLOR_DUPLEX_COUNT,                 SnmpDefs.kOID_A4_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_A3_27,         SnmpDefs.kOID_A3_COLOR_TOTAL_CHARGE,                 SnmpDefs.kOID_A3_COLOR_SIMPLEX_COUNT,                 SnmpDefs.kOID_A3_SIMPLEX_UNIT,                    SnmpDefs.kOID_A3_COLOR_DUPLEX_COUNT,                 SnmpDefs.kOID_A3_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_8K_270X390_33, SnmpDefs.kOID_8K_270X390_COLOR_TOTAL_CHARGE,         SnmpDefs.kOID_8K_270X390_COLOR_SIMPLEX_COUNT,         SnmpDefs.kOID_8K_270X390_SIMPLEX_UNIT,            SnmpDefs.kOID_8K_270X390_COLOR_DUPLEX_COUNT,         SnmpDefs.kOID_8K_270X390_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_16K_195X270_34, SnmpDefs.kOID_16K_195X270_COLOR_TOTAL_CHARGE,        SnmpDefs.kOID_16K_195X270_COLOR_SIMPLEX_COUNT,        SnmpDefs.kOID_16K_195X270_SIMPLEX_UNIT,           SnmpDefs.kOID_16K_195X270_COLOR_DUPLEX_COUNT,        SnmpDefs.kOID_16K_195X270_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_8K_260X368_35, SnmpDefs.kOID_8K_260X368_COLOR_TOTAL_CHARGE,         SnmpDefs.kOID_8K_260X368_COLOR_SIMPLEX_COUNT,         SnmpDefs.kOID_8K_260X368_SIMPLEX_UNIT,            SnmpDefs.kOID_8K_260X368_COLOR_DUPLEX_COUNT,         SnmpDefs.kOID_8K_260X368_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_RA4_36,        SnmpDefs.kOID_RA4_COLOR_TOTAL_CHARGE,                SnmpDefs.kOID_RA4_COLOR_SIMPLEX_COUNT,                SnmpDefs.kOID_RA4_SIMPLEX_UNIT,                   SnmpDefs.kOID_RA4_COLOR_DUPLEX_COUNT,                SnmpDefs.kOID_RA4_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_SRA4_37,       SnmpDefs.kOID_SRA4_COLOR_TOTAL_CHARGE,               SnmpDefs.kOID_SRA4_COLOR_SIMPLEX_COUNT,               SnmpDefs.kOID_SRA4_SIMPLEX_UNIT,                  SnmpDefs.kOID_SRA4_COLOR_DUPLEX_COUNT,               SnmpDefs.kOID_SRA4_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_ISO_SRA3_38,   SnmpDefs.kOID_ISO_SRA3_COLOR_TOTAL_CHARGE,           SnmpDefs.kOID_ISO_SRA3_COLOR_SIMPLEX_COUNT,           SnmpDefs.kOID_ISO_SRA3_SIMPLEX_UNIT,              SnmpDefs.kOID_ISO_SRA3_COLOR_DUPLEX_COUNT,           SnmpDefs.kOID_ISO_SRA3_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_ISORA3_39,     SnmpDefs.kOID_ISORA3_COLOR_TOTAL_CHARGE,             SnmpDefs.kOID_ISORA3_COLOR_SIMPLEX_COUNT,             SnmpDefs.kOID_ISORA3_SIMPLEX_UNIT,                SnmpDefs.kOID_ISORA3_COLOR_DUPLEX_COUNT,             SnmpDefs.kOID_ISORA3_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_JISB6_44,      SnmpDefs.kOID_JISB6_COLOR_TOTAL_CHARGE,              SnmpDefs.kOID_JISB6_COLOR_SIMPLEX_COUNT,              SnmpDefs.kOID_JISB6_SIMPLEX_UNIT,                 SnmpDefs.kOID_JISB6_COLOR_DUPLEX_COUNT,              SnmpDefs.kOID_JISB6_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_JISB5_45,      SnmpDefs.kOID_JISB5_COLOR_TOTAL_CHARGE,              SnmpDefs.kOID_JISB5_COLOR_SIMPLEX_COUNT,              SnmpDefs.kOID_JISB5_SIMPLEX_UNIT,                 SnmpDefs.kOID_JISB5_COLOR_DUPLEX_COUNT,              SnmpDefs.kOID_JISB5_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_JISB4_46,      SnmpDefs.kOID_JISB4_COLOR_TOTAL_CHARGE,              SnmpDefs.kOID_JISB4_COLOR_SIMPLEX_COUNT,              SnmpDefs.kOID_JISB4_SIMPLEX_UNIT,                 SnmpDefs.kOID_JISB4_COLOR_DUPLEX_COUNT,              SnmpDefs.kOID_JISB4_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_ISOB5_65,      SnmpDefs.kOID_ISOB5_COLOR_TOTAL_CHARGE,              SnmpDefs.kOID_ISOB5_COLOR_SIMPLEX_COUNT,              SnmpDefs.kOID_ISOB5_SIMPLEX_UNIT,                 null,                                                null},
				new[] {ApplianceDefs.kATTR_JPOSTS_71,     SnmpDefs.kOID_JPOSTS_COLOR_TOTAL_CHARGE,             SnmpDefs.kOID_JPOSTS_COLOR_SIMPLEX_COUNT,             SnmpDefs.kOID_JPOSTS_SIMPLEX_UNIT,                null,                                                null},
				new[] {ApplianceDefs.kATTR_JPOSTD_72,     SnmpDefs.kOID_JPOSTD_COLOR_TOTAL_CHARGE,             SnmpDefs.kOID_JPOSTD_COLOR_SIMPLEX_COUNT,             SnmpDefs.kOID_JPOSTD_SIMPLEX_UNIT,                null,                                                null},
				new[] {ApplianceDefs.kATTR_4X6_74,        SnmpDefs.kOID_4X6_COLOR_TOTAL_CHARGE,                SnmpDefs.kOID_4X6_COLOR_SIMPLEX_COUNT,                SnmpDefs.kOID_4X6_SIMPLEX_UNIT,                   SnmpDefs.kOID_4X6_COLOR_DUPLEX_COUNT,                SnmpDefs.kOID_4X6_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_5X8_75,        SnmpDefs.kOID_5X8_COLOR_TOTAL_CHARGE,                SnmpDefs.kOID_5X8_COLOR_SIMPLEX_COUNT,                SnmpDefs.kOID_5X8_SIMPLEX_UNIT,                   SnmpDefs.kOID_5X8_COLOR_DUPLEX_COUNT,                SnmpDefs.kOID_5X8_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_3X5_78,        SnmpDefs.kOID_3X5_COLOR_TOTAL_CHARGE,                SnmpDefs.kOID_3X5_COLOR_SIMPLEX_COUNT,                SnmpDefs.kOID_3X5_SIMPLEX_UNIT,                   SnmpDefs.kOID_3X5_COLOR_DUPLEX_COUNT,                SnmpDefs.kOID_3X5_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_MONARCH_80,    SnmpDefs.kOID_MONARCH_COLOR_TOTAL_CHARGE,            SnmpDefs.kOID_MONARCH_COLOR_SIMPLEX_COUNT,            SnmpDefs.kOID_MONARCH_SIMPLEX_UNIT,               null,                                                null},
				new[] {ApplianceDefs.kATTR_COM10_81,      SnmpDefs.kOID_COM10_COLOR_TOTAL_CHARGE,              SnmpDefs.kOID_COM10_COLOR_SIMPLEX_COUNT,              SnmpDefs.kOID_COM10_SIMPLEX_UNIT,                 null,                                                null},
				new[] {ApplianceDefs.kATTR_16K_184X260_89, SnmpDefs.kOID_16K_184X260_COLOR_TOTAL_CHARGE,        SnmpDefs.kOID_16K_184X260_COLOR_SIMPLEX_COUNT,        SnmpDefs.kOID_16K_184X260_SIMPLEX_UNIT,           SnmpDefs.kOID_16K_184X260_COLOR_DUPLEX_COUNT,        SnmpDefs.kOID_16K_184X260_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_INTDL_90,      SnmpDefs.kOID_INTDL_COLOR_TOTAL_CHARGE,              SnmpDefs.kOID_INTDL_COLOR_SIMPLEX_COUNT,              SnmpDefs.kOID_INTDL_SIMPLEX_UNIT,                 null,                                                null},
				new[] {ApplianceDefs.kATTR_INTC5_91,      SnmpDefs.kOID_INTC5_COLOR_TOTAL_CHARGE,              SnmpDefs.kOID_INTC5_COLOR_SIMPLEX_COUNT,              SnmpDefs.kOID_INTC5_SIMPLEX_UNIT,                 null,                                                null},
				new[] {ApplianceDefs.kATTR_INTC6_92,      SnmpDefs.kOID_INTC6_COLOR_TOTAL_CHARGE,              SnmpDefs.kOID_INTC6_COLOR_SIMPLEX_COUNT,              SnmpDefs.kOID_INTC6_SIMPLEX_UNIT,                 null,                                                null},
				new[] {ApplianceDefs.kATTR_INTB5_100,     SnmpDefs.kOID_INTB5_COLOR_TOTAL_CHARGE,              SnmpDefs.kOID_INTB5_COLOR_SIMPLEX_COUNT,              SnmpDefs.kOID_INTB5_SIMPLEX_UNIT,                 null,                                                null},
				new[] {ApplianceDefs.kATTR_CUSTOM_101,    SnmpDefs.kOID_CUSTOM_COLOR_TOTAL_CHARGE,             SnmpDefs.kOID_CUSTOM_COLOR_SIMPLEX_COUNT,             SnmpDefs.kOID_CUSTOM_SIMPLEX_UNIT,                SnmpDefs.kOID_CUSTOM_COLOR_DUPLEX_COUNT,             SnmpDefs.kOID_CUSTOM_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_ENV9_102,      SnmpDefs.kOID_ENV9_COLOR_TOTAL_CHARGE,               SnmpDefs.kOID_ENV9_COLOR_SIMPLEX_COUNT,               SnmpDefs.kOID_ENV9_SIMPLEX_UNIT,                  null,                                                null},
				new[] {ApplianceDefs.kATTR_PHOTO10X15_118, null,                                               SnmpDefs.kOID_PHOTO_10X15_COLOR_SIMPLEX_COUNT,        SnmpDefs.kOID_PHOTO_10X15_SIMPLEX_UNIT,              null,                                                null},
				new[] {ApplianceDefs.kATTR_TABLOID_EXTRA_120, SnmpDefs.kOID_TABLOID_EXTRA_COLOR_TOTAL_CHARGE,  SnmpDefs.kOID_TABLOID_EXTRA_COLOR_SIMPLEX_COUNT,  SnmpDefs.kOID_TABLOID_EXTRA_SIMPLEX_UNIT,             SnmpDefs.kOID_TABLOID_EXTRA_COLOR_DUPLEX_COUNT,  SnmpDefs.kOID_TABLOID_EXTRA_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_5X7_122,       SnmpDefs.kOID_5X7_COLOR_TOTAL_CHARGE,                SnmpDefs.kOID_5X7_COLOR_SIMPLEX_COUNT,                SnmpDefs.kOID_5X7_SIMPLEX_UNIT,                   SnmpDefs.kOID_5X7_COLOR_DUPLEX_COUNT,                SnmpDefs.kOID_5X7_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_LETTER_R_258,  SnmpDefs.kOID_LETTER_R_COLOR_TOTAL_CHARGE,           SnmpDefs.kOID_LETTER_R_COLOR_SIMPLEX_COUNT,           SnmpDefs.kOID_LETTER_R_SIMPLEX_UNIT,              SnmpDefs.kOID_LETTER_R_COLOR_DUPLEX_COUNT,           SnmpDefs.kOID_LETTER_R_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_A4_R_282,      SnmpDefs.kOID_A4_R_COLOR_TOTAL_CHARGE,               SnmpDefs.kOID_A4_R_COLOR_SIMPLEX_COUNT,               SnmpDefs.kOID_A4_R_SIMPLEX_UNIT,                  SnmpDefs.kOID_A4_R_COLOR_DUPLEX_COUNT,               SnmpDefs.kOID_A4_R_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_UNKNOWN_32767, SnmpDefs.kOID_UNKNOWN_COLOR_TOTAL_CHARGE,            null,                                                 null,                                              null,                                                null}
			};

			/// <summary>
			/// Two columns only: the attribute and the combined total-charge OID.
			/// BuildPaperSizeArray must therefore be given a dimension of at most 2 for this table,
			/// or its copy loop indexes past the end of a row. kATTR_PHOTO10X15_118 has no row
			/// here, so selecting it yields an all-null row.
			/// </summary>
			protected internal string[][] CombinedTotalPaperSizeOids =
			{
				new[] {ApplianceDefs.kATTR_EXEC_1, SnmpDefs.kOID_EXEC_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_LETTER_2, SnmpDefs.kOID_LETTER_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_LEGAL_3, SnmpDefs.kOID_LEGAL_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_85X13_10, SnmpDefs.kOID_85X13_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_11X17_11, SnmpDefs.kOID_11X17_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_55X85_15, SnmpDefs.kOID_55X85_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_16K_17,   SnmpDefs.kOID_16K_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_JEXEC_18, SnmpDefs.kOID_JEXEC_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_8K_19,    SnmpDefs.kOID_8K_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_A6_24,    SnmpDefs.kOID_A6_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_A5_25,    SnmpDefs.kOID_A5_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_A4_26,    SnmpDefs.kOID_A4_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_A3_27,    SnmpDefs.kOID_A3_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_8K_270X390_33,  SnmpDefs.kOID_8K_270X390_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_16K_195X270_34, SnmpDefs.kOID_16K_195X270_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_8K_260X368_35,  SnmpDefs.kOID_8K_260X368_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_RA4_36,         SnmpDefs.kOID_RA4_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_SRA4_37,        SnmpDefs.kOID_SRA4_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_ISO_SRA3_38,    SnmpDefs.kOID_ISO_SRA3_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_ISORA3_39,      SnmpDefs.kOID_ISORA3_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_JISB6_44,       SnmpDefs.kOID_JISB6_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_JISB5_45,       SnmpDefs.kOID_JISB5_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_JISB4_46,       SnmpDefs.kOID_JISB4_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_ISOB5_65,       SnmpDefs.kOID_ISOB5_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_JPOSTS_71,      SnmpDefs.kOID_JPOSTS_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_JPOSTD_72,      SnmpDefs.kOID_JPOSTD_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_4X6_74,         SnmpDefs.kOID_4X6_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_5X8_75,         SnmpDefs.kOID_5X8_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_3X5_78,         SnmpDefs.kOID_3X5_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_MONARCH_80,     SnmpDefs.kOID_MONARCH_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_COM10_81,       SnmpDefs.kOID_COM10_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_16K_184X260_89, SnmpDefs.kOID_16K_184X260_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_INTDL_90,       SnmpDefs.kOID_INTDL_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_INTC5_91,       SnmpDefs.kOID_INTC5_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_INTC6_92,       SnmpDefs.kOID_INTC6_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_INTB5_100,      SnmpDefs.kOID_INTB5_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_CUSTOM_101,     SnmpDefs.kOID_CUSTOM_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_ENV9_102,       SnmpDefs.kOID_ENV9_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_TABLOID_EXTRA_120,  SnmpDefs.kOID_TABLOID_EXTRA_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_5X7_122,        SnmpDefs.kOID_5X7_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_LETTER_R_258,   SnmpDefs.kOID_LETTER_R_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_A4_R_282,       SnmpDefs.kOID_A4_R_COMBINED_TOTAL_CHARGE},
				new[] {ApplianceDefs.kATTR_UNKNOWN_32767,  SnmpDefs.kOID_UNKNOWN_COMBINED_TOTAL_CHARGE}
			};

		/// <summary>
		/// Same six-column layout, but it covers fewer sizes than the mono table; for example it
		/// has no kATTR_A6_24, kATTR_JEXEC_18, kATTR_ENV9_102 or kATTR_LETTER_R_258 rows.
		/// BuildPaperSizeArray returns an all-null row for any supported size missing here. The
		/// last row is the unknown size and holds only a total-charge OID.
		/// </summary>
		protected internal string[][] ColorProfPaperSizeOids =
			{
				new[] {ApplianceDefs.kATTR_EXEC_1, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_EXEC,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_EXEC, SnmpDefs.kOID_EXEC_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_EXEC, SnmpDefs.kOID_EXEC_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_LETTER_2, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_LETTER,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_LETTER, SnmpDefs.kOID_LETTER_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_LETTER, SnmpDefs.kOID_LETTER_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_LEGAL_3, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_LEGAL,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_LEGAL, SnmpDefs.kOID_LEGAL_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_LEGAL, SnmpDefs.kOID_LEGAL_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_85X13_10, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_85X13,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_85X13, SnmpDefs.kOID_85X13_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_85X13, SnmpDefs.kOID_85X13_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_11X17_11, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_11X17,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_11X17, SnmpDefs.kOID_11X17_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_11X17, SnmpDefs.kOID_11X17_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_55X85_15, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_55X85,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_55X85, SnmpDefs.kOID_55X85_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_55X85, SnmpDefs.kOID_55X85_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_16K_17, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_16K,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_16K, SnmpDefs.kOID_16K_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_16K, SnmpDefs.kOID_16K_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_8K_19, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_8K,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_8K, SnmpDefs.kOID_8K_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_8K, SnmpDefs.kOID_8K_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_A5_25, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_A5,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_A5, SnmpDefs.kOID_A5_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_A5, SnmpDefs.kOID_A5_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_A4_26, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_A4,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_A4, SnmpDefs.kOID_A4_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_A4, SnmpDefs.kOID_A4_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_A3_27, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_A3,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_A3, SnmpDefs.kOID_A3_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_A3, SnmpDefs.kOID_A3_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_8K_270X390_33, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_8K_270X390,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_8K_270X390, SnmpDefs.kOID_8K_270X390_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_8K_270X390, SnmpDefs.kOID_8K_270X390_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_16K_195X270_34, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_16K_195X270,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_16K_195X270, SnmpDefs.kOID_16K_195X270_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_16K_195X270, SnmpDefs.kOID_16K_195X270_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_8K_260X368_35, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_8K_260X368,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_8K_260X368, SnmpDefs.kOID_8K_260X368_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_8K_260X368, SnmpDefs.kOID_8K_260X368_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_RA4_36, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_RA4,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_RA4, SnmpDefs.kOID_RA4_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_RA4, SnmpDefs.kOID_RA4_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_SRA4_37, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_SRA4,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_SRA4, SnmpDefs.kOID_SRA4_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_SRA4, SnmpDefs.kOID_SRA4_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_ISORA3_39, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ISORA3,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ISORA3, SnmpDefs.kOID_ISORA3_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ISORA3, SnmpDefs.kOID_ISORA3_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_JISB6_44, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_JISB6,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_JISB6, SnmpDefs.kOID_JISB6_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_JISB6, SnmpDefs.kOID_JISB6_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_JISB5_45, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_JISB5,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_JISB5, SnmpDefs.kOID_JISB5_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_JISB5, SnmpDefs.kOID_JISB5_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_JISB4_46, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_JISB4,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_JISB4, SnmpDefs.kOID_JISB4_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_JISB4, SnmpDefs.kOID_JISB4_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_4X6_74, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_4X6,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_4X6, SnmpDefs.kOID_4X6_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_4X6, SnmpDefs.kOID_4X6_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_5X8_75, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_5X8,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_5X8, SnmpDefs.kOID_5X8_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_5X8, SnmpDefs.kOID_5X8_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_16K_184X260_89, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_16K_184X260,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_16K_184X260, SnmpDefs.kOID_16K_184X260_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_16K_184X260, SnmpDefs.kOID_16K_184X260_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_CUSTOM_101, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_CUSTOM,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_CUSTOM, SnmpDefs.kOID_CUSTOM_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_CUSTOM, SnmpDefs.kOID_CUSTOM_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_TABLOID_EXTRA_120, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_TABLOID,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_TABLOID, SnmpDefs.kOID_TABLOID_EXTRA_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_TABLOID, SnmpDefs.kOID_TABLOID_EXTRA_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_5X7_122, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_5X7,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_5X7, SnmpDefs.kOID_5X7_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_5X7, SnmpDefs.kOID_5X7_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_UNKNOWN_32767, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_UNKNOWN,
					null, null, null, null}
			};

			/// <summary>
			/// Lists the same sizes as ColorProfPaperSizeOids, in the same order, using the accent
			/// meter OIDs in columns 1, 2 and 4 and the shared unit OIDs in columns 3 and 5.
			/// </summary>
			protected internal string[][] ColorProfAccentPaperSizeOids =
			{
				new[] {ApplianceDefs.kATTR_EXEC_1, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_EXEC,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_EXEC, SnmpDefs.kOID_EXEC_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_EXEC, SnmpDefs.kOID_EXEC_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_LETTER_2, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_LETTER,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_LETTER, SnmpDefs.kOID_LETTER_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_LETTER, SnmpDefs.kOID_LETTER_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_LEGAL_3, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_LEGAL,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_LEGAL, SnmpDefs.kOID_LEGAL_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_LEGAL, SnmpDefs.kOID_LEGAL_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_85X13_10, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_85X13,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_85X13, SnmpDefs.kOID_85X13_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_85X13, SnmpDefs.kOID_85X13_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_11X17_11, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_11X17,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_11X17, SnmpDefs.kOID_11X17_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_11X17, SnmpDefs.kOID_11X17_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_55X85_15, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_55X85,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_55X85, SnmpDefs.kOID_55X85_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_55X85, SnmpDefs.kOID_55X85_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_16K_17, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_16K,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_16K, SnmpDefs.kOID_16K_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_16K, SnmpDefs.kOID_16K_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_8K_19, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_8K,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_8K, SnmpDefs.kOID_8K_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_8K, SnmpDefs.kOID_8K_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_A5_25, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_A5,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_A5, SnmpDefs.kOID_A5_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_A5, SnmpDefs.kOID_A5_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_A4_26, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_A4,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_A4, SnmpDefs.kOID_A4_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_A4, SnmpDefs.kOID_A4_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_A3_27, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_A3,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_A3, SnmpDefs.kOID_A3_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_A3, SnmpDefs.kOID_A3_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_8K_270X390_33, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_8K_270X390,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_8K_270X390, SnmpDefs.kOID_8K_270X390_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_8K_270X390, SnmpDefs.kOID_8K_270X390_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_16K_195X270_34, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_16K_195X270,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_16K_195X270, SnmpDefs.kOID_16K_195X270_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_16K_195X270, SnmpDefs.kOID_16K_195X270_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_8K_260X368_35, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_8K_260X368,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_8K_260X368, SnmpDefs.kOID_8K_260X368_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_8K_260X368, SnmpDefs.kOID_8K_260X368_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_RA4_36, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_RA4,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_RA4, SnmpDefs.kOID_RA4_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_RA4, SnmpDefs.kOID_RA4_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_SRA4_37, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_SRA4,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_SRA4, SnmpDefs.kOID_SRA4_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_SRA4, SnmpDefs.kOID_SRA4_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_ISORA3_39, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_ISORA3,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_ISORA3, SnmpDefs.kOID_ISORA3_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_ISORA3, SnmpDefs.kOID_ISORA3_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_JISB6_44, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_JISB6,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_JISB6, SnmpDefs.kOID_JISB6_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_JISB6, SnmpDefs.kOID_JISB6_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_JISB5_45, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_JISB5,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_JISB5, SnmpDefs.kOID_JISB5_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_JISB5, SnmpDefs.kOID_JISB5_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_JISB4_46, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_JISB4,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_JISB4, SnmpDefs.kOID_JISB4_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_JISB4, SnmpDefs.kOID_JISB4_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_4X6_74, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_4X6,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_4X6, SnmpDefs.kOID_4X6_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_4X6, SnmpDefs.kOID_4X6_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_5X8_75, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_5X8,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_5X8, SnmpDefs.kOID_5X8_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_5X8, SnmpDefs.kOID_5X8_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_16K_184X260_89, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_16K_184X260,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_16K_184X260, SnmpDefs.kOID_16K_184X260_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_16K_184X260, SnmpDefs.kOID_16K_184X260_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_CUSTOM_101, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_CUSTOM,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_CUSTOM, SnmpDefs.kOID_CUSTOM_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_CUSTOM, SnmpDefs.kOID_CUSTOM_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_TABLOID_EXTRA_120, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_TABLOID,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_TABLOID, SnmpDefs.kOID_TABLOID_EXTRA_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_TABLOID, SnmpDefs.kOID_TABLOID_EXTRA_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_5X7_122, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_5X7,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_5X7, SnmpDefs.kOID_5X7_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_5X7, SnmpDefs.kOID_5X7_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_UNKNOWN_32767, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_UNKNOWN,
					null, null, null, null}
			};

			/// <summary>
			/// Same size list and column layout as the ColorProf table, using the ColorGen meter
			/// OIDs for total, simplex count and duplex count.
			/// </summary>
			protected internal string[][] ColorGenPaperSizeOids =
			{
				new[] {ApplianceDefs.kATTR_EXEC_1, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_EXEC, 
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_EXEC, SnmpDefs.kOID_EXEC_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_EXEC, SnmpDefs.kOID_EXEC_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_LETTER_2, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_LETTER, 
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_LETTER, SnmpDefs.kOID_LETTER_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_LETTER, SnmpDefs.kOID_LETTER_DUPLEX_UNIT}, 
				new[] {ApplianceDefs.kATTR_LEGAL_3, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_LEGAL, 
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_LEGAL, SnmpDefs.kOID_LEGAL_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_LEGAL, SnmpDefs.kOID_LEGAL_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_85X13_10, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_85X13, 
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_85X13, SnmpDefs.kOID_85X13_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_85X13, SnmpDefs.kOID_85X13_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_11X17_11, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_11X17, 
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_11X17, SnmpDefs.kOID_11X17_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_11X17, SnmpDefs.kOID_11X17_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_55X85_15, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_55X85, 
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_55X85, SnmpDefs.kOID_55X85_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_55X85, SnmpDefs.kOID_55X85_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_16K_17, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_16K, 
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_16K, SnmpDefs.kOID_16K_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_16K, SnmpDefs.kOID_16K_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_8K_19, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_8K, 
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_8K, SnmpDefs.kOID_8K_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_8K, SnmpDefs.kOID_8K_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_A5_25, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_A5, 
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_A5, SnmpDefs.kOID_A5_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_A5, SnmpDefs.kOID_A5_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_A4_26, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_A4, 
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_A4, SnmpDefs.kOID_A4_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_A4, SnmpDefs.kOID_A4_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_A3_27, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_A3, 
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_A3, SnmpDefs.kOID_A3_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_A3, SnmpDefs.kOID_A3_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_8K_270X390_33, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_8K_270X390, 
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_8K_270X390, SnmpDefs.kOID_8K_270X390_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_8K_270X390, SnmpDefs.kOID_8K_270X390_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_16K_195X270_34, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_16K_195X270, 
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_16K_195X270, SnmpDefs.kOID_16K_195X270_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_16K_195X270, SnmpDefs.kOID_16K_195X270_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_8K_260X368_35, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_8K_260X368, 
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_8K_260X368, SnmpDefs.kOID_8K_260X368_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_8K_260X368, SnmpDefs.kOID_8K_260X368_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_RA4_36, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_RA4, 
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_RA4, SnmpDefs.kOID_RA4_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_RA4, SnmpDefs.kOID_RA4_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_SRA4_37, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_SRA4, 
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_SRA4, SnmpDefs.kOID_SRA4_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_SRA4, SnmpDefs.kOID_SRA4_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_ISORA3_39, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ISORA3, 
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ISORA3, SnmpDefs.kOID_ISORA3_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ISORA3, SnmpDefs.kOID_ISORA3_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_JISB6_44, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_JISB6, 
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_JISB6, SnmpDefs.kOID_JISB6_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_JISB6, SnmpDefs.kOID_JISB6_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_JISB5_45, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_JISB5, 
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_JISB5, SnmpDefs.kOID_JISB5_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_JISB5, SnmpDefs.kOID_JISB5_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_JISB4_46, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_JISB4, 
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_JISB4, SnmpDefs.kOID_JISB4_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_JISB4, SnmpDefs.kOID_JISB4_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_4X6_74, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_4X6, 
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_4X6, SnmpDefs.kOID_4X6_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_4X6, SnmpDefs.kOID_4X6_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_5X8_75, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_5X8, 
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_5X8, SnmpDefs.kOID_5X8_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_5X8, SnmpDefs.kOID_5X8_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_16K_184X260_89, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_16K_184X260, 
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_16K_184X260, SnmpDefs.kOID_16K_184X260_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_16K_184X260, SnmpDefs.kOID_16K_184X260_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_CUSTOM_101, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_CUSTOM, 
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_CUSTOM, SnmpDefs.kOID_CUSTOM_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_CUSTOM, SnmpDefs.kOID_CUSTOM_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_TABLOID_EXTRA_120, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_TABLOID, 
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_TABLOID, SnmpDefs.kOID_TABLOID_EXTRA_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_TABLOID, SnmpDefs.kOID_TABLOID_EXTRA_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_5X7_122, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_5X7, 
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_5X7, SnmpDefs.kOID_5X7_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_5X7, SnmpDefs.kOID_5X7_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_UNKNOWN_32767, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_UNKNOWN, 
					null, null, null, null}
			};

			/// <summary>
			/// Parallels ColorGenPaperSizeOids row for row with the accent meter OIDs. It also ends
			/// with an unknown-size row that holds only a total-charge OID.
			/// </summary>
			protected internal string[][] ColorGenAccentPaperSizeOids =
			{
				new[] {ApplianceDefs.kATTR_EXEC_1, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_EXEC,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_EXEC, SnmpDefs.kOID_EXEC_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_EXEC, SnmpDefs.kOID_EXEC_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_LETTER_2, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_LETTER,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_LETTER, SnmpDefs.kOID_LETTER_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_LETTER, SnmpDefs.kOID_LETTER_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_LEGAL_3, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_LEGAL,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_LEGAL, SnmpDefs.kOID_LEGAL_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_LEGAL, SnmpDefs.kOID_LEGAL_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_85X13_10, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_85X13,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_85X13, SnmpDefs.kOID_85X13_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_85X13, SnmpDefs.kOID_85X13_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_11X17_11, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_11X17,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_11X17, SnmpDefs.kOID_11X17_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_11X17, SnmpDefs.kOID_11X17_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_55X85_15, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_55X85,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_55X85, SnmpDefs.kOID_55X85_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_55X85, SnmpDefs.kOID_55X85_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_16K_17, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_16K,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_16K, SnmpDefs.kOID_16K_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_16K, SnmpDefs.kOID_16K_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_8K_19, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_8K,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_8K, SnmpDefs.kOID_8K_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_8K, SnmpDefs.kOID_8K_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_A5_25, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_A5,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_A5, SnmpDefs.kOID_A5_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_A5, SnmpDefs.kOID_A5_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_A4_26, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_A4,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_A4, SnmpDefs.kOID_A4_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_A4, SnmpDefs.kOID_A4_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_A3_27, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_A3,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_A3, SnmpDefs.kOID_A3_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_A3, SnmpDefs.kOID_A3_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_8K_270X390_33, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_8K_270X390,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_8K_270X390, SnmpDefs.kOID_8K_270X390_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_8K_270X390, SnmpDefs.kOID_8K_270X390_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_16K_195X270_34, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_16K_195X270,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_16K_195X270, SnmpDefs.kOID_16K_195X270_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_16K_195X270, SnmpDefs.kOID_16K_195X270_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_8K_260X368_35, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_8K_260X368,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_8K_260X368, SnmpDefs.kOID_8K_260X368_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_8K_260X368, SnmpDefs.kOID_8K_260X368_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_RA4_36, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_RA4,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_RA4, SnmpDefs.kOID_RA4_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_RA4, SnmpDefs.kOID_RA4_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_SRA4_37, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_SRA4,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_SRA4, SnmpDefs.kOID_SRA4_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_SRA4, SnmpDefs.kOID_SRA4_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_ISORA3_39, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_ISORA3,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_ISORA3, SnmpDefs.kOID_ISORA3_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_ISORA3, SnmpDefs.kOID_ISORA3_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_JISB6_44, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_JISB6,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_JISB6, SnmpDefs.kOID_JISB6_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_JISB6, SnmpDefs.kOID_JISB6_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_JISB5_45, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_JISB5,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_JISB5, SnmpDefs.kOID_JISB5_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_JISB5, SnmpDefs.kOID_JISB5_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_JISB4_46, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_JISB4,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_JISB4, SnmpDefs.kOID_JISB4_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_JISB4, SnmpDefs.kOID_JISB4_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_4X6_74, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_4X6,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_4X6, SnmpDefs.kOID_4X6_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_4X6, SnmpDefs.kOID_4X6_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_5X8_75, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_5X8,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_5X8, SnmpDefs.kOID_5X8_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_5X8, SnmpDefs.kOID_5X8_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_16K_184X260_89, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_16K_184X260,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_16K_184X260, SnmpDefs.kOID_16K_184X260_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_16K_184X260, SnmpDefs.kOID_16K_184X260_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_CUSTOM_101, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_CUSTOM,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_CUSTOM, SnmpDefs.kOID_CUSTOM_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_CUSTOM, SnmpDefs.kOID_CUSTOM_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_TABLOID_EXTRA_120, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_TABLOID,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_TABLOID, SnmpDefs.kOID_TABLOID_EXTRA_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_TABLOID, SnmpDefs.kOID_TABLOID_EXTRA_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_5X7_122, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_5X7,
					SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_5X7, SnmpDefs.kOID_5X7_SIMPLEX_UNIT,
					SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_5X7, SnmpDefs.kOID_5X7_DUPLEX_UNIT},
				new[] {ApplianceDefs.kATTR_UNKNOWN_32767, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_UNKNOWN,
					null, null, null, null}
			};

				/// <summary>
				/// Column indexes into the six-column tables above; column 0, the attribute, is
				/// KPaperAttr. Changing any of these values without reordering every table would
				/// make readers query the wrong OID for a column.
				/// </summary>
				protected internal int KPaperTotalCharge = 1;
				protected internal int KPaperSimplexCount = 2;
				protected internal int KPaperSimplexUnit = 3;
				protected internal int KPaperDuplexCount = 4;
				protected internal int KPaperDuplexUnit = 5;

				/// <summary>
				/// Uses a different column order from the other tables: 0 attribute, 1 simplex
				/// unit, 2 simplex count, 3 duplex count, as named by the KCombo* indexes. It has
				/// no total-charge column and no unknown-size row, and it lists a smaller set of
				/// sizes. Every row holds non-null OIDs in all four columns.
				/// </summary>
				protected internal string[][] PrintedMediaCombinedCountOids =
			{
				new[] {ApplianceDefs.kATTR_EXEC_1,SnmpDefs.kOID_EXEC_SIMPLEX_UNIT,      SnmpDefs.kOID_EXEC_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,      SnmpDefs.kOID_EXEC_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT},
				new[] {ApplianceDefs.kATTR_LETTER_2,SnmpDefs.kOID_LETTER_SIMPLEX_UNIT,    SnmpDefs.kOID_LETTER_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,    SnmpDefs.kOID_LETTER_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT},
				new[] {ApplianceDefs.kATTR_LEGAL_3,SnmpDefs.kOID_LEGAL_SIMPLEX_UNIT,      SnmpDefs.kOID_LEGAL_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,     SnmpDefs.kOID_LEGAL_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT},
				new[] {ApplianceDefs.kATTR_85X13_10,SnmpDefs.kOID_85X13_SIMPLEX_UNIT,    SnmpDefs.kOID_85X13_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,     SnmpDefs.kOID_85X13_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT},
				new[] {ApplianceDefs.kATTR_55X85_15,SnmpDefs.kOID_55X85_SIMPLEX_UNIT,      SnmpDefs.kOID_55X85_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,     SnmpDefs.kOID_55X85_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT},  
				new[] {ApplianceDefs.kATTR_16K_17,SnmpDefs.kOID_16K_SIMPLEX_UNIT,        SnmpDefs.kOID_16K_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,       SnmpDefs.kOID_16K_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT},
				new[] {ApplianceDefs.kATTR_A6_24,SnmpDefs.kOID_A6_SIMPLEX_UNIT,          SnmpDefs.kOID_A6_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,        SnmpDefs.kOID_A6_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT},
				new[] {ApplianceDefs.kATTR_A5_25,SnmpDefs.kOID_A5_SIMPLEX_UNIT,          SnmpDefs.kOID_A5_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,        SnmpDefs.kOID_A5_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT},
				new[] {ApplianceDefs.kATTR_A4_26,SnmpDefs.kOID_A4_SIMPLEX_UNIT,          SnmpDefs.kOID_A4_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,        SnmpDefs.kOID_A4_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT},
				new[] {ApplianceDefs.kATTR_16K_195X270_34,SnmpDefs.kOID_16K_195X270_SIMPLEX_UNIT,SnmpDefs.kOID_16K_195X270_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,SnmpDefs.kOID_16K_195X270_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT},
				new[] {ApplianceDefs.kATTR_RA4_36,SnmpDefs.kOID_RA4_SIMPLEX_UNIT,        SnmpDefs.kOID_RA4_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,       SnmpDefs.kOID_RA4_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT},
				new[] {ApplianceDefs.kATTR_JISB6_44,SnmpDefs.kOID_JISB6_SIMPLEX_UNIT,    SnmpDefs.kOID_JISB6_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,     SnmpDefs.kOID_JISB6_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT},
				new[] {ApplianceDefs.kATTR_JISB5_45,SnmpDefs.kOID_JISB5_SIMPLEX_UNIT,    SnmpDefs.kOID_JISB5_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,     SnmpDefs.kOID_JISB5_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT},
				new[] {ApplianceDefs.kATTR_JPOSTS_71,SnmpDefs.kOID_JPOSTS_SIMPLEX_UNIT,  SnmpDefs.kOID_JPOSTS_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,   SnmpDefs.kOID_JPOSTS_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT},
				new[] {ApplianceDefs.kATTR_JPOSTD_72,SnmpDefs.kOID_JPOSTD_SIMPLEX_UNIT,  SnmpDefs.kOID_JPOSTD_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,   SnmpDefs.kOID_JPOSTD_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT},
				new[] {ApplianceDefs.kATTR_4X6_74,SnmpDefs.kOID_4X6_SIMPLEX_UNIT,        SnmpDefs.kOID_4X6_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,       SnmpDefs.kOID_4X6_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT},
				new[] {ApplianceDefs.kATTR_5X8_75,SnmpDefs.kOID_5X8_SIMPLEX_UNIT,        SnmpDefs.kOID_5X8_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,       SnmpDefs.kOID_5X8_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT},
				new[] {ApplianceDefs.kATTR_MONARCH_80,SnmpDefs.kOID_MONARCH_SIMPLEX_UNIT,SnmpDefs.kOID_MONARCH_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,  SnmpDefs.kOID_MONARCH_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT},
				new[] {ApplianceDefs.kATTR_COM10_81,SnmpDefs.kOID_COM10_SIMPLEX_UNIT,    SnmpDefs.kOID_COM10_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,     SnmpDefs.kOID_COM10_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT},
				new[] {ApplianceDefs.kATTR_16K_184X260_89,SnmpDefs.kOID_16K_184X260_SIMPLEX_UNIT,SnmpDefs.kOID_16K_184X260_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,SnmpDefs.kOID_16K_184X260_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT},  
				new[] {ApplianceDefs.kATTR_INTDL_90,SnmpDefs.kOID_INTDL_SIMPLEX_UNIT,    SnmpDefs.kOID_INTDL_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,     SnmpDefs.kOID_INTDL_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT},
				new[] {ApplianceDefs.kATTR_INTC5_91,SnmpDefs.kOID_INTC5_SIMPLEX_UNIT,    SnmpDefs.kOID_INTC5_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,     SnmpDefs.kOID_INTC5_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT},
				new[] {ApplianceDefs.kATTR_INTC6_92,SnmpDefs.kOID_INTC6_SIMPLEX_UNIT,    SnmpDefs.kOID_INTC6_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,     SnmpDefs.kOID_INTC6_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT},
				new[] {ApplianceDefs.kATTR_INTB5_100,SnmpDefs.kOID_INTB5_SIMPLEX_UNIT,   SnmpDefs.kOID_INTB5_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,    SnmpDefs.kOID_INTB5_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT},
				new[] {ApplianceDefs.kATTR_CUSTOM_101,SnmpDefs.kOID_CUSTOM_SIMPLEX_UNIT,  SnmpDefs.kOID_CUSTOM_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,	SnmpDefs.kOID_CUSTOM_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT},
				new[] {ApplianceDefs.kATTR_ENV9_102,SnmpDefs.kOID_ENV9_SIMPLEX_UNIT,      SnmpDefs.kOID_ENV9_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,      SnmpDefs.kOID_ENV9_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT},
				new[] {ApplianceDefs.kATTR_PHOTO10X15_118,SnmpDefs.kOID_PHOTO_10X15_SIMPLEX_UNIT,SnmpDefs.kOID_PHOTO_10X15_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,SnmpDefs.kOID_PHOTO_10X15_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT},
				new[] {ApplianceDefs.kATTR_5X7_122,SnmpDefs.kOID_5X7_SIMPLEX_UNIT,        SnmpDefs.kOID_5X7_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,       SnmpDefs.kOID_5X7_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT}
				};

				/// <summary>
				/// Indexes into PrintedMediaCombinedCountOids only. KComboSimplexUnit is 1 while
				/// KPaperSimplexUnit is 3, so the two index sets cannot be swapped between tables.
				/// </summary>
				protected internal int KComboSimplexUnit = 1;
				protected internal int KComboSimplexCount = 2;
				protected internal int KComboDuplexCount = 3;

		/// <summary>
		/// Public address property, separate from the protected DeviceAddress field that the
		/// queries actually use. The constructor sets it to null.
		/// </summary>
		public DeviceAddress Address
		{
			get; set;
		}

		/// <summary>
		/// Init creates each backing pile, and the piles are replaced only by another Init or by a
		/// subclass. The public getters further down run the matching query hook before returning
		/// one of these piles.
		/// </summary>
		public Pile PageCountsPile
		{
			get;
			protected internal set;
		}
		public Pile TonerInfoPile
		{
			get;
			protected internal set;
		}
		public Pile ConsumablesPile
		{
			get;
			protected internal set;
		}
		public Pile DeviceLogPile
		{
			get;
			protected internal set;
		}
		public Pile EioInfoPile
		{
			get;
			protected internal set;
		}
		/// <summary>
		/// A read of this property creates a manager if none exists, so every Query* helper still
		/// gets a manager after DestroySnmpMgr. The same instance is reused across queries until it
		/// is destroyed.
		/// </summary>
		public virtual SnmpManager SnmpManager
		{
			get
			{
				// CreateSnmpMgr is virtual, so a subclass override decides what manager this
				// property returns.
				CreateSnmpMgr();
				return SnmpMgr;
			}
		}

		/// <summary>
		/// Set true only when the serial number is answered by the first brand OID, and false when
		/// a fallback OID answers. QueryFwVersion reads it to decide whether to try its fallback
		/// OID, so the firmware result can depend on whether GetSerialNumber ran first.
		/// </summary>
		public bool IsHPDevice
		{
			get;
			protected internal set;
		}
		public bool OriginalSnmpGetCnameInvalid
		{
			get;
			protected internal set;
		}
		/// <summary>
		/// Returns one row per entry of supportedPaperSizes, in that order, each holding the first
		/// dimension columns of the first table row whose attribute equals that size. For example,
		/// supported sizes {Letter attr, A4 attr} with the combined table and dimension 2 give
		/// [[Letter attr, its combined OID], [A4 attr, its combined OID]]. If a matched row is
		/// shorter than dimension, the copy throws IndexOutOfRangeException.
		/// </summary>
		internal static string[][] BuildPaperSizeArray(string[] supportedPaperSizes, string[][] paperSizeArray, int dimension)
		{
			int numSizes = supportedPaperSizes.Length;
			string[][] paperSizes = new string[numSizes][];
			// Every row is allocated before matching starts. A size with no matching table row, or
			// a null entry, therefore still gets an array of dimension nulls instead of being
			// dropped, and the result length always equals supportedPaperSizes.Length.
			for (int x = 0; x < numSizes; x++)
			{
				paperSizes[x] = new string[dimension];
			}
			for (int x = 0; x < numSizes; x++)
			{
				string paperSize = supportedPaperSizes[x];
				foreach (string[] row in paperSizeArray)
				{
					// Column 0 is the attribute. Every table in this class has a non-null
					// attribute there, and this Equals call relies on that.
					if (row[0].Equals(paperSize))
					{
						for (int k = 0; k < dimension; k++)
						{
							paperSizes[x][k] = row[k];
						}
						// Stops at the first match, so if a table listed the same size twice, only
						// the earlier row would be copied.
						break;
					}
				}
			}
			return paperSizes;
		}
		/// <summary>
		/// The property resets run before Init, and Init then replaces the five piles with new
		/// instances. Address is not touched by Init, so it stays null after construction.
		/// </summary>
		protected DeviceTemplate(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
		{
			IsHPDevice = false;
			OriginalSnmpGetCnameInvalid = false;
			PageCountsPile = null;
			EioInfoPile = null;
			Address = null;
			DeviceLogPile = null;
			ConsumablesPile = null;
			TonerInfoPile = null;

			Init(credentials, deviceAddress);
		}
		/// <summary>
		/// Public so that an existing object can be re-pointed at new credentials and a new
		/// address. It rebuilds the logger, the piles, the configuration DOM and the query list. It
		/// keeps any existing SnmpManager, because CreateSnmpMgr only creates one when the field is
		/// null.
		/// </summary>
		public void Init(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
		{
			Credentials = credentials;
			DeviceAddress = deviceAddress;

			// Log is static, so re-initialising any single instance replaces the logger that all
			// instances share.
			Log = new ApplianceLogger(typeof(DeviceTemplate));

			CreatePiles();
			CreateSnmpMgr();

			OidsListToQuery = new List<Tuple<SnmpGetOperationType, string>>();
		}

		/// <summary>
		/// Idempotent: a second call leaves the existing manager in place. The SnmpManager property
		/// calls this before every read.
		/// </summary>
		public virtual void CreateSnmpMgr()
		{
			if (SnmpMgr == null)
			{
				SnmpMgr = new SnmpManager();
			}
		}
		/// <summary>
		/// Only drops the reference. The SnmpManager property builds a new manager on its next
		/// read, so queries made after this call still work.
		/// </summary>
		public virtual void DestroySnmpMgr()
		{
			SnmpMgr = null;
		}
		/// <summary>
		/// Called from Init, so every re-initialisation discards the previously collected piles and
		/// the configuration DOM.
		/// </summary>
		private void CreatePiles()
		{
			Configuration = new DOM();
			TonerInfoPile = new Pile();
			ConsumablesPile = new Pile();
			PageCountsPile = new Pile();
			DeviceLogPile = new Pile();
			EioInfoPile = new Pile();
		}
		/// <summary>
		/// Reads the total-page-count OID as an integer and attaches it under the total page count
		/// key, with the page-count source attribute set. The query runs inside the object
		/// initializer, so if it throws, nothing is attached to pageCountsElement and the exception
		/// reaches the caller unchanged. The value is stored as the string the query returned; it
		/// is not parsed here.
		/// </summary>
		protected internal virtual void QueryEnginePageCount(TrackedInfo pageCountsElement)
		{
				TrackedInfo enginePageCountElement = new TrackedInfo
				{
					Value =
						QueryIntegerObject(SnmpDefs.kOID_TOTAL_PAGE_COUNT, "kOID_TOTAL_PAGE_COUNT")
				};
					enginePageCountElement.setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE, ApplianceDefs.kATTR_PAGECOUNT);
					pageCountsElement.setElement(ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, enginePageCountElement);
		}
		/// <summary>
		/// The Do*Queries hooks do nothing in this class. Subclasses override them to fill the
		/// matching pile, and the public getters below call them on every access.
		/// </summary>
		protected internal virtual void DoTonerInfoQueries()
		{
		}
		protected internal virtual void DoConsumableQueries()
		{
		}
		protected internal virtual void DoPageCountQueries()
		{
		}
		protected internal virtual void DoDeviceLogQueries()
		{
		}
		protected internal virtual void DoEioInfoQueries()
		{
		}
		/// <summary>
		/// Runs the toner hook on every read and returns the same pile object each time. Whether
		/// repeated reads add duplicate entries therefore depends on the subclass override.
		/// Exceptions from the hook pass through unchanged.
		/// </summary>
		public virtual Pile TonerInfos
		{
			get
			{
				DoTonerInfoQueries();
				return TonerInfoPile;
			}
		}
		/// <summary>
		/// Same pattern as TonerInfos: the consumables hook runs on every read, and any exception
		/// it throws reaches the caller as-is.
		/// </summary>
		public virtual Pile Consumables
		{
			get
			{
				DoConsumableQueries();
				return ConsumablesPile;
			}
		}
		/// <summary>
		/// Unlike the other pile getters, this one turns DeviceQueryException and
		/// UnsupportedDeviceException from the hook into UsageCollectionException, with the code
		/// and the verbage joined by a space. Any other exception type passes through unchanged,
		/// and the pile is returned only if the hook completes.
		/// </summary>
		public virtual Pile PageCounts
		{
			get
			{
				try
				{
					DoPageCountQueries();
				}
				catch (DeviceQueryException e)
				{
					throw new UsageCollectionException(e.Code + " " + e.Verbage);
				}
				catch (UnsupportedDeviceException e)
				{
					throw new UsageCollectionException(e.Code + " " + e.Verbage);
				}
				return PageCountsPile;
			}
		}
		/// <summary>
		/// Runs the device-log hook on every read and returns the pile the hook filled; hook
		/// exceptions are not wrapped.
		/// </summary>
		public virtual Pile DeviceLog
		{
			get
			{
				DoDeviceLogQueries();
				return DeviceLogPile;
			}
		}
		/// <summary>
		/// Runs the EIO hook on every read and returns the pile the hook filled; hook exceptions
		/// are not wrapped.
		/// </summary>
		public virtual Pile EioInfo
		{
			get
			{
				DoEioInfoQueries();
				return EioInfoPile;
			}
		}
		/// <summary>
		/// Forwards to the three-argument overload with retryUnsupportedOid set to true.
		/// </summary>
		protected internal virtual string QueryFloatObject(string oidToQuery, string debugInfo)
		{
			return QueryFloatObject(oidToQuery, true, debugInfo);
		}
		/// <summary>
		/// Builds a fresh SnmpSetting with the current TimeoutMillis, wraps it in a Core.Query with
		/// return-type code 4, and returns the string from Read. The Numeric OID type is set on the
		/// setting after the query object is created but before Read runs. Exceptions from Read
		/// propagate to the caller.
		/// </summary>
		protected internal virtual string QueryFloatObject(string oidToQuery, bool retryUnsupportedOid, string debugInfo)
		{
			SnmpSetting snmpSetting = CreateSnmpSetting(oidToQuery);

			IQuery query = new Core.Query(SnmpManager, debugInfo, 4, Ex3Port, snmpSetting, Credentials,
			                                  DeviceAddress);
			snmpSetting.Oidtype = SnmpOidType.Numeric;
			return query.Read();
		}
		protected string QueryCounter32Object(string oidToQuery, string debugInfo)
		{
			return QueryCounter32Object(oidToQuery, true, debugInfo);
		}
		/// <summary>
		/// Reads like the integer helper (code 3, Numeric). After a successful Read, it also copies
		/// the query's own timeout into TimeoutMillis, so every later query from this device uses
		/// that value. If Read throws, the timeout is left unchanged.
		/// </summary>
		protected string QueryCounter32Object(string oidToQuery, bool retryUnsupportedOid, string debugInfo)
		{
			SnmpSetting snmpSetting = CreateSnmpSetting(oidToQuery);

			IQuery query = new Core.Query(SnmpManager, debugInfo, 3, Ex3Port, snmpSetting, Credentials,
			                              DeviceAddress);
			snmpSetting.Oidtype = SnmpOidType.Numeric;
			string returnValue = query.Read();

			SetTimeoutMillis(query.GetQueryTimeoutMillis());

			return returnValue;
		}
		protected string QueryIntegerObject(string oidToQuery, string debugInfo)
		{
			return QueryIntegerObject(oidToQuery, true, debugInfo);
		}
		/// <summary>
		/// Returns the value as the string from Read; callers parse it themselves. For example,
		/// queryToner_Ink_Levels calls Int32.Parse on the result, so a non-numeric reply surfaces
		/// there as a FormatException.
		/// </summary>
		protected internal virtual string QueryIntegerObject(string oidToQuery, bool retryUnsupportedOid, string debugInfo)
		{
			SnmpSetting snmpSetting = CreateSnmpSetting(oidToQuery);

			IQuery query = new Core.Query(SnmpManager, debugInfo, 3, Ex3Port, snmpSetting, Credentials,
			                                  DeviceAddress);
			snmpSetting.Oidtype = SnmpOidType.Numeric;
			return query.Read();
		}
		protected internal virtual string QueryStringObject(string oidToQuery, string debugInfo)
		{
			return QueryStringObject(oidToQuery, true, debugInfo);
		}
		/// <summary>
		/// Uses return-type code 6 with the String OID type. The model-name, serial and firmware
		/// lookups also pass 6 for their first OID and 7 for their fallbacks, matching this helper
		/// and QueryAsciiStringObject respectively.
		/// </summary>
		protected internal virtual string QueryStringObject(string oidToQuery, bool retryUnsupportedOid, string debugInfo)
		{
			SnmpSetting snmpSetting = CreateSnmpSetting(oidToQuery);

			IQuery query = new Core.Query(SnmpManager, debugInfo, 6, Ex3Port, snmpSetting, Credentials,
			                                  DeviceAddress);
			snmpSetting.Oidtype = SnmpOidType.String;
			return query.Read();
		}
		/// <summary>
		/// Has no retryUnsupportedOid overload. It uses return-type code 7 with the String OID type
		/// and returns the text from Read.
		/// </summary>
		protected internal virtual string QueryAsciiStringObject(string oidToQuery, string debugInfo)
		{
			SnmpSetting snmpSetting = CreateSnmpSetting(oidToQuery);

			IQuery query = new Core.Query(SnmpManager, debugInfo, 7, Ex3Port, snmpSetting, Credentials,
			                                  DeviceAddress);
			snmpSetting.Oidtype = SnmpOidType.String;
			return query.Read();
		}
		/// <summary>
		/// Sets the String OID type through the two-argument CreateSnmpSetting before the query is
		/// built. It returns raw signed bytes from ReadBytes instead of a string.
		/// </summary>
		protected internal virtual sbyte[] QueryBinaryObject(string oidToQuery, string debugInfo)
		{
			SnmpSetting snmpSetting = CreateSnmpSetting(oidToQuery, SnmpOidType.String);

			return ((IQuery)new Core.Query(SnmpManager, debugInfo, 2, Ex3Port, snmpSetting, Credentials,
			                      DeviceAddress)).ReadBytes();
		}
		/// <summary>
		/// Same setup as QueryBinaryObject, but the bytes come from ReadGetNextBytes instead of
		/// ReadBytes.
		/// </summary>
		protected internal virtual sbyte[] QueryGetNexBinaryObject(string oidToQuery, string debugInfo)
		{
			SnmpSetting snmpSetting = CreateSnmpSetting(oidToQuery, SnmpOidType.String);

			return ((IQuery)new Core.Query(SnmpManager, debugInfo, 2, Ex3Port, snmpSetting, Credentials,
			                      DeviceAddress)).ReadGetNextBytes();

		}
		/// <summary>
		/// Wraps the value in a new TrackedInfo, attaches it to appendTo under key, and returns the
		/// child so the caller can add attributes to it.
		/// </summary>
		protected internal virtual TrackedInfo AddTextInfo(TrackedInfo appendTo, string key, string valueRenamed)
		{
			TrackedInfo t = new TrackedInfo { Value = valueRenamed };
			appendTo.setElement(key, t);
			return t;
		}
		/// <summary>
		/// Creates a detached page-count node tagged with output, marking and media attributes. The
		/// caller must add it to a pile itself, as SumIndividualPaperSizeCounts does with print,
		/// all and the media type.
		/// </summary>
		protected internal virtual TrackedInfo CreatePageCounts(string hardCopyOutputType, string markingType, string mediaType)
		{
			TrackedInfo pageCounts = new TrackedInfo();
			pageCounts.setAttribute(ApplianceDefs.kHARDCOPYOUTPUTTYPE_ATTRIBUTE, hardCopyOutputType);
			pageCounts.setAttribute(ApplianceDefs.kMARKINGTYPE_ATTRIBUTE, markingType);
			pageCounts.setAttribute(ApplianceDefs.kMEDIATYPE_ATTRIBUTE, mediaType);
			return pageCounts;
		}
		/// <summary>
		/// Returns a node whose only content is the verification-supply element set to an empty
		/// string. Callers attach their data to the returned node afterwards.
		/// </summary>
		protected internal virtual TrackedInfo CreateLaserJetOnlineCartidgeVerificationSupplyData()
		{
			TrackedInfo pageCounts = new TrackedInfo();
			pageCounts.setElement("LaserJetOnlineCartridgeVerificationSupplyData", "");
			return pageCounts;
		}
		/// <summary>
		/// Creates a detached toner node keyed by its colour attribute. Level and model data are
		/// added to it later, for example by queryToner_Ink_Levels.
		/// </summary>
		protected internal virtual TrackedInfo CreateTonerInfo(string tonerColor)
		{
			TrackedInfo tonerInfo = new TrackedInfo();
			tonerInfo.setAttribute(ApplianceDefs.kTONERCOLOR_ATTRIBUTE, tonerColor);
			return tonerInfo;
		}
		/// <summary>
		/// Creates a detached consumable node carrying only the maintenance-kit type attribute.
		/// </summary>
		protected internal virtual TrackedInfo CreateConsumable(string maintenanceKitType)
		{
			TrackedInfo consumable = new TrackedInfo();
			consumable.setAttribute(ApplianceDefs.kMAINTENANCE_KIT_TYPE_ATTRIBUTE, maintenanceKitType);
			return consumable;
		}
		protected internal virtual TrackedInfo CreateDeviceLog()
		{
			return new TrackedInfo();
		}
		protected internal virtual TrackedInfo CreateEioInfo()
		{
			return new TrackedInfo();
		}
		//	GET Model Name
		public virtual string GetModelName()
		{
			// Queries only while GotModelName is false. When every brand OID reports unsupported,
			// no setter runs, so ModelName stays empty and the next call queries the device again.
			if (!GotModelName)
			{
				QueryModelName();
			}
			return ModelName;
		}
		/// <summary>
		/// Subclasses can also call this to supply a name without querying. Setting the name marks
		/// it as known, so GetModelName stops querying.
		/// </summary>
		protected internal virtual void SetModelName(string modelName)
		{
			ModelName = modelName;
			GotModelName = true;
		}
		/// <summary>
		/// Tries three brand OIDs in turn, moving to the next one only on
		/// DeviceQueryUnsupportedOidException. Any other query exception propagates at once, and no
		/// later OID is tried. The first OID uses return-type code 6 and the two fallbacks use 7.
		/// </summary>
		private void QueryModelName()
		{
			string modelNumber = string.Empty;
			try
			{
				modelNumber = QueryModelName(SnmpDefs.kOID_HP_MODEL_NAME, 6, "kOID_HP_MODEL_NAME");
				SetModelName(modelNumber);

			}
			catch (DeviceQueryUnsupportedOidException)
			{

				try
				{
					modelNumber = QueryModelName(SnmpDefs.kOID_CANON_MODEL_NAME, 7, "kOID_CANON_MODEL_NAME");
					SetModelName(modelNumber);
				}
				catch (DeviceQueryUnsupportedOidException)
				{

					try
					{
						modelNumber = QueryModelName(SnmpDefs.kOID_SHARP_MODEL_NAME, 7, "kOID_CANON_MODEL_NAME");
						SetModelName(modelNumber);
					}
					catch (DeviceQueryUnsupportedOidException)
					{

					}
					finally
					{
						// This check runs only when the third OID was attempted, whether it
						// answered, was unsupported or threw something else. It maps modelNumber,
						// which is still empty if that OID was unsupported, through
						// DeviceSupportFile. A result of "NotSupported" is raised as
						// EapNetworkTimeoutException, and a throw from this finally block replaces
						// any exception already in flight. A name read from the first or second
						// OID never reaches this check.
						bool isMono, isMFP;
						string mappedName = DeviceSupportFile.Instance.ConvertModelToBucketName(modelNumber, out isMono, out isMFP);
						if (mappedName == "NotSupported")
						{
							throw new EapNetworkTimeoutException("Network Timeout Error");
						}
					}
				}
			}
		}
		/// <summary>
		/// Leaves the OID type on the setting unset and lets the caller choose the return-type
		/// code, unlike the typed Query* helpers.
		/// </summary>
		private string QueryModelName(string brandOid, int queryReturnType, string debugInfo)
		{
			SnmpSetting snmpSetting = CreateSnmpSetting(brandOid);
			return ((IQuery)new Core.Query(SnmpManager, debugInfo, queryReturnType, Ex3Port, snmpSetting, Credentials, DeviceAddress)).Read();
		}
		//	GET Serial Number
		public virtual string GetSerialNumber()
		{
			// Unlike the model-name lookup, a failed serial lookup throws. GotSerialNum then stays
			// false and the exception reaches the caller of this getter.
			if (!GotSerialNum)
			{
				QuerySerialNumber();
			}

			return SerialNum;
		}
		/// <summary>
		/// Also sets GotSerialNum, so a subclass can supply the serial number and skip the device
		/// query.
		/// </summary>
		protected internal virtual void SetSerialNumber(String serialNumber)
		{
			SerialNum = serialNumber;
			GotSerialNum = true;
		}
		/// <summary>
		/// Follows the same three-step fallback as the model name. IsHPDevice is set true only when
		/// the first OID answers and false when either fallback answers. If all three report
		/// unsupported, it throws a new DeviceQueryUnsupportedOidException. Its message is the
		/// ErrorDefs.BuildErrorStr result for the unsupported-serial codes, followed by a space and
		/// the matching definition text.
		/// </summary>
		private void QuerySerialNumber()
		{
			string serialNumber;
			try
			{
				serialNumber = QuerySerialNumber(SnmpDefs.kOID_HP_SERIAL_NUM, 6, "kOID_HP_SERIAL_NUM");
				SetSerialNumber(serialNumber);
				IsHPDevice = true;
			}
			catch (DeviceQueryUnsupportedOidException)
			{
				try
				{
					serialNumber = QuerySerialNumber(SnmpDefs.kOID_CANON_SERIAL_NUM, 7, "kOID_CANON_SERIAL_NUM");
					SetSerialNumber(serialNumber);
					IsHPDevice = false;
				}
				catch (DeviceQueryUnsupportedOidException)
				{
					try
					{
						serialNumber = QuerySerialNumber(SnmpDefs.kOID_SHARP_SERIAL_NUM, 7, "kOID_CANON_SERIAL_NUM");
						SetSerialNumber(serialNumber);
						IsHPDevice = false;
					}
					catch (DeviceQueryUnsupportedOidException)
					{
						throw new DeviceQueryUnsupportedOidException(ErrorDefs.BuildErrorStr("4",
						                                                                     "2",
						                                                                     ApplianceDefs.kMINOR_ERROR_DEVQUERY,
						                                                                     ApplianceDefs.kLOCAL_ERROR_UNSUPPORTED_SERIAL_OID) + " " +
						                                             ApplianceDefs.kLOCAL_ERROR_DEF_UNSUPPORTED_SERIAL_OID);
					}
				}
			}
		}

		/// <summary>
		/// Like the model-name helper, it leaves the OID type unset and takes the return-type code
		/// from the caller.
		/// </summary>
		private string QuerySerialNumber(string brandOid, int queryReturnType, string debugInfo)
		{
			SnmpSetting snmpSetting = CreateSnmpSetting(brandOid);
			return ((IQuery)new Core.Query(SnmpManager, debugInfo, queryReturnType, Ex3Port, snmpSetting, Credentials, DeviceAddress)).Read();
		}
		/// <summary>
		/// Stores a percentage computed as the value at levelOidToQuery (held in maxLevel) times
		/// 100, divided by the value at maxOidToQuery. For example, 40 and 80 store "50", and 1 and
		/// 3 store "33" because of integer division. A negative first value skips the second query
		/// and stores kALERT_UNKNOWN. A non-positive maximum, or a result outside 0..100, also
		/// stores kALERT_UNKNOWN.
		/// </summary>
		protected internal virtual void queryToner_Ink_Levels(TrackedInfo tonerInfoElement, string levelOidToQuery, string maxOidToQuery)
		{
			try
			{
				int maxLevel = Int32.Parse(QueryIntegerObject(levelOidToQuery, "tonerLevelValue"));
				// percentLevel starts as the raw first value. When the maximum is not positive,
				// that raw value reaches the check below, so a raw value of exactly 100 also ends
				// up as kALERT_OK.
				int percentLevel = maxLevel;
				string snmpValue;
				if (0 <= maxLevel)
				{
					int hundredLevel = Int32.Parse(QueryIntegerObject(maxOidToQuery, "maxOID"));
					if (hundredLevel > 0)
					{
						percentLevel = (maxLevel*100)/hundredLevel;
						if (percentLevel > 100 || percentLevel < 0)
						{
							snmpValue = SnmpDefs.kALERT_UNKNOWN;
						}
						else
						{
							snmpValue = Convert.ToString(percentLevel);
						}
					}
					else
					{
						snmpValue = SnmpDefs.kALERT_UNKNOWN;
					}
				}
				else
				{
					snmpValue = SnmpDefs.kALERT_UNKNOWN;
				}

				// Whenever percentLevel is 100, the stored value becomes kALERT_OK instead of the
				// number, overriding the branches above.
				if (percentLevel == 100)
				{
					snmpValue = SnmpDefs.kALERT_OK;
				}
				AddTextInfo(tonerInfoElement, ApplianceDefs.kTONERLEVEL_ELEMENT, snmpValue);

			}
			catch (DeviceQueryUnsupportedOidException)
			{
				// Both device-query failures become NoDataAddedException, so callers can skip this
				// toner entry without any element being added. A FormatException from Int32.Parse
				// on a non-numeric reply is not caught here.
				throw new NoDataAddedException("Caught Unsupported OID Exception");
			}
			catch (DeviceQueryException )
			{
				throw new NoDataAddedException("Caught Query Exception");
			}
		}
		/// <summary>
		/// Appends index to the OID, reads the following row with QueryTableRowObject, and returns
		/// the text between the first ':' and the last character, dropping both. A reply
		/// "name:value;" returns "value". With no ':', IndexOf returns -1 and Substring throws
		/// ArgumentOutOfRangeException. A reply ending at its first ':' also throws, because the
		/// length becomes -1.
		/// </summary>
		protected internal virtual string GetNextValue(string oidToQuery, string index)
		{
			string nextValue = QueryTableRowObject(oidToQuery + index, "getnext");
			string value = nextValue.Substring(nextValue.IndexOf(':'));
			value = value.Substring(1, value.Length - 1 - 1);
			return value;
		}
		/// <summary>
		/// Uses return-type code 2 and ReadNext, leaving the OID type on the setting unset.
		/// GetNextValue relies on this helper for table walks.
		/// </summary>
		protected internal virtual string QueryTableRowObject(string oidToQuery, string debugInfo)
		{
			SnmpSetting snmpSetting = CreateSnmpSetting(oidToQuery);
			return ((IQuery)new Core.Query(SnmpManager, debugInfo, 2, Ex3Port, snmpSetting, Credentials, DeviceAddress)).ReadNext();
		}
		/// <summary>
		/// Reads an ASCII string and stores it under element. On either device-query failure,
		/// nothing is added and NoDataAddedException is thrown instead. Unlike the verification
		/// helpers below, this one does not log.
		/// </summary>
		protected internal virtual void QueryConsumableModelNumber(TrackedInfo infoElement, string oidToQuery, string element, string debugInfo)
		{
			try
			{
				AddTextInfo(infoElement, element, QueryAsciiStringObject(oidToQuery, debugInfo));
			}
			catch (DeviceQueryUnsupportedOidException)
			{
				throw new NoDataAddedException("Caught Unsupported OID Exception");
			}
			catch (DeviceQueryException )
			{
				throw new NoDataAddedException("Caught DeviceQueryException");
			}
		}
		/// <summary>
		/// Reads raw bytes and stores them as lowercase hex, two digits per byte. A negative sbyte
		/// formats as its two's-complement bits, so bytes 10 and -1 give "0aff". A null array
		/// stores an empty string. Query failures are logged and rethrown as NoDataAddedException,
		/// and no element is added.
		/// </summary>
		protected internal virtual void QueryOnlineCartridgeVerificationHex(TrackedInfo infoElement, string oidToQuery, string element)
		{
			try
			{
				string value = "";
				// The OID doubles as the debug label passed to the query, so log output names the
				// OID itself.
				sbyte[] bytes = QueryBinaryObject(oidToQuery, oidToQuery);
				if (bytes != null && bytes.Length >= 0)
				{
					StringBuilder hexBuffer = new StringBuilder();
					foreach (sbyte aByte in bytes)
					{						
						hexBuffer.Append(string.Format("{0:x2}", aByte));
					}
					value = hexBuffer.ToString();
				}

				AddTextInfo(infoElement, element, value);

			}
			catch (DeviceQueryUnsupportedOidException ex)
			{
				// The log line adds "Message = " and the message text only when the exception has
				// a non-empty message.
				Log.Log("Encountered exception." + ( !String.IsNullOrEmpty(ex.Message) ? "Message = " + ex.Message : "" ) );
				throw new NoDataAddedException("Caught Unsupported OID Exception");

			}
			catch (DeviceQueryException e)
			{
				Log.Log("Encountered exception." + ( !String.IsNullOrEmpty(e.Message) ? "Message = " + e.Message : "" ) );
				throw new NoDataAddedException("Caught DeviceQueryException");
			}
		}
		/// <summary>
		/// Same logging and conversion to NoDataAddedException as the hex variant, storing the text
		/// from QueryAsciiStringObject (code 7).
		/// </summary>
		protected internal virtual void QueryOnlineCartridgeVerificationAsciiString(TrackedInfo infoElement, string oidToQuery, string element)
		{
			try
			{
				AddTextInfo(infoElement, element, QueryAsciiStringObject(oidToQuery, oidToQuery));
			}
			catch (DeviceQueryUnsupportedOidException ex)
			{
				Log.Log("Encountered exception." + ( !String.IsNullOrEmpty(ex.Message) ? "Message = " + ex.Message : "" ) );
				throw new NoDataAddedException("Caught Unsupported OID Exception");
			}
			catch (DeviceQueryException e)
			{
				Log.Log("Encountered exception." + ( !String.IsNullOrEmpty(e.Message) ? "Message = " + e.Message : "" ) );
				throw new NoDataAddedException("Caught DeviceQueryException");
			}
		}
		/// <summary>
		/// Same error handling as the other verification helpers, storing the text from
		/// QueryStringObject (code 6).
		/// </summary>
		protected internal virtual void QueryOnlineCartridgeVerificationString(TrackedInfo infoElement, string oidToQuery, string element)
		{
			try
			{
				AddTextInfo(infoElement, element, QueryStringObject(oidToQuery, oidToQuery));
			}
			catch (DeviceQueryUnsupportedOidException ex)
			{
				Log.Log("Encountered exception." + ( !String.IsNullOrEmpty(ex.Message) ? "Message = " + ex.Message : "" ) );
				throw new NoDataAddedException("Caught Unsupported OID Exception");
			}
			catch (DeviceQueryException e)
			{
				Log.Log("Encountered exception." + ( !String.IsNullOrEmpty(e.Message) ? "Message = " + e.Message : "" ) );
				throw new NoDataAddedException("Caught DeviceQueryException");
			}
		}
		/// <summary>
		/// Same error handling as the other verification helpers, storing the unparsed integer
		/// string from QueryIntegerObject.
		/// </summary>
		protected internal virtual void QueryOnlineCartridgeVerificationInteger(TrackedInfo infoElement, string oidToQuery, string element)
		{
			try
			{
				AddTextInfo(infoElement, element, QueryIntegerObject(oidToQuery, oidToQuery));
			}
			catch (DeviceQueryUnsupportedOidException ex)
			{
				Log.Log("Encountered exception." + (!string.IsNullOrEmpty(ex.Message) ? "Message = " + ex.Message : ""));
				throw new NoDataAddedException("Caught Unsupported OID Exception");
            }
            catch (DeviceQueryException e)
			{
				Log.Log("Encountered exception." + (!string.IsNullOrEmpty(e.Message) ? "Message = " + e.Message : ""));
				throw new NoDataAddedException("Caught DeviceQueryException");
			}
		}
		//	GET Firmware Version
		public virtual string GetFwVersion()
		{
			// Queries until a version has been stored. When both OIDs are unsupported, FwVersion
			// stays empty and later calls query again.
			if (!GotFwVersion)
			{
				QueryFwVersion();
			}
			return FwVersion;
		}
		protected internal virtual void SetFwVersion(string fwVersion)
		{
			FwVersion = fwVersion;
			GotFwVersion = true;
		}
		/// <summary>
		/// The fallback OID is tried only when IsHPDevice is false. IsHPDevice stays false until
		/// QuerySerialNumber succeeds on its first OID, so calling this before GetSerialNumber
		/// always allows the fallback. An unsupported fallback is ignored silently, while any other
		/// query exception propagates.
		/// </summary>
		private void QueryFwVersion()
		{
			string fwVersion;
			try
			{
				fwVersion = QueryFwVersion(SnmpDefs.kOID_HP_FW_VERSION, 6, "kOID_HP_FW_VERSION");
				SetFwVersion(fwVersion);
			}
			catch (DeviceQueryUnsupportedOidException )
			{
				if (!IsHPDevice)
				{
					try
					{
						fwVersion = QueryFwVersion(SnmpDefs.kOID_CANON_FW_VERSION, 7, "kOID_CANON_FW_VERSION");
						SetFwVersion(fwVersion);
					}
					catch (DeviceQueryUnsupportedOidException )
					{
					}
				}
			}
		}
		private string QueryFwVersion(string brandOid, int queryType, string debugInfo)
		{
			SnmpSetting snmpSetting = CreateSnmpSetting(brandOid);
			return ((IQuery)new Core.Query(SnmpManager, debugInfo, queryType, Ex3Port, snmpSetting, Credentials, DeviceAddress)).Read();
		}

		//	GET Firmware Date Code
		public virtual string GetFwDateCode()
		{
			// Only one OID is tried. If it is unsupported, the date code stays empty and every
			// later call queries again.
			if (!GotFwDateCode)
			{
				QueryFwDateCode();
			}
			return FwDateCode;
		}
		protected internal virtual void SetFwDateCode(string fwDateCode)
		{
			FwDateCode = fwDateCode;
			GotFwDateCode = true;
		}
		private void QueryFwDateCode()
		{
			try
			{
				string firmwareDateCode = QueryFwDateCode(SnmpDefs.kOID_HP_FW_DATECODE, 6, "kOID_HP_FW_DATECODE");
				SetFwDateCode(firmwareDateCode);
			}
			catch (DeviceQueryUnsupportedOidException )
			{
			}
		}
		private string QueryFwDateCode(string brandOid, int queryType, string debugInfo)
		{
			SnmpSetting snmpSetting = CreateSnmpSetting(brandOid);
			return ((IQuery)new Core.Query(SnmpManager, debugInfo, queryType, Ex3Port, snmpSetting, Credentials, DeviceAddress)).Read();
		}
		//	GET ModelNumber
		public virtual string GetModelNumber()
		{
			if (!GotModelNumber)
			{
				QueryModelNumber();
			}
			return ModelNumber;
		}
		protected internal virtual void SetModelNumber(string modelNumber)
		{
			ModelNumber = modelNumber;
			GotModelNumber = true;
		}
		/// <summary>
		/// Unlike the other identity lookups, this calls SetModelNumber even when the OID is
		/// unsupported. It caches an empty string, so later GetModelNumber calls return "" without
		/// querying. Only a different query exception escapes before the setter and leaves
		/// GotModelNumber false.
		/// </summary>
		private void QueryModelNumber()
		{
			string modelNumber = "";
			try
			{
				modelNumber = QueryModelNumber(SnmpDefs.kOID_MODEL_NUMBER, "kOID_MODEL_NUMBER");
			}
			catch (DeviceQueryUnsupportedOidException )
			{
			}
			SetModelNumber(modelNumber);
		}
		private string QueryModelNumber(string brandOid, string debugInfo)
		{
			SnmpSetting snmpSetting = CreateSnmpSetting(brandOid);
			IQuery query = new Core.Query(SnmpManager, debugInfo, 6, Ex3Port, snmpSetting, Credentials,
			                                  DeviceAddress);
			// The helper assigns ModelNumber directly as well. The caller then passes the same
			// value to SetModelNumber, which also sets the Got flag.
			ModelNumber = query.Read();
			return ModelNumber;
		}
		/// <summary>
		/// Returns the timeout the next query will use, including any value copied in by
		/// QueryCounter32Object.
		/// </summary>
		public virtual int GetTimeoutMillis()
		{
			return TimeoutMillis;
		}
		/// <summary>
		/// Affects only queries whose SnmpSetting is built afterwards, since each Query* helper
		/// reads TimeoutMillis when it creates its setting.
		/// </summary>
		public virtual void SetTimeoutMillis(int timeout)
		{
			TimeoutMillis = timeout;
		}
		/// <summary>
		/// queryTime must be a start time in milliseconds on the same scale as the expression
		/// below. That expression subtracts a fixed offset from the current DateTime.Now ticks and
		/// divides by 10000, since ticks are 100 ns; the difference from queryTime is the elapsed
		/// query time. The new timeout is kTIMEOUT_FUDGE_FACTOR times that elapsed time, capped at
		/// kDEFAULT_QUERY_TIMEOUT. For example, a factor of 3 and 200 ms elapsed give 600 ms,
		/// unless the default is lower.
		/// </summary>
		public virtual void CalculateAndSetQueryTimeout(long queryTime)
		{
			queryTime = ((DateTime.Now.Ticks - 621355968000000000L) / 10000L) - queryTime;
			int newTimeout = ApplianceDefs.kTIMEOUT_FUDGE_FACTOR*( int )queryTime;
			newTimeout = Math.Min(newTimeout, SnmpDefs.kDEFAULT_QUERY_TIMEOUT);
			SetTimeoutMillis(newTimeout);
		}
		/// <summary>
		/// Walks every element of the pile. For each element whose media type is in
		/// supportedPaperSizes, is not the unknown-size attribute and has a total page count
		/// element, it removes that total and folds the simplex and duplex counts into a per-size
		/// PageCountTotals. One new print/all node per size, holding the sums and units, is then
		/// appended to the same pile. Two Letter elements with simplex counts 100 and 50 yield one
		/// appended Letter node with 150.
		/// </summary>
		public virtual void SumIndividualPaperSizeCounts(Pile pageCountPile, string[] supportedPaperSizes)
		{
			int numSizes = supportedPaperSizes.Length;
			// Keys are media-type strings, and the table is local to this call. Its Values
			// enumeration order is not defined, so the appended nodes can come in any order.
			Hashtable sizesCountsHash = Hashtable.Synchronized(new Hashtable());
			// Consumes the pile's hasMoreElements/nextElement cursor. The summary nodes are
			// appended only after this loop ends, so they are never folded back into the totals.
			while (pageCountPile.hasMoreElements())
			{
				TrackedInfo t = pageCountPile.nextElement();
				string type = t.getAttribute(ApplianceDefs.kMEDIATYPE_ATTRIBUTE);

				if (type != null && !type.Equals(ApplianceDefs.kATTR_UNKNOWN_32767))
				{
					for (int x = 0; x < numSizes; x++)
					{
						if (supportedPaperSizes[x].Equals(type) && t.getElement(ApplianceDefs.kTOTALPAGECOUNT_ELEMENT) != null)
						{
							// The total is removed before the counts are read, even when the
							// counts are then skipped. A later pass over the same pile therefore
							// no longer matches this element.
							t._elements.Remove(ApplianceDefs.kTOTALPAGECOUNT_ELEMENT);
							var simplex =
								t.getElement(ApplianceDefs.kSIMPLEXCOUNT_ELEMENT);
							var simplexUnit =
								t.getElement(ApplianceDefs.kSIMPLEXUNIT_ELEMENT);
							// A count is used only when both its count element and its unit
							// element exist. Otherwise it is treated as null and adds nothing.
							var simplexVal = (simplex != null && simplexUnit != null)
								                 ? simplex.Value
								                 : null;
							var simplexUnitVal = (simplex != null && simplexUnit != null)
								                     ? simplexUnit.Value
								                     : null;
							var duplex =
								t.getElement(ApplianceDefs.kDUPLEXCOUNT_ELEMENT);
							var duplexUnit =
								t.getElement(ApplianceDefs.kDUPLEXUNIT_ELEMENT);
							var duplexVal = (duplex != null && duplexUnit != null)
								                ? duplex.Value
								                : null;
							var duplexUnitVal = (duplex != null && duplexUnit != null)
								                    ? duplexUnit.Value
								                    : null;

							// The first element of a size seeds the totals with its own values and
							// stops there. Later elements of that size add to the totals through
							// the Update methods. If the first element had no duplex pair,
							// duplexValue starts at 0 with a null unit, and later duplex values
							// are summed onto 0 with no unit recorded.
							PageCountTotals pcounter = (PageCountTotals) sizesCountsHash[type];
							if (pcounter == null)
							{
								pcounter = new PageCountTotals(this, type, simplexVal, duplexVal, simplexUnitVal, duplexUnitVal);
								sizesCountsHash[type] = pcounter;
								break;
							}
							if (simplexVal != null)
							{
								pcounter.UpdateSimplexValue(simplexVal);
							}
							// A later element without a complete duplex pair contributes only its
							// simplex count.
							if (duplexVal == null)
							{
								break;
							}
							pcounter.UpdateDuplexValue(duplexVal);
							break;
						}
					}
				}
			}
			var it = sizesCountsHash.Values.GetEnumerator();
			while (it.MoveNext())
			{
				var p = (PageCountTotals) it.Current;
				if (p != null)
				{
					var info = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, p.Type);
					// Each pair is added inside its own try, so a failure while adding the simplex
					// pair stops neither the duplex pair nor the node itself. Any exception is
					// discarded. A half-written pair can remain if the count was added but the
					// unit was not. For a size with no duplex data, the count written is "0" and
					// the unit passed is null.
					try
					{
						AddTextInfo(info, ApplianceDefs.kSIMPLEXCOUNT_ELEMENT, p.SimplexValueString);
						AddTextInfo(info, ApplianceDefs.kSIMPLEXUNIT_ELEMENT, p.SimplexUnit);
					}
					catch (Exception)
					{
					}
					try
					{
						AddTextInfo(info, ApplianceDefs.kDUPLEXCOUNT_ELEMENT, p.DuplexValueString);
						AddTextInfo(info, ApplianceDefs.kDUPLEXUNIT_ELEMENT, p.DuplexUnit);
					}
					catch (Exception)
					{
					}
					// The summary node joins the pile that was just walked, next to the original
					// elements that now lack their totals.
					pageCountPile.addElement(info);
				}
			}
		}
		/// <summary>
		/// Every query gets a new setting carrying the current TimeoutMillis, converted through
		/// SnmpTimeout.CreateWithMilliseconds. Timeout changes therefore apply from the next query
		/// onward.
		/// </summary>
		private SnmpSetting CreateSnmpSetting(string oid)
		{
			return new SnmpSetting { Oid = oid, Timeout = SnmpTimeout.CreateWithMilliseconds(TimeoutMillis)};                                 
		}
		/// <summary>
		/// Sets the OID type before the setting reaches Core.Query; the binary helpers use this
		/// overload.
		/// </summary>
		private SnmpSetting CreateSnmpSetting(string oid, SnmpOidType oidType)
		{
			SnmpSetting snmpSetting = CreateSnmpSetting(oid);
			snmpSetting.Oidtype = oidType;
			return snmpSetting;
		}
		public void QueryCompositeSnmpOidsValues()
		{
		}
		/// <summary>
		/// Running per-media-type totals used by SumIndividualPaperSizeCounts. Counts are ints, and
		/// the units are fixed by the first element seen for that size.
		/// </summary>
		public class PageCountTotals
		{
			private readonly string mediaType;
			private int simplexValue;
			private int duplexValue;
			private readonly string simplexUnit;
			private readonly string duplexUnit;
			/// <summary>
			/// A count and its unit are stored only when both are non-null; otherwise the count
			/// stays 0 and the unit null. Counts are parsed with the invariant culture, so a
			/// non-numeric string throws FormatException out of SumIndividualPaperSizeCounts.
			/// </summary>
			public PageCountTotals(DeviceTemplate enclosingInstance, string mediaType, string simplex, string duplex, string sUnit, string dUnit)
			{
				InitBlock(enclosingInstance);
				this.mediaType = mediaType;
				if (simplex != null && sUnit != null)
				{
					simplexValue = int.Parse(simplex, CultureInfo.InvariantCulture);
					simplexUnit = sUnit;
				}
				if (duplex != null && dUnit != null)
				{
					duplexValue = int.Parse(duplex, CultureInfo.InvariantCulture);
					duplexUnit = dUnit;
				}
			}
			private void InitBlock(DeviceTemplate enclosingInstance)
			{
				EnclosingInstance = enclosingInstance;
			}
			//Property: Type
			public virtual string Type
			{
				get
				{
					return mediaType;
				}
			}

			//Property: SimplexValueString
			public virtual string SimplexValueString
			{
				get
				{
					// Returns "0" when no simplex count was ever recorded, so this string alone
					// cannot distinguish a zero count from a missing one.
					return simplexValue.ToString(CultureInfo.InvariantCulture);
				}
			}


			//Property: SimplexUnit
			public virtual string SimplexUnit
			{
				get
				{
					return simplexUnit;
				}
			}

			//Property: DuplexValueString
			public virtual string DuplexValueString
			{
				get
				{
					// Like the simplex string, this reads "0" for a size whose elements never
					// carried a complete duplex pair.
					return duplexValue.ToString(CultureInfo.InvariantCulture);
				}
			}

			//Property: DuplexUnit
			public virtual string DuplexUnit
			{
				get
				{
					return duplexUnit;
				}
			}

			/// <summary>
			/// Adds the parsed value to the running total. With a total of 100 and newValue "50",
			/// simplexValue becomes 150. A non-numeric newValue throws FormatException before the
			/// total changes.
			/// </summary>
			public virtual void UpdateSimplexValue(string newValue)
			{
				var i = simplexValue + int.Parse(newValue);
				simplexValue = i;
			}
			/// <summary>
			/// Same accumulation for duplex counts; the unit set by the constructor is not changed.
			/// </summary>
			public virtual void UpdateDuplexValue(string newValue)
			{
				var i = duplexValue + int.Parse(newValue);
				duplexValue = i;
			}

			/// <summary>
			/// Set once by InitBlock from the constructor argument and read-only from outside the
			/// class.
			/// </summary>
			public DeviceTemplate EnclosingInstance { get; private set; }
		}
	}
}
