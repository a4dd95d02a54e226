/*
 * Gives every DeviceTemplate instance its SNMP lookup data: jagged string tables whose rows pair a
 * paper-size attribute name (column 0) with the OIDs to read for that size. Alongside them are int
 * column indices for picking an OID out of a row, a query timeout and empty identity strings. The
 * mono, color and four professional, generic and accent tables share one six-column layout: total
 * charge, simplex count, simplex unit, duplex count, duplex unit. The combined-total table carries
 * only the total column, and the printed-media combo table uses its own four-column order. The
 * constructor clears six members and then passes the credentials and address to Init.
 */
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;
using EapXmlRepository;

namespace MelteRo.Steps.MpsBilling.Printers
{
    public abstract partial class DeviceTemplate : IDevice
    {
        /// <summary>
        /// Private, so only members inside DeviceTemplate's own declarations can read or change it,
        /// and every instance starts with SnmpDefs.kDEFAULT_QUERY_TIMEOUT. Because it is set by a
        /// field initializer, it already holds that default when the constructor calls Init, so
        /// Init and anything it triggers never see zero here.
        /// </summary>
        private int timeoutMillis = SnmpDefs.kDEFAULT_QUERY_TIMEOUT;

        /// <summary>
        /// Starts as an empty string rather than null, so code that reads it before any value is
        /// stored gets "" and not a null reference. Being protected internal, derived device
        /// classes and other code in the assembly can read and assign it directly.
        /// </summary>
        protected internal string ModelName = "";
        /// <summary>
        /// Starts as "" like ModelName, so a caller cannot tell a serial number that was never read
        /// from one stored as empty; both compare equal to "".
        /// </summary>
        protected internal string SerialNum = "";
        /// <summary>
        /// Private, unlike ModelName and SerialNum, so derived classes cannot reach it directly;
        /// like them it begins as "" rather than null.
        /// </summary>
        private string fwVersion = "";
        /// <summary>
        /// Held separately from fwVersion and also initialized to "", so an empty value here means
        /// either nothing has been stored yet or an empty value was stored.
        /// </summary>
        private string fwDateCode = "";
        /// <summary>
        /// Distinct from the protected ModelName field; being private and initialized to "", it can
        /// only be changed by code inside DeviceTemplate itself.
        /// </summary>
        private string modelNumber = "";

