/*
 * Rewrites the AirPrintScanEnabled value of a Set request into an integer before it is sent, and
 * leaves other operations untouched. When SecureAirPrintScanEnabled is also in the request with a
 * non-null value, the two booleans are folded into one code from 0 to 3, where 1 stands for
 * AirPrint scan and 2 for secure scan. Otherwise the value read over SNMP is merged with the
 * request: True sets bit 1 and False keeps only bit 2. SecureAirPrintScanEnabledRequest does the
 * mirror work on the other MCO and reads the same register.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using McoTranslation.CustomProcessors.AirPrintScanEnabled;
using McoTranslation.CustomProcessors;
using McoTranslation.Message;
using EapNetworkLib;
using MelteRo;
using McoCommonLib.MCObjectModel;

namespace McoTranslation.CustomProcessors.AirPrintScanEnabled
{
    //declare the class based on the mco  
    public class AirPrintScanEnabledRequest : McoRequestProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        public AirPrintScanEnabledRequest(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {

        }

        public override bool Process(string mcoName)
        {
            if (operationType == RequestOperationType.Set)
            {
                //check another mco add in the request(SecureAirPrintScanEnabled).
                Mco secAirPrintIni = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("SecureAirPrintScanEnabled", StringComparison.OrdinalIgnoreCase));
                // The register is read on every Set, even when the combined branch below ignores
                // the result.
                string device = mcoRequest.DeviceAddress;

                //snmp get, the purpose is calculate the final value.
                int snmpValue = SnmpGet(device);

                //get the request mco val.
                Mco AirPrintIni = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("AirPrintScanEnabled", StringComparison.OrdinalIgnoreCase));
                // Captured before any rewrite and used only in the single-MCO branch, where it is
                // compared case-sensitively with "True".
                string reqValue = AirPrintIni.Value.ToString();
                int attribute = 0;

                // The joined name list is built only for the debug log below.
                IEnumerable<string> names = from x in McoRequest.mcos select x.Name;
                string s = null;
                foreach (var val in names)
                {
                    s += val;
                    s += ";";
                }
                Log.DebugFormat("requested for {0},{1}", mcoRequest.Mcos.Count, s);
                // The checks in this branch run in order, and each one tests the current value,
                // which may already have been rewritten. Once AirPrintIni holds 3, 1 or 2, its
                // text no longer reads "True" or "False", so later checks skip it. The numeric
                // forms accepted for the secure value match the codes
                // SecureAirPrintScanEnabledRequest writes, so both processing orders give the same
                // code.
                if ((mcoRequest.Mcos.Count > 1) && names != null && names.Contains("SecureAirPrintScanEnabled") && secAirPrintIni.Value != null)
                {
                    if (string.Equals(AirPrintIni.Value.ToString(), "True"))
                    {
                        if (string.Equals(secAirPrintIni.Value.ToString(), "True") || string.Equals(secAirPrintIni.Value.ToString(), "3"))
                        {
                            AirPrintIni.Value = 3;
                        }
                    }

                    if (AirPrintIni.Value.ToString() == "True")
                    {
                        if (secAirPrintIni.Value.ToString() == "False" || secAirPrintIni.Value.ToString() == "1")
                        {
                            AirPrintIni.Value = 1;
                        }
                    }


                    if (AirPrintIni.Value.ToString() == "False")
                    {
                        if (secAirPrintIni.Value.ToString() == "True" || secAirPrintIni.Value.ToString() == "2")
                        {
                            AirPrintIni.Value = 2;
                        }

                    }


                    if ((AirPrintIni.Value.ToString() == "False") && (secAirPrintIni.Value.ToString() == "False" || secAirPrintIni.Value.ToString() == "0"))
                    {
                        AirPrintIni.Value = 0;
                    }
                }
                else
                {

                    // Example: register 2 with True gives 2 | 1 = 3, and register 3 with False
                    // gives 3 & 2 = 2.
                    if (reqValue == "True")
                    {
                        attribute = 1;
                        AirPrintIni.Value = snmpValue | attribute;
                    }
                    else
                    {
                        attribute = 2;
                        AirPrintIni.Value = snmpValue & attribute;
                    }
                }
            }
            return true;
        }

        private int SnmpGet(string device)
        {
            //returns hexa of register setting       
            DeviceAddress deviceAddress = new DeviceAddress { HostAddress = device };
            SnmpSetting snmpSetting = new SnmpSetting(".1.3.6.1.4.1.11.2.4.3.7.79.0");
            SnmpManager manager = new SnmpManager();

            // Convert.ToInt32 parses the reply as a base-10 number, so a non-numeric reply throws
            // out of Process.
            return Convert.ToInt32(manager.GetSettingValue(deviceAddress, snmpSetting));
        }

    }
}
