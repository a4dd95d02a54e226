/*
 * Rewrites the SecureAirPrintScanEnabled value of a Set request into an integer, mirroring
 * AirPrintScanEnabledRequest and reading the same SNMP register. When AirPrintScanEnabled is
 * present and non-null in the request, the two settings become one code: 3 when both are on, 1 for
 * AirPrint only, 2 for secure only, and 0 when both are off. Otherwise the register is merged with
 * the request, so True sets bit 2 and False keeps only bit 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using McoTranslation.CustomProcessors.SecureAirPrintScanEnabled;
using McoTranslation.CustomProcessors;
using McoTranslation.Message;
using EapNetworkLib;
using MelteRo;
using McoCommonLib.MCObjectModel;

namespace McoTranslation.CustomProcessors.SecureAirPrintScanEnabled
{
    //declare the class based on the mco  
    public class SecureAirPrintScanEnabledRequest : McoRequestProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        public SecureAirPrintScanEnabledRequest(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {

        }

        public override bool Process(string mcoName)
        {
            if (operationType == RequestOperationType.Set)
            {
                //check another mco add in the request(AirPrintScanEnabled).
                Mco airPrintIni = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("AirPrintScanEnabled", StringComparison.OrdinalIgnoreCase));
                // The register is read on every Set, even when the combined branch below ignores
                // it.
                string device = mcoRequest.DeviceAddress;

                //snmp get, the purpose is calculate the final value.
                int snmpValue = SnmpGet(device);

                //get the request mco val.
                Mco SecureIni = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("SecureAirPrintScanEnabled", StringComparison.OrdinalIgnoreCase));
                // Captured before any rewrite and compared case-sensitively with "True" only in
                // the single-MCO branch.
                string reqValue = SecureIni.Value.ToString();
                int attribute = 0;

                // The joined name list feeds only the debug log below.
                IEnumerable<string> names = from x in McoRequest.mcos select x.Name;
                string s = null;
                foreach (var val in names)
                {
                    s += val;
                    s += ";";
                }
                Log.DebugFormat("requested for {0},{1}", mcoRequest.Mcos.Count, s);
                // Each check below tests the current secure value, so once it becomes 3, 1 or 2,
                // its text no longer reads "True" or "False" and later checks skip it. The
                // AirPrint value is accepted either as text or as the code
                // AirPrintScanEnabledRequest may already have written there, so both processing
                // orders yield the same code.
                if ((mcoRequest.Mcos.Count > 1) && names.Contains("AirPrintScanEnabled") && airPrintIni.Value != null)
                {
                    if (airPrintIni.Value.ToString() == "True" || airPrintIni.Value.ToString() == "3")
                    {
                        if (SecureIni.Value.ToString() == "True")
                        {
                            SecureIni.Value = 3;
                        }
                    }

                    if (airPrintIni.Value.ToString() == "True" || airPrintIni.Value.ToString() == "1")
                    {
                        if (SecureIni.Value.ToString() == "False")
                        {
                            SecureIni.Value = 1;
                        }
                    }


                    if (airPrintIni.Value.ToString() == "False" || airPrintIni.Value.ToString() == "2")
                    {
                        if (SecureIni.Value.ToString() == "True")
                        {
                            SecureIni.Value = 2;
                        }

                    }


                    if ((airPrintIni.Value.ToString() == "False" || airPrintIni.Value.ToString() == "0") && (SecureIni.Value.ToString() == "False"))
                    {
                        SecureIni.Value = 0;
                    }
                }
                else
                {

                    // Example: register 1 with True gives 1 | 2 = 3, and register 3 with False
                    // gives 3 & 1 = 1.
                    if (reqValue == "True")
                    {
                        attribute = 2;
                        SecureIni.Value = snmpValue | attribute;
                    }
                    else
                    {
                        attribute = 1;
                        SecureIni.Value = snmpValue & attribute;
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

           
             // Convert.ToInt32 parses the reply as base 10, so a non-numeric reply throws out of
             // Process.
             return Convert.ToInt32(manager.GetSettingValue(deviceAddress, snmpSetting));
           
        }

    }
}