        /***
         * Mono dictionary of paper sizes
         ***/
        protected internal string
            [][]
            MonoPaperSizeOids = new[]
            {
                new[]
                {
                    Common.ApplianceDefs.kATTR_EXEC_1, SnmpDefs.kOID_EXEC_TOTAL_CHARGE,
                    SnmpDefs.kOID_EXEC_SIMPLEX_COUNT, SnmpDefs.kOID_EXEC_SIMPLEX_UNIT,
                    SnmpDefs.kOID_EXEC_DUPLEX_COUNT, SnmpDefs.kOID_EXEC_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_LETTER_2, SnmpDefs.kOID_LETTER_TOTAL_CHARGE,
                    SnmpDefs.kOID_LETTER_SIMPLEX_COUNT, SnmpDefs.kOID_LETTER_SIMPLEX_UNIT,
                    SnmpDefs.kOID_LETTER_DUPLEX_COUNT, SnmpDefs.kOID_LETTER_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_LEGAL_3, SnmpDefs.kOID_LEGAL_TOTAL_CHARGE,
                    SnmpDefs.kOID_LEGAL_SIMPLEX_COUNT, SnmpDefs.kOID_LEGAL_SIMPLEX_UNIT,
                    SnmpDefs.kOID_LEGAL_DUPLEX_COUNT, SnmpDefs.kOID_LEGAL_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_85X13_10, SnmpDefs.kOID_85X13_TOTAL_CHARGE,
                    SnmpDefs.kOID_85X13_SIMPLEX_COUNT, SnmpDefs.kOID_85X13_SIMPLEX_UNIT,
                    SnmpDefs.kOID_85X13_DUPLEX_COUNT, SnmpDefs.kOID_85X13_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_11X17_11, SnmpDefs.kOID_11X17_TOTAL_CHARGE,
                    SnmpDefs.kOID_11X17_SIMPLEX_COUNT, SnmpDefs.kOID_11X17_SIMPLEX_UNIT,
                    SnmpDefs.kOID_11X17_DUPLEX_COUNT, SnmpDefs.kOID_11X17_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_55X85_15, SnmpDefs.kOID_55X85_TOTAL_CHARGE,
                    SnmpDefs.kOID_55X85_SIMPLEX_COUNT, SnmpDefs.kOID_55X85_SIMPLEX_UNIT,
                    SnmpDefs.kOID_55X85_DUPLEX_COUNT, SnmpDefs.kOID_55X85_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_16K_17, SnmpDefs.kOID_16K_TOTAL_CHARGE,
                    SnmpDefs.kOID_16K_SIMPLEX_COUNT, SnmpDefs.kOID_16K_SIMPLEX_UNIT, SnmpDefs.kOID_16K_DUPLEX_COUNT,
                    SnmpDefs.kOID_16K_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_JEXEC_18, SnmpDefs.kOID_JEXEC_TOTAL_CHARGE,
                    SnmpDefs.kOID_JEXEC_SIMPLEX_COUNT, SnmpDefs.kOID_JEXEC_SIMPLEX_UNIT,
                    SnmpDefs.kOID_JEXEC_DUPLEX_COUNT, SnmpDefs.kOID_JEXEC_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_8K_19, SnmpDefs.kOID_8K_TOTAL_CHARGE, SnmpDefs.kOID_8K_SIMPLEX_COUNT,
                    SnmpDefs.kOID_8K_SIMPLEX_UNIT, SnmpDefs.kOID_8K_DUPLEX_COUNT, SnmpDefs.kOID_8K_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_A6_24, SnmpDefs.kOID_A6_TOTAL_CHARGE, SnmpDefs.kOID_A6_SIMPLEX_COUNT,
                    SnmpDefs.kOID_A6_SIMPLEX_UNIT, SnmpDefs.kOID_A6_DUPLEX_COUNT, SnmpDefs.kOID_A6_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_A5_25, SnmpDefs.kOID_A5_TOTAL_CHARGE, SnmpDefs.kOID_A5_SIMPLEX_COUNT,
                    SnmpDefs.kOID_A5_SIMPLEX_UNIT, SnmpDefs.kOID_A5_DUPLEX_COUNT, SnmpDefs.kOID_A5_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_A4_26, SnmpDefs.kOID_A4_TOTAL_CHARGE, SnmpDefs.kOID_A4_SIMPLEX_COUNT,
                    SnmpDefs.kOID_A4_SIMPLEX_UNIT, SnmpDefs.kOID_A4_DUPLEX_COUNT, SnmpDefs.kOID_A4_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_A3_27, SnmpDefs.kOID_A3_TOTAL_CHARGE, SnmpDefs.kOID_A3_SIMPLEX_COUNT,
                    SnmpDefs.kOID_A3_SIMPLEX_UNIT, SnmpDefs.kOID_A3_DUPLEX_COUNT, SnmpDefs.kOID_A3_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_8K_270X390_33, SnmpDefs.kOID_8K_270X390_TOTAL_CHARGE,
                    SnmpDefs.kOID_8K_270X390_SIMPLEX_COUNT, SnmpDefs.kOID_8K_270X390_SIMPLEX_UNIT,
                    SnmpDefs.kOID_8K_270X390_DUPLEX_COUNT, SnmpDefs.kOID_8K_270X390_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_16K_195X270_34, SnmpDefs.kOID_16K_195X270_TOTAL_CHARGE,
                    SnmpDefs.kOID_16K_195X270_SIMPLEX_COUNT, SnmpDefs.kOID_16K_195X270_SIMPLEX_UNIT,
                    SnmpDefs.kOID_16K_195X270_DUPLEX_COUNT, SnmpDefs.kOID_16K_195X270_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_8K_260X368_35, SnmpDefs.kOID_8K_260X368_TOTAL_CHARGE,
                    SnmpDefs.kOID_8K_260X368_SIMPLEX_COUNT, SnmpDefs.kOID_8K_260X368_SIMPLEX_UNIT,
                    SnmpDefs.kOID_8K_260X368_DUPLEX_COUNT, SnmpDefs.kOID_8K_260X368_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_RA4_36, SnmpDefs.kOID_RA4_TOTAL_CHARGE, SnmpDefs.kOID_RA4_SIMPLEX_COUNT,
                    SnmpDefs.kOID_RA4_SIMPLEX_UNIT, SnmpDefs.kOID_RA4_DUPLEX_COUNT, SnmpDefs.kOID_RA4_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_SRA4_37, SnmpDefs.kOID_SRA4_TOTAL_CHARGE,
                    SnmpDefs.kOID_SRA4_SIMPLEX_COUNT, SnmpDefs.kOID_SRA4_SIMPLEX_UNIT,
                    SnmpDefs.kOID_SRA4_DUPLEX_COUNT, SnmpDefs.kOID_SRA4_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_ISO_SRA3_38, SnmpDefs.kOID_ISO_SRA3_TOTAL_CHARGE,
                    SnmpDefs.kOID_ISO_SRA3_SIMPLEX_COUNT, SnmpDefs.kOID_ISO_SRA3_SIMPLEX_UNIT,
                    SnmpDefs.kOID_ISO_SRA3_DUPLEX_COUNT, SnmpDefs.kOID_ISO_SRA3_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_ISORA3_39, SnmpDefs.kOID_ISORA3_TOTAL_CHARGE,
                    SnmpDefs.kOID_ISORA3_SIMPLEX_COUNT, SnmpDefs.kOID_ISORA3_SIMPLEX_UNIT,
                    SnmpDefs.kOID_ISORA3_DUPLEX_COUNT, SnmpDefs.kOID_ISORA3_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_JISB6_44, SnmpDefs.kOID_JISB6_TOTAL_CHARGE,
                    SnmpDefs.kOID_JISB6_SIMPLEX_COUNT, SnmpDefs.kOID_JISB6_SIMPLEX_UNIT,
                    SnmpDefs.kOID_JISB6_DUPLEX_COUNT, SnmpDefs.kOID_JISB6_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_JISB5_45, SnmpDefs.kOID_JISB5_TOTAL_CHARGE,
                    SnmpDefs.kOID_JISB5_SIMPLEX_COUNT, SnmpDefs.kOID_JISB5_SIMPLEX_UNIT,
                    SnmpDefs.kOID_JISB5_DUPLEX_COUNT, SnmpDefs.kOID_JISB5_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_JISB4_46, SnmpDefs.kOID_JISB4_TOTAL_CHARGE,
                    SnmpDefs.kOID_JISB4_SIMPLEX_COUNT, SnmpDefs.kOID_JISB4_SIMPLEX_UNIT,
                    SnmpDefs.kOID_JISB4_DUPLEX_COUNT, SnmpDefs.kOID_JISB4_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_ISOB5_65, SnmpDefs.kOID_ISOB5_TOTAL_CHARGE,
                    SnmpDefs.kOID_ISOB5_SIMPLEX_COUNT, SnmpDefs.kOID_ISOB5_SIMPLEX_UNIT, null, null
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_JPOSTS_71, SnmpDefs.kOID_JPOSTS_TOTAL_CHARGE,
                    SnmpDefs.kOID_JPOSTS_SIMPLEX_COUNT, SnmpDefs.kOID_JPOSTS_SIMPLEX_UNIT, null, null
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_JPOSTD_72, SnmpDefs.kOID_JPOSTD_TOTAL_CHARGE,
                    SnmpDefs.kOID_JPOSTD_SIMPLEX_COUNT, SnmpDefs.kOID_JPOSTD_SIMPLEX_UNIT, null, null
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_4X6_74, SnmpDefs.kOID_4X6_TOTAL_CHARGE, SnmpDefs.kOID_4X6_SIMPLEX_COUNT,
                    SnmpDefs.kOID_4X6_SIMPLEX_UNIT, SnmpDefs.kOID_4X6_DUPLEX_COUNT, SnmpDefs.kOID_4X6_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_5X8_75, SnmpDefs.kOID_5X8_TOTAL_CHARGE, SnmpDefs.kOID_5X8_SIMPLEX_COUNT,
                    SnmpDefs.kOID_5X8_SIMPLEX_UNIT, SnmpDefs.kOID_5X8_DUPLEX_COUNT, SnmpDefs.kOID_5X8_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_3X5_78, SnmpDefs.kOID_3X5_TOTAL_CHARGE, SnmpDefs.kOID_3X5_SIMPLEX_COUNT,
                    SnmpDefs.kOID_3X5_SIMPLEX_UNIT, SnmpDefs.kOID_3X5_DUPLEX_COUNT, SnmpDefs.kOID_3X5_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_MONARCH_80, SnmpDefs.kOID_MONARCH_TOTAL_CHARGE,
                    SnmpDefs.kOID_MONARCH_SIMPLEX_COUNT, SnmpDefs.kOID_MONARCH_SIMPLEX_UNIT, null, null
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_COM10_81, SnmpDefs.kOID_COM10_TOTAL_CHARGE,
                    SnmpDefs.kOID_COM10_SIMPLEX_COUNT, SnmpDefs.kOID_COM10_SIMPLEX_UNIT, null, null
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_16K_184X260_89, SnmpDefs.kOID_16K_184X260_TOTAL_CHARGE,
                    SnmpDefs.kOID_16K_184X260_SIMPLEX_COUNT, SnmpDefs.kOID_16K_184X260_SIMPLEX_UNIT,
                    SnmpDefs.kOID_16K_184X260_DUPLEX_COUNT, SnmpDefs.kOID_16K_184X260_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_INTDL_90, SnmpDefs.kOID_INTDL_TOTAL_CHARGE,
                    SnmpDefs.kOID_INTDL_SIMPLEX_COUNT, SnmpDefs.kOID_INTDL_SIMPLEX_UNIT, null, null
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_INTC5_91, SnmpDefs.kOID_INTC5_TOTAL_CHARGE,
                    SnmpDefs.kOID_INTC5_SIMPLEX_COUNT, SnmpDefs.kOID_INTC5_SIMPLEX_UNIT, null, null
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_INTC6_92, SnmpDefs.kOID_INTC6_TOTAL_CHARGE,
                    SnmpDefs.kOID_INTC6_SIMPLEX_COUNT, SnmpDefs.kOID_INTC6_SIMPLEX_UNIT, null, null
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_INTB5_100, SnmpDefs.kOID_INTB5_TOTAL_CHARGE,
                    SnmpDefs.kOID_INTB5_SIMPLEX_COUNT, SnmpDefs.kOID_INTB5_SIMPLEX_UNIT, null, null
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_CUSTOM_101, SnmpDefs.kOID_CUSTOM_TOTAL_CHARGE,
                    SnmpDefs.kOID_CUSTOM_SIMPLEX_COUNT, SnmpDefs.kOID_CUSTOM_SIMPLEX_UNIT,
                    SnmpDefs.kOID_CUSTOM_DUPLEX_COUNT, SnmpDefs.kOID_CUSTOM_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_ENV9_102, SnmpDefs.kOID_ENV9_TOTAL_CHARGE,
                    SnmpDefs.kOID_ENV9_SIMPLEX_COUNT, SnmpDefs.kOID_ENV9_SIMPLEX_UNIT, null, null
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_PHOTO10X15_118, SnmpDefs.kOID_PHOTO_10X15_TOTAL_CHARGE,
                    SnmpDefs.kOID_PHOTO_10X15_SIMPLEX_COUNT, SnmpDefs.kOID_PHOTO_10X15_SIMPLEX_UNIT, null, null
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_TABLOID_EXTRA_120, SnmpDefs.kOID_TABLOID_EXTRA_TOTAL_CHARGE,
                    SnmpDefs.kOID_TABLOID_EXTRA_SIMPLEX_COUNT, SnmpDefs.kOID_TABLOID_EXTRA_SIMPLEX_UNIT,
                    SnmpDefs.kOID_TABLOID_EXTRA_DUPLEX_COUNT, SnmpDefs.kOID_TABLOID_EXTRA_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_5X7_122, SnmpDefs.kOID_5X7_TOTAL_CHARGE, SnmpDefs.kOID_5X7_SIMPLEX_COUNT,
                    SnmpDefs.kOID_5X7_SIMPLEX_UNIT, SnmpDefs.kOID_5X7_DUPLEX_COUNT, SnmpDefs.kOID_5X7_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_LETTER_R_258, SnmpDefs.kOID_LETTER_R_TOTAL_CHARGE,
                    SnmpDefs.kOID_LETTER_R_SIMPLEX_COUNT, SnmpDefs.kOID_LETTER_R_SIMPLEX_UNIT,
                    SnmpDefs.kOID_LETTER_R_DUPLEX_COUNT, SnmpDefs.kOID_LETTER_R_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_A4_R_282, SnmpDefs.kOID_A4_R_TOTAL_CHARGE,
                    SnmpDefs.kOID_A4_R_SIMPLEX_COUNT, SnmpDefs.kOID_A4_R_SIMPLEX_UNIT, SnmpDefs.kOID_A4_R_DUPLEX_COUNT,
                    SnmpDefs.kOID_A4_R_DUPLEX_UNIT
                },
                new[] {Common.ApplianceDefs.kATTR_UNKNOWN_32767, SnmpDefs.kOID_UNKNOWN_TOTAL_CHARGE, null, null, null, null}
            };


