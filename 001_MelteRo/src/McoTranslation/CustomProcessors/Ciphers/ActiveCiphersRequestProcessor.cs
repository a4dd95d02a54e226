/*
 * For a Set request, replaces the list of requested ActiveCiphers names with a comma-separated
 * string of the device's own cipher values, taken from the MCO's PossibleValues metadata. Before
 * the mapping, an SNMP read of a device setting decides whether RC4-SHA or RC4-MD5 in the list
 * adds a FipsStatus=Enabled parameter to the MCO. Any exception is caught and logged at debug
 * level, and Process returns true in every case.
 */
using MelteRo;
using EapNetworkLib;
using log4net;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System.Collections.Generic;
using System.Linq;

namespace McoTranslation.CustomProcessors.Ciphers
{
    internal class ActiveCiphersRequestProcessor : McoRequestProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        public ActiveCiphersRequestProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            try
            {
                if (this.operationType == RequestOperationType.Set)
                {
                    var activeCipherMco = this.mcoRequest.Mcos.FirstOrDefault(i => i.Name.Equals("ActiveCiphers"));
                    var ciphers = activeCipherMco.Value as List<object>;
                    // SnmpGet returns an empty string when the setting can't be read, so that case
                    // skips the FipsStatus check instead of throwing.
                    if (SnmpGet(this.mcoRequest.DeviceAddress) == "1")
                    {
                        if (ciphers.Contains("RC4-SHA") || ciphers.Contains("RC4-MD5"))
                        {
                            activeCipherMco.AddParameter("FipsStatus", "Enabled");
                        }
                    }
                    List<string> mappings = new List<string>();

                    // Output order follows PossibleValues, not the request: with PossibleValues
                    // ordered B then A and a request of A then B, the result holds B's device
                    // value before A's. A requested cipher with no matching McoValue is dropped,
                    // and no matches at all give an empty string.
                    foreach (PossibleValue possibleValue in (activeCipherMco.Metadata.Capabilities["PossibleValues"] as ICollection<PossibleValue>))
                    {
                        foreach (var cipher in ciphers)
                            if (cipher.ToString() == possibleValue.McoValue)
                                mappings.Add(possibleValue.DeviceValue);
                    }
                    string joinedString = string.Join(",", mappings);
                    activeCipherMco.Value = joinedString;
                    
                }
            }
            catch 
            {
                Log.Debug("Exception caught.");
            }
            return true;
        }

        private string SnmpGet(string device)
        {
            try
            {
                //returns hexa of register setting   
                DeviceAddress deviceAddress = new DeviceAddress { HostAddress = device };
                SnmpSetting snmpSetting = new SnmpSetting(".1.3.6.1.4.1.11.2.4.3.20.59.0");
                SnmpManager manager = new SnmpManager();

                return manager.GetSettingValue(deviceAddress, snmpSetting);
            }
            catch (SnmpSettingException)
            {
                return "";
            }
        }
    }
}