        /***
         * Color (CMY or K only) dictionary of paper sizes
         ***/
        protected internal string
            [][]
            ColorPaperSizeOids = new[]
            {
                new[]
                {
                    Common.ApplianceDefs.kATTR_EXEC_1, SnmpDefs.kOID_EXEC_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_EXEC_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_EXEC_SIMPLEX_UNIT,
                    SnmpDefs.kOID_EXEC_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_EXEC_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_LETTER_2, SnmpDefs.kOID_LETTER_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_LETTER_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_LETTER_SIMPLEX_UNIT,
                    SnmpDefs.kOID_LETTER_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_LETTER_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_LEGAL_3, SnmpDefs.kOID_LEGAL_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_LEGAL_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_LEGAL_SIMPLEX_UNIT,
                    SnmpDefs.kOID_LEGAL_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_LEGAL_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_85X13_10, SnmpDefs.kOID_85X13_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_85X13_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_85X13_SIMPLEX_UNIT,
                    SnmpDefs.kOID_85X13_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_85X13_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_11X17_11, SnmpDefs.kOID_11X17_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_11X17_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_11X17_SIMPLEX_UNIT,
                    SnmpDefs.kOID_11X17_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_11X17_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_55X85_15, SnmpDefs.kOID_55X85_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_55X85_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_55X85_SIMPLEX_UNIT,
                    SnmpDefs.kOID_55X85_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_55X85_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_16K_17, SnmpDefs.kOID_16K_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_16K_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_16K_SIMPLEX_UNIT,
                    SnmpDefs.kOID_16K_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_16K_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_JEXEC_18, SnmpDefs.kOID_JEXEC_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_JEXEC_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_JEXEC_SIMPLEX_UNIT,
                    SnmpDefs.kOID_JEXEC_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_JEXEC_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_8K_19, SnmpDefs.kOID_8K_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_8K_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_8K_SIMPLEX_UNIT,
                    SnmpDefs.kOID_8K_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_8K_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_A6_24, SnmpDefs.kOID_A6_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_A6_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_A6_SIMPLEX_UNIT,
                    SnmpDefs.kOID_A6_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_A6_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_A5_25, SnmpDefs.kOID_A5_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_A5_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_A5_SIMPLEX_UNIT,
                    SnmpDefs.kOID_A5_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_A5_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_A4_26, SnmpDefs.kOID_A4_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_A4_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_A4_SIMPLEX_UNIT,
                    SnmpDefs.kOID_A4_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_A4_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_A3_27, SnmpDefs.kOID_A3_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_A3_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_A3_SIMPLEX_UNIT,
                    SnmpDefs.kOID_A3_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_A3_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_8K_270X390_33, SnmpDefs.kOID_8K_270X390_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_8K_270X390_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_8K_270X390_SIMPLEX_UNIT,
                    SnmpDefs.kOID_8K_270X390_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_8K_270X390_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_16K_195X270_34, SnmpDefs.kOID_16K_195X270_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_16K_195X270_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_16K_195X270_SIMPLEX_UNIT,
                    SnmpDefs.kOID_16K_195X270_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_16K_195X270_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_8K_260X368_35, SnmpDefs.kOID_8K_260X368_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_8K_260X368_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_8K_260X368_SIMPLEX_UNIT,
                    SnmpDefs.kOID_8K_260X368_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_8K_260X368_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_RA4_36, SnmpDefs.kOID_RA4_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_RA4_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_RA4_SIMPLEX_UNIT,
                    SnmpDefs.kOID_RA4_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_RA4_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_SRA4_37, SnmpDefs.kOID_SRA4_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_SRA4_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_SRA4_SIMPLEX_UNIT,
                    SnmpDefs.kOID_SRA4_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_SRA4_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_ISO_SRA3_38, SnmpDefs.kOID_ISO_SRA3_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_ISO_SRA3_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_ISO_SRA3_SIMPLEX_UNIT,
                    SnmpDefs.kOID_ISO_SRA3_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_ISO_SRA3_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_ISORA3_39, SnmpDefs.kOID_ISORA3_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_ISORA3_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_ISORA3_SIMPLEX_UNIT,
                    SnmpDefs.kOID_ISORA3_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_ISORA3_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_JISB6_44, SnmpDefs.kOID_JISB6_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_JISB6_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_JISB6_SIMPLEX_UNIT,
                    SnmpDefs.kOID_JISB6_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_JISB6_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_JISB5_45, SnmpDefs.kOID_JISB5_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_JISB5_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_JISB5_SIMPLEX_UNIT,
                    SnmpDefs.kOID_JISB5_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_JISB5_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_JISB4_46, SnmpDefs.kOID_JISB4_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_JISB4_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_JISB4_SIMPLEX_UNIT,
                    SnmpDefs.kOID_JISB4_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_JISB4_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_ISOB5_65, SnmpDefs.kOID_ISOB5_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_ISOB5_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_ISOB5_SIMPLEX_UNIT, null, null
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_JPOSTS_71, SnmpDefs.kOID_JPOSTS_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_JPOSTS_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_JPOSTS_SIMPLEX_UNIT, null, null
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_JPOSTD_72, SnmpDefs.kOID_JPOSTD_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_JPOSTD_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_JPOSTD_SIMPLEX_UNIT, null, null
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_4X6_74, SnmpDefs.kOID_4X6_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_4X6_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_4X6_SIMPLEX_UNIT,
                    SnmpDefs.kOID_4X6_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_4X6_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_5X8_75, SnmpDefs.kOID_5X8_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_5X8_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_5X8_SIMPLEX_UNIT,
                    SnmpDefs.kOID_5X8_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_5X8_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_3X5_78, SnmpDefs.kOID_3X5_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_3X5_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_3X5_SIMPLEX_UNIT,
                    SnmpDefs.kOID_3X5_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_3X5_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_MONARCH_80, SnmpDefs.kOID_MONARCH_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_MONARCH_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_MONARCH_SIMPLEX_UNIT, null, null
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_COM10_81, SnmpDefs.kOID_COM10_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_COM10_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_COM10_SIMPLEX_UNIT, null, null
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_16K_184X260_89, SnmpDefs.kOID_16K_184X260_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_16K_184X260_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_16K_184X260_SIMPLEX_UNIT,
                    SnmpDefs.kOID_16K_184X260_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_16K_184X260_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_INTDL_90, SnmpDefs.kOID_INTDL_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_INTDL_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_INTDL_SIMPLEX_UNIT, null, null
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_INTC5_91, SnmpDefs.kOID_INTC5_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_INTC5_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_INTC5_SIMPLEX_UNIT, null, null
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_INTC6_92, SnmpDefs.kOID_INTC6_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_INTC6_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_INTC6_SIMPLEX_UNIT, null, null
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_INTB5_100, SnmpDefs.kOID_INTB5_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_INTB5_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_INTB5_SIMPLEX_UNIT, null, null
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_CUSTOM_101, SnmpDefs.kOID_CUSTOM_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_CUSTOM_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_CUSTOM_SIMPLEX_UNIT,
                    SnmpDefs.kOID_CUSTOM_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_CUSTOM_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_ENV9_102, SnmpDefs.kOID_ENV9_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_ENV9_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_ENV9_SIMPLEX_UNIT, null, null
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_PHOTO10X15_118, null, SnmpDefs.kOID_PHOTO_10X15_COLOR_SIMPLEX_COUNT,
                    SnmpDefs.kOID_PHOTO_10X15_SIMPLEX_UNIT, null, null
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_TABLOID_EXTRA_120, SnmpDefs.kOID_TABLOID_EXTRA_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_TABLOID_EXTRA_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_TABLOID_EXTRA_SIMPLEX_UNIT,
                    SnmpDefs.kOID_TABLOID_EXTRA_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_TABLOID_EXTRA_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_5X7_122, SnmpDefs.kOID_5X7_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_5X7_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_5X7_SIMPLEX_UNIT,
                    SnmpDefs.kOID_5X7_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_5X7_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_LETTER_R_258, SnmpDefs.kOID_LETTER_R_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_LETTER_R_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_LETTER_R_SIMPLEX_UNIT,
                    SnmpDefs.kOID_LETTER_R_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_LETTER_R_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_A4_R_282, SnmpDefs.kOID_A4_R_COLOR_TOTAL_CHARGE,
                    SnmpDefs.kOID_A4_R_COLOR_SIMPLEX_COUNT, SnmpDefs.kOID_A4_R_SIMPLEX_UNIT,
                    SnmpDefs.kOID_A4_R_COLOR_DUPLEX_COUNT, SnmpDefs.kOID_A4_R_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_UNKNOWN_32767, SnmpDefs.kOID_UNKNOWN_COLOR_TOTAL_CHARGE, null, null, null,
                    null
                }
            };


        /***
         * Combined Total dictionary of paper sizes
         ***/
        protected internal string
            [][]
            CombinedTotalPaperSizeOids = new[]
            {
                new[] {Common.ApplianceDefs.kATTR_EXEC_1, SnmpDefs.kOID_EXEC_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_LETTER_2, SnmpDefs.kOID_LETTER_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_LEGAL_3, SnmpDefs.kOID_LEGAL_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_85X13_10, SnmpDefs.kOID_85X13_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_11X17_11, SnmpDefs.kOID_11X17_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_55X85_15, SnmpDefs.kOID_55X85_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_16K_17, SnmpDefs.kOID_16K_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_JEXEC_18, SnmpDefs.kOID_JEXEC_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_8K_19, SnmpDefs.kOID_8K_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_A6_24, SnmpDefs.kOID_A6_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_A5_25, SnmpDefs.kOID_A5_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_A4_26, SnmpDefs.kOID_A4_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_A3_27, SnmpDefs.kOID_A3_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_8K_270X390_33, SnmpDefs.kOID_8K_270X390_COMBINED_TOTAL_CHARGE},
                new[]
                {
                    Common.ApplianceDefs.kATTR_16K_195X270_34, SnmpDefs.kOID_16K_195X270_COMBINED_TOTAL_CHARGE
                },
                new[] {Common.ApplianceDefs.kATTR_8K_260X368_35, SnmpDefs.kOID_8K_260X368_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_RA4_36, SnmpDefs.kOID_RA4_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_SRA4_37, SnmpDefs.kOID_SRA4_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_ISO_SRA3_38, SnmpDefs.kOID_ISO_SRA3_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_ISORA3_39, SnmpDefs.kOID_ISORA3_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_JISB6_44, SnmpDefs.kOID_JISB6_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_JISB5_45, SnmpDefs.kOID_JISB5_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_JISB4_46, SnmpDefs.kOID_JISB4_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_ISOB5_65, SnmpDefs.kOID_ISOB5_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_JPOSTS_71, SnmpDefs.kOID_JPOSTS_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_JPOSTD_72, SnmpDefs.kOID_JPOSTD_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_4X6_74, SnmpDefs.kOID_4X6_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_5X8_75, SnmpDefs.kOID_5X8_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_3X5_78, SnmpDefs.kOID_3X5_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_MONARCH_80, SnmpDefs.kOID_MONARCH_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_COM10_81, SnmpDefs.kOID_COM10_COMBINED_TOTAL_CHARGE},
                new[]
                {
                    Common.ApplianceDefs.kATTR_16K_184X260_89, SnmpDefs.kOID_16K_184X260_COMBINED_TOTAL_CHARGE
                },
                new[] {Common.ApplianceDefs.kATTR_INTDL_90, SnmpDefs.kOID_INTDL_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_INTC5_91, SnmpDefs.kOID_INTC5_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_INTC6_92, SnmpDefs.kOID_INTC6_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_INTB5_100, SnmpDefs.kOID_INTB5_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_CUSTOM_101, SnmpDefs.kOID_CUSTOM_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_ENV9_102, SnmpDefs.kOID_ENV9_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_TABLOID_EXTRA_120, SnmpDefs.kOID_TABLOID_EXTRA_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_5X7_122, SnmpDefs.kOID_5X7_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_LETTER_R_258, SnmpDefs.kOID_LETTER_R_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_A4_R_282, SnmpDefs.kOID_A4_R_COMBINED_TOTAL_CHARGE},
                new[] {Common.ApplianceDefs.kATTR_UNKNOWN_32767, SnmpDefs.kOID_UNKNOWN_COMBINED_TOTAL_CHARGE}
            };

        /***
         * Color Professional dictionary of paper sizes
         ***/
        protected internal string
            [][]
            ColorProfPaperSizeOids = new[]
            {
                new[]
                {
                    Common.ApplianceDefs.kATTR_EXEC_1,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_EXEC,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_EXEC, SnmpDefs.kOID_EXEC_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_EXEC, SnmpDefs.kOID_EXEC_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_LETTER_2,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_LETTER,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_LETTER, SnmpDefs.kOID_LETTER_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_LETTER, SnmpDefs.kOID_LETTER_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_LEGAL_3,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_LEGAL,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_LEGAL, SnmpDefs.kOID_LEGAL_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_LEGAL, SnmpDefs.kOID_LEGAL_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_85X13_10,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_85X13,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_85X13, SnmpDefs.kOID_85X13_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_85X13, SnmpDefs.kOID_85X13_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_11X17_11,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_11X17,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_11X17, SnmpDefs.kOID_11X17_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_11X17, SnmpDefs.kOID_11X17_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_55X85_15,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_55X85,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_55X85, SnmpDefs.kOID_55X85_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_55X85, SnmpDefs.kOID_55X85_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_16K_17,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_16K,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_16K, SnmpDefs.kOID_16K_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_16K, SnmpDefs.kOID_16K_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_8K_19,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_8K,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_8K, SnmpDefs.kOID_8K_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_8K, SnmpDefs.kOID_8K_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_A5_25, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_A5,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_A5, SnmpDefs.kOID_A5_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_A5, SnmpDefs.kOID_A5_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_A4_26, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_A4,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_A4, SnmpDefs.kOID_A4_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_A4, SnmpDefs.kOID_A4_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_A3_27, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_A3,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_A3, SnmpDefs.kOID_A3_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_A3, SnmpDefs.kOID_A3_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_8K_270X390_33,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_8K_270X390,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_8K_270X390, SnmpDefs.kOID_8K_270X390_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_8K_270X390, SnmpDefs.kOID_8K_270X390_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_16K_195X270_34,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_16K_195X270,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_16K_195X270,
                    SnmpDefs.kOID_16K_195X270_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_16K_195X270, SnmpDefs.kOID_16K_195X270_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_8K_260X368_35,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_8K_260X368,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_8K_260X368,
                    SnmpDefs.kOID_8K_260X368_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_8K_260X368, SnmpDefs.kOID_8K_260X368_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_RA4_36, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_RA4,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_RA4, SnmpDefs.kOID_RA4_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_RA4, SnmpDefs.kOID_RA4_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_SRA4_37, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_SRA4,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_SRA4, SnmpDefs.kOID_SRA4_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_SRA4, SnmpDefs.kOID_SRA4_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_ISORA3_39, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ISORA3,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ISORA3, SnmpDefs.kOID_ISORA3_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ISORA3, SnmpDefs.kOID_ISORA3_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_JISB6_44, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_JISB6,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_JISB6, SnmpDefs.kOID_JISB6_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_JISB6, SnmpDefs.kOID_JISB6_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_JISB5_45, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_JISB5,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_JISB5, SnmpDefs.kOID_JISB5_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_JISB5, SnmpDefs.kOID_JISB5_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_JISB4_46, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_JISB4,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_JISB4, SnmpDefs.kOID_JISB4_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_JISB4, SnmpDefs.kOID_JISB4_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_4X6_74, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_4X6,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_4X6, SnmpDefs.kOID_4X6_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_4X6, SnmpDefs.kOID_4X6_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_5X8_75, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_5X8,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_5X8, SnmpDefs.kOID_5X8_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_5X8, SnmpDefs.kOID_5X8_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_16K_184X260_89,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_16K_184X260,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_16K_184X260,
                    SnmpDefs.kOID_16K_184X260_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_16K_184X260, SnmpDefs.kOID_16K_184X260_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_CUSTOM_101, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_CUSTOM,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_CUSTOM, SnmpDefs.kOID_CUSTOM_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_CUSTOM, SnmpDefs.kOID_CUSTOM_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_TABLOID_EXTRA_120,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_TABLOID,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_TABLOID,
                    SnmpDefs.kOID_TABLOID_EXTRA_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_TABLOID, SnmpDefs.kOID_TABLOID_EXTRA_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_5X7_122, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_5X7,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_5X7, SnmpDefs.kOID_5X7_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_5X7, SnmpDefs.kOID_5X7_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_UNKNOWN_32767,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_UNKNOWN, null, null, null, null
                }
            };

        /***
         * Color (Professional) Accent dictionary of paper sizes
         ***/
        protected internal string
            [][]
            ColorProfAccentPaperSizeOids = new[]
            {
                new[]
                {
                    Common.ApplianceDefs.kATTR_EXEC_1,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_EXEC,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_EXEC, SnmpDefs.kOID_EXEC_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_EXEC, SnmpDefs.kOID_EXEC_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_LETTER_2,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_LETTER,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_LETTER, SnmpDefs.kOID_LETTER_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_LETTER, SnmpDefs.kOID_LETTER_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_LEGAL_3,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_LEGAL,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_LEGAL, SnmpDefs.kOID_LEGAL_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_LEGAL, SnmpDefs.kOID_LEGAL_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_85X13_10,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_85X13,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_85X13, SnmpDefs.kOID_85X13_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_85X13, SnmpDefs.kOID_85X13_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_11X17_11,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_11X17,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_11X17, SnmpDefs.kOID_11X17_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_11X17, SnmpDefs.kOID_11X17_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_55X85_15,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_55X85,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_55X85, SnmpDefs.kOID_55X85_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_55X85, SnmpDefs.kOID_55X85_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_16K_17,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_16K,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_16K, SnmpDefs.kOID_16K_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_16K, SnmpDefs.kOID_16K_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_8K_19, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_8K,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_8K, SnmpDefs.kOID_8K_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_8K, SnmpDefs.kOID_8K_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_A5_25, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_A5,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_A5, SnmpDefs.kOID_A5_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_A5, SnmpDefs.kOID_A5_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_A4_26, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_A4,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_A4, SnmpDefs.kOID_A4_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_A4, SnmpDefs.kOID_A4_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_A3_27, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_A3,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_A3, SnmpDefs.kOID_A3_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_A3, SnmpDefs.kOID_A3_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_8K_270X390_33,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_8K_270X390,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_8K_270X390,
                    SnmpDefs.kOID_8K_270X390_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_8K_270X390, SnmpDefs.kOID_8K_270X390_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_16K_195X270_34,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_16K_195X270,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_16K_195X270,
                    SnmpDefs.kOID_16K_195X270_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_16K_195X270,
                    SnmpDefs.kOID_16K_195X270_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_8K_260X368_35,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_8K_260X368,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_8K_260X368,
                    SnmpDefs.kOID_8K_260X368_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_8K_260X368,
                    SnmpDefs.kOID_8K_260X368_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_RA4_36, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_RA4,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_RA4, SnmpDefs.kOID_RA4_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_RA4, SnmpDefs.kOID_RA4_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_SRA4_37, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_SRA4,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_SRA4, SnmpDefs.kOID_SRA4_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_SRA4, SnmpDefs.kOID_SRA4_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_ISORA3_39,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_ISORA3,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_ISORA3, SnmpDefs.kOID_ISORA3_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_ISORA3, SnmpDefs.kOID_ISORA3_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_JISB6_44, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_JISB6,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_JISB6, SnmpDefs.kOID_JISB6_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_JISB6, SnmpDefs.kOID_JISB6_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_JISB5_45, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_JISB5,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_JISB5, SnmpDefs.kOID_JISB5_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_JISB5, SnmpDefs.kOID_JISB5_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_JISB4_46, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_JISB4,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_JISB4, SnmpDefs.kOID_JISB4_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_JISB4, SnmpDefs.kOID_JISB4_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_4X6_74, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_4X6,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_4X6, SnmpDefs.kOID_4X6_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_4X6, SnmpDefs.kOID_4X6_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_5X8_75, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_5X8,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_5X8, SnmpDefs.kOID_5X8_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_5X8, SnmpDefs.kOID_5X8_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_16K_184X260_89,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_16K_184X260,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_16K_184X260,
                    SnmpDefs.kOID_16K_184X260_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_16K_184X260,
                    SnmpDefs.kOID_16K_184X260_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_CUSTOM_101, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_CUSTOM,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_CUSTOM, SnmpDefs.kOID_CUSTOM_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_CUSTOM, SnmpDefs.kOID_CUSTOM_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_TABLOID_EXTRA_120,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_TABLOID,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_TABLOID,
                    SnmpDefs.kOID_TABLOID_EXTRA_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_TABLOID,
                    SnmpDefs.kOID_TABLOID_EXTRA_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_5X7_122, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_5X7,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_PROF_ACCENT_5X7, SnmpDefs.kOID_5X7_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_PROF_ACCENT_5X7, SnmpDefs.kOID_5X7_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_UNKNOWN_32767,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_PROF_ACCENT_UNKNOWN, null, null, null, null
                }
            };

        /***
         * Color Generic dictionary of paper sizes
         ***/
        protected internal string
            [][]
            ColorGenPaperSizeOids = new[]
            {
                new[]
                {
                    Common.ApplianceDefs.kATTR_EXEC_1,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_EXEC,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_EXEC, SnmpDefs.kOID_EXEC_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_EXEC, SnmpDefs.kOID_EXEC_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_LETTER_2,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_LETTER,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_LETTER, SnmpDefs.kOID_LETTER_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_LETTER, SnmpDefs.kOID_LETTER_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_LEGAL_3, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_LEGAL,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_LEGAL, SnmpDefs.kOID_LEGAL_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_LEGAL, SnmpDefs.kOID_LEGAL_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_85X13_10, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_85X13,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_85X13, SnmpDefs.kOID_85X13_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_85X13, SnmpDefs.kOID_85X13_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_11X17_11, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_11X17,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_11X17, SnmpDefs.kOID_11X17_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_11X17, SnmpDefs.kOID_11X17_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_55X85_15, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_55X85,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_55X85, SnmpDefs.kOID_55X85_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_55X85, SnmpDefs.kOID_55X85_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_16K_17, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_16K,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_16K, SnmpDefs.kOID_16K_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_16K, SnmpDefs.kOID_16K_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_8K_19, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_8K,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_8K, SnmpDefs.kOID_8K_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_8K, SnmpDefs.kOID_8K_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_A5_25, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_A5,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_A5, SnmpDefs.kOID_A5_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_A5, SnmpDefs.kOID_A5_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_A4_26, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_A4,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_A4, SnmpDefs.kOID_A4_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_A4, SnmpDefs.kOID_A4_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_A3_27, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_A3,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_A3, SnmpDefs.kOID_A3_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_A3, SnmpDefs.kOID_A3_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_8K_270X390_33,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_8K_270X390,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_8K_270X390,
                    SnmpDefs.kOID_8K_270X390_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_8K_270X390, SnmpDefs.kOID_8K_270X390_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_16K_195X270_34,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_16K_195X270,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_16K_195X270, SnmpDefs.kOID_16K_195X270_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_16K_195X270,
                    SnmpDefs.kOID_16K_195X270_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_8K_260X368_35,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_8K_260X368,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_8K_260X368, SnmpDefs.kOID_8K_260X368_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_8K_260X368, SnmpDefs.kOID_8K_260X368_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_RA4_36, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_RA4,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_RA4, SnmpDefs.kOID_RA4_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_RA4, SnmpDefs.kOID_RA4_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_SRA4_37, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_SRA4,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_SRA4, SnmpDefs.kOID_SRA4_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_SRA4, SnmpDefs.kOID_SRA4_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_ISORA3_39, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ISORA3,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ISORA3, SnmpDefs.kOID_ISORA3_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ISORA3, SnmpDefs.kOID_ISORA3_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_JISB6_44, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_JISB6,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_JISB6, SnmpDefs.kOID_JISB6_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_JISB6, SnmpDefs.kOID_JISB6_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_JISB5_45, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_JISB5,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_JISB5, SnmpDefs.kOID_JISB5_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_JISB5, SnmpDefs.kOID_JISB5_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_JISB4_46, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_JISB4,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_JISB4, SnmpDefs.kOID_JISB4_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_JISB4, SnmpDefs.kOID_JISB4_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_4X6_74, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_4X6,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_4X6, SnmpDefs.kOID_4X6_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_4X6, SnmpDefs.kOID_4X6_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_5X8_75, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_5X8,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_5X8, SnmpDefs.kOID_5X8_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_5X8, SnmpDefs.kOID_5X8_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_16K_184X260_89,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_16K_184X260,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_16K_184X260, SnmpDefs.kOID_16K_184X260_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_16K_184X260, SnmpDefs.kOID_16K_184X260_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_CUSTOM_101, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_CUSTOM,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_CUSTOM, SnmpDefs.kOID_CUSTOM_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_CUSTOM, SnmpDefs.kOID_CUSTOM_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_TABLOID_EXTRA_120,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_TABLOID,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_TABLOID, SnmpDefs.kOID_TABLOID_EXTRA_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_TABLOID, SnmpDefs.kOID_TABLOID_EXTRA_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_5X7_122, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_5X7,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_5X7, SnmpDefs.kOID_5X7_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_5X7, SnmpDefs.kOID_5X7_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_UNKNOWN_32767,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_UNKNOWN, null, null, null, null
                }
            };


        /***
         * Color Generic Accent dictionary of paper sizes
         ***/
        protected internal string
            [][]
            ColorGenAccentPaperSizeOids = new[]
            {
                new[]
                {
                    Common.ApplianceDefs.kATTR_EXEC_1,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_EXEC,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_EXEC, SnmpDefs.kOID_EXEC_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_EXEC, SnmpDefs.kOID_EXEC_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_LETTER_2,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_LETTER,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_LETTER, SnmpDefs.kOID_LETTER_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_LETTER, SnmpDefs.kOID_LETTER_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_LEGAL_3,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_LEGAL,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_LEGAL, SnmpDefs.kOID_LEGAL_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_LEGAL, SnmpDefs.kOID_LEGAL_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_85X13_10,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_85X13,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_85X13, SnmpDefs.kOID_85X13_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_85X13, SnmpDefs.kOID_85X13_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_11X17_11,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_11X17,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_11X17, SnmpDefs.kOID_11X17_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_11X17, SnmpDefs.kOID_11X17_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_55X85_15,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_55X85,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_55X85, SnmpDefs.kOID_55X85_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_55X85, SnmpDefs.kOID_55X85_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_16K_17, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_16K,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_16K, SnmpDefs.kOID_16K_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_16K, SnmpDefs.kOID_16K_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_8K_19, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_8K,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_8K, SnmpDefs.kOID_8K_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_8K, SnmpDefs.kOID_8K_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_A5_25, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_A5,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_A5, SnmpDefs.kOID_A5_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_A5, SnmpDefs.kOID_A5_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_A4_26, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_A4,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_A4, SnmpDefs.kOID_A4_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_A4, SnmpDefs.kOID_A4_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_A3_27, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_A3,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_A3, SnmpDefs.kOID_A3_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_A3, SnmpDefs.kOID_A3_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_8K_270X390_33,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_8K_270X390,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_8K_270X390,
                    SnmpDefs.kOID_8K_270X390_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_8K_270X390, SnmpDefs.kOID_8K_270X390_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_16K_195X270_34,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_16K_195X270,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_16K_195X270,
                    SnmpDefs.kOID_16K_195X270_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_16K_195X270,
                    SnmpDefs.kOID_16K_195X270_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_8K_260X368_35,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_8K_260X368,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_8K_260X368,
                    SnmpDefs.kOID_8K_260X368_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_8K_260X368, SnmpDefs.kOID_8K_260X368_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_RA4_36, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_RA4,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_RA4, SnmpDefs.kOID_RA4_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_RA4, SnmpDefs.kOID_RA4_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_SRA4_37, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_SRA4,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_SRA4, SnmpDefs.kOID_SRA4_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_SRA4, SnmpDefs.kOID_SRA4_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_ISORA3_39,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_ISORA3,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_ISORA3, SnmpDefs.kOID_ISORA3_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_ISORA3, SnmpDefs.kOID_ISORA3_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_JISB6_44, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_JISB6,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_JISB6, SnmpDefs.kOID_JISB6_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_JISB6, SnmpDefs.kOID_JISB6_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_JISB5_45, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_JISB5,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_JISB5, SnmpDefs.kOID_JISB5_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_JISB5, SnmpDefs.kOID_JISB5_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_JISB4_46, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_JISB4,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_JISB4, SnmpDefs.kOID_JISB4_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_JISB4, SnmpDefs.kOID_JISB4_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_4X6_74, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_4X6,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_4X6, SnmpDefs.kOID_4X6_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_4X6, SnmpDefs.kOID_4X6_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_5X8_75, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_5X8,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_5X8, SnmpDefs.kOID_5X8_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_5X8, SnmpDefs.kOID_5X8_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_16K_184X260_89,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_16K_184X260,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_16K_184X260,
                    SnmpDefs.kOID_16K_184X260_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_16K_184X260, SnmpDefs.kOID_16K_184X260_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_CUSTOM_101, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_CUSTOM,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_CUSTOM, SnmpDefs.kOID_CUSTOM_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_CUSTOM, SnmpDefs.kOID_CUSTOM_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_TABLOID_EXTRA_120,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_TABLOID,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_TABLOID,
                    SnmpDefs.kOID_TABLOID_EXTRA_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_TABLOID,
                    SnmpDefs.kOID_TABLOID_EXTRA_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_5X7_122, SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_5X7,
                    SnmpDefs.kOID_PRINT_METER_SIMPLEX_COUNT_COLOR_GEN_ACCENT_5X7, SnmpDefs.kOID_5X7_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PRINT_METER_DUPLEX_COUNT_COLOR_GEN_ACCENT_5X7, SnmpDefs.kOID_5X7_DUPLEX_UNIT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_UNKNOWN_32767,
                    SnmpDefs.kOID_PRINT_METER_TOTAL_CHARGE_COLOR_GEN_ACCENT_UNKNOWN, null, null, null, null
                }
            };

        /*
         * These are indices into the KPipeTemplateClass['paper_sizes'] and *PaperSizeOids arrays.
         * 
         */
        protected internal int KPaperTotalCharge = 1;
        /// <summary>
        /// Index 2 of the six-column rows, where column 0 is the paper-size attribute and column 1
        /// (KPaperTotalCharge) the total-charge OID. For the letter row of MonoPaperSizeOids,
        /// row[1] is kOID_LETTER_TOTAL_CHARGE and row[2] is kOID_LETTER_SIMPLEX_COUNT. In every
        /// UNKNOWN row, all columns from 2 up are null. Rows of CombinedTotalPaperSizeOids hold
        /// only columns 0 and 1, so indexing them with 2 throws IndexOutOfRangeException; only
        /// KPaperTotalCharge applies to that table.
        /// </summary>
        protected internal int KPaperSimplexCount = 2;
        /// <summary>
        /// Index 3. The color, professional, generic and accent tables put the same per-size unit
        /// OID here as MonoPaperSizeOids does, while their count columns differ. For example,
        /// kOID_A4_SIMPLEX_UNIT appears in the A4 row of all six of those tables. In
        /// ColorPaperSizeOids the PHOTO10X15 row has a simplex count and unit but null at
        /// KPaperTotalCharge, so a row having counts does not guarantee it also has a total.
        /// </summary>
        protected internal int KPaperSimplexUnit = 3;
        /// <summary>
        /// Index 4. In MonoPaperSizeOids and ColorPaperSizeOids, the rows for ISOB5, JPOSTS,
        /// JPOSTD, MONARCH, COM10, INTDL, INTC5, INTC6, INTB5, ENV9 and PHOTO10X15 hold null here
        /// and at index 5, as does every UNKNOWN row, so a duplex read must handle a null OID. The
        /// four professional and generic tables have duplex OIDs for every size they list except
        /// UNKNOWN, but they list fewer sizes; JEXEC, A6 and ISO_SRA3, for example, have no row
        /// there.
        /// </summary>
        protected internal int KPaperDuplexCount = 4;
        /// <summary>
        /// Index 5, the last column of the six-column rows. In the tables above it is null exactly
        /// where KPaperDuplexCount is null, so checking either one shows whether a duplex pair
        /// exists. These indices are ordinary mutable fields rather than constants, so a derived
        /// class that assigns a different number to one changes which OID every later lookup
        /// through it returns.
        /// </summary>
        protected internal int KPaperDuplexUnit = 5;


        // We need one of these for every combo meter
        protected internal string
            [][]
            PrintedMediaCombinedCountOids = new[]
            {
                new[]
                {
                    Common.ApplianceDefs.kATTR_EXEC_1, SnmpDefs.kOID_EXEC_SIMPLEX_UNIT,
                    SnmpDefs.kOID_EXEC_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,
                    SnmpDefs.kOID_EXEC_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_LETTER_2, SnmpDefs.kOID_LETTER_SIMPLEX_UNIT,
                    SnmpDefs.kOID_LETTER_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,
                    SnmpDefs.kOID_LETTER_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_LEGAL_3, SnmpDefs.kOID_LEGAL_SIMPLEX_UNIT,
                    SnmpDefs.kOID_LEGAL_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,
                    SnmpDefs.kOID_LEGAL_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_85X13_10, SnmpDefs.kOID_85X13_SIMPLEX_UNIT,
                    SnmpDefs.kOID_85X13_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,
                    SnmpDefs.kOID_85X13_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_55X85_15, SnmpDefs.kOID_55X85_SIMPLEX_UNIT,
                    SnmpDefs.kOID_55X85_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,
                    SnmpDefs.kOID_55X85_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_16K_17, SnmpDefs.kOID_16K_SIMPLEX_UNIT,
                    SnmpDefs.kOID_16K_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,
                    SnmpDefs.kOID_16K_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_A6_24, SnmpDefs.kOID_A6_SIMPLEX_UNIT,
                    SnmpDefs.kOID_A6_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,
                    SnmpDefs.kOID_A6_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_A5_25, SnmpDefs.kOID_A5_SIMPLEX_UNIT,
                    SnmpDefs.kOID_A5_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,
                    SnmpDefs.kOID_A5_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_A4_26, SnmpDefs.kOID_A4_SIMPLEX_UNIT,
                    SnmpDefs.kOID_A4_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,
                    SnmpDefs.kOID_A4_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_16K_195X270_34, SnmpDefs.kOID_16K_195X270_SIMPLEX_UNIT,
                    SnmpDefs.kOID_16K_195X270_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,
                    SnmpDefs.kOID_16K_195X270_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_RA4_36, SnmpDefs.kOID_RA4_SIMPLEX_UNIT,
                    SnmpDefs.kOID_RA4_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,
                    SnmpDefs.kOID_RA4_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_JISB6_44, SnmpDefs.kOID_JISB6_SIMPLEX_UNIT,
                    SnmpDefs.kOID_JISB6_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,
                    SnmpDefs.kOID_JISB6_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_JISB5_45, SnmpDefs.kOID_JISB5_SIMPLEX_UNIT,
                    SnmpDefs.kOID_JISB5_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,
                    SnmpDefs.kOID_JISB5_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_JPOSTS_71, SnmpDefs.kOID_JPOSTS_SIMPLEX_UNIT,
                    SnmpDefs.kOID_JPOSTS_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,
                    SnmpDefs.kOID_JPOSTS_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_JPOSTD_72, SnmpDefs.kOID_JPOSTD_SIMPLEX_UNIT,
                    SnmpDefs.kOID_JPOSTD_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,
                    SnmpDefs.kOID_JPOSTD_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_4X6_74, SnmpDefs.kOID_4X6_SIMPLEX_UNIT,
                    SnmpDefs.kOID_4X6_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,
                    SnmpDefs.kOID_4X6_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_5X8_75, SnmpDefs.kOID_5X8_SIMPLEX_UNIT,
                    SnmpDefs.kOID_5X8_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,
                    SnmpDefs.kOID_5X8_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_MONARCH_80, SnmpDefs.kOID_MONARCH_SIMPLEX_UNIT,
                    SnmpDefs.kOID_MONARCH_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,
                    SnmpDefs.kOID_MONARCH_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_COM10_81, SnmpDefs.kOID_COM10_SIMPLEX_UNIT,
                    SnmpDefs.kOID_COM10_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,
                    SnmpDefs.kOID_COM10_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_16K_184X260_89, SnmpDefs.kOID_16K_184X260_SIMPLEX_UNIT,
                    SnmpDefs.kOID_16K_184X260_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,
                    SnmpDefs.kOID_16K_184X260_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_INTDL_90, SnmpDefs.kOID_INTDL_SIMPLEX_UNIT,
                    SnmpDefs.kOID_INTDL_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,
                    SnmpDefs.kOID_INTDL_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_INTC5_91, SnmpDefs.kOID_INTC5_SIMPLEX_UNIT,
                    SnmpDefs.kOID_INTC5_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,
                    SnmpDefs.kOID_INTC5_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_INTC6_92, SnmpDefs.kOID_INTC6_SIMPLEX_UNIT,
                    SnmpDefs.kOID_INTC6_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,
                    SnmpDefs.kOID_INTC6_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_INTB5_100, SnmpDefs.kOID_INTB5_SIMPLEX_UNIT,
                    SnmpDefs.kOID_INTB5_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,
                    SnmpDefs.kOID_INTB5_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_CUSTOM_101, SnmpDefs.kOID_CUSTOM_SIMPLEX_UNIT,
                    SnmpDefs.kOID_CUSTOM_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,
                    SnmpDefs.kOID_CUSTOM_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_ENV9_102, SnmpDefs.kOID_ENV9_SIMPLEX_UNIT,
                    SnmpDefs.kOID_ENV9_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,
                    SnmpDefs.kOID_ENV9_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_PHOTO10X15_118, SnmpDefs.kOID_PHOTO_10X15_SIMPLEX_UNIT,
                    SnmpDefs.kOID_PHOTO_10X15_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,
                    SnmpDefs.kOID_PHOTO_10X15_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT
                },
                new[]
                {
                    Common.ApplianceDefs.kATTR_5X7_122, SnmpDefs.kOID_5X7_SIMPLEX_UNIT,
                    SnmpDefs.kOID_5X7_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT,
                    SnmpDefs.kOID_5X7_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT
                }
            };

        /*
     * These are indices into the KPrintedMediaTemplateClass['paper_sizes'] and *PaperSizeOids arrays.
     * 
     */
        protected internal int KComboSimplexUnit = 1;
        /// <summary>
        /// Rows of PrintedMediaCombinedCountOids have four entries in an order that differs from
        /// the paper tables: attribute, simplex unit (KComboSimplexUnit, index 1), combined simplex
        /// count, combined duplex count. For the A4 row, row[1] is kOID_A4_SIMPLEX_UNIT, row[2] is
        /// kOID_A4_PRINTED_MEDIA_COMBINED_SIMPLEX_COUNT and row[3] is
        /// kOID_A4_PRINTED_MEDIA_COMBINED_DUPLEX_COUNT. Using KPaperSimplexUnit (3) on this row
        /// would return the duplex count OID instead of the unit, so the two index families must
        /// not be mixed.
        /// </summary>
        protected internal int KComboSimplexCount = 2;
        /// <summary>
        /// Index 3 is the last entry, because these rows have no duplex unit column;
        /// KPaperDuplexCount (4) or KPaperDuplexUnit (5) would throw IndexOutOfRangeException here.
        /// No entry in this table is written as null. The table has no UNKNOWN row and leaves out
        /// sizes the paper tables list, such as 11X17, A3, TABLOID_EXTRA, LETTER_R and A4_R, so a
        /// search by attribute for those finds nothing.
        /// </summary>
        protected internal int KComboDuplexCount = 3;

        /// <summary>
        /// Protected because the class is abstract, so only derived device classes construct it,
        /// passing in the credentials and device address. C# runs every field initializer above
        /// before this body, so the OID tables, index values, timeout and empty identity strings
        /// all exist by the time Init is called.
        /// </summary>
        protected DeviceTemplate(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
        {
            // This assignment and the five below set their members to null before Init runs, so
            // Init starts with each of them, PageCountsPile included, holding null rather than any
            // earlier value.
            PageCountsPile = null;

            EioInfoPile = null;

            // Address is set to null even though deviceAddress is available here; the parameter is
            // only handed on to Init, so this constructor itself never stores it.
            Address = null;

            DeviceLogPile = null;

            ConsumablesPile = null;

            TonerInfoPile = null;

            // Runs last, after all six null assignments, so any value Init stores in those members
            // is not overwritten by this constructor. Init receives both arguments exactly as the
            // derived class passed them.
            Init(credentials, deviceAddress);
        }
    }
}
