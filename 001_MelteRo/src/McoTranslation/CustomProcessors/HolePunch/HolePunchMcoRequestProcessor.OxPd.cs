/*
 * On Set requests, reads a finisher description from the device over SNMP and uses it to rewrite
 * the "HolePunch" value. A supported display label becomes a device value, and a label the
 * finisher text does not allow becomes "ValueNotSupported". FinisherDetailsGet builds SNMP
 * settings from the request's credentials and options, and returns "none" on any SNMP failure.
 * Errors in Process are logged, and the request still returns true. HolePunchResponseProcessor
 * maps device values back to labels and turns "ValueNotSupported" into a failed result.
 */
using System;
using System.Linq;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using EapNetworkLib;
using MelteRo;

namespace McoTranslation.CustomProcessors.HolePunch
{
    public class HolePunchRequestProcessor : McoRequestProcessor
    {
        public HolePunchRequestProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }
        public override bool Process(string mcoName)
        {
            if (operationType == RequestOperationType.Set)
            {
                try
                {
                    Mco mco = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("HolePunch"));
                    // The device address is the host that is queried for finisher details.
                    string residence = mcoRequest.DeviceAddress;                   
                    string finisherDetails = FinisherDetailsGet(residence);
                    string model = mco.Value.ToString();

                    // When the text contains "2/4", the two-hole labels map to the DIN values
                    // below: for example, "Two top" becomes "topTwoPointDin". Labels with no case,
                    // such as "None", are left as they are.
                    if (finisherDetails.Contains("2/4"))
                    {
                        switch (model)
                        {
                            case "Two left":
                                mco.Value = ("leftTwoPointDin");
                                break;
                            case "Two right":
                                mco.Value = ("rightTwoPointDin");
                                break;
                            case "Two top":
                                mco.Value = ("topTwoPointDin");
                                break;
                            case "Two bottom":
                                mco.Value = ("bottomTwoPointDin");
                                break;
                            case "Two left or top":
                                mco.Value = ("twoPointDin");
                                break;
                        }

                        // Any label containing "Three" is rejected here, after the switch, which
                        // has no case for it.
                        if (model.Contains("Three"))
                        {
                            mco.Value = "ValueNotSupported";
                        }
                    }
                    else if (finisherDetails.Contains("2/3"))
                    {
                        // When the text contains "2/3", only labels containing "Four" are
                        // rejected. All other labels, including the two-hole labels, pass through
                        // unchanged as display text.
                        if (model.Contains("Four"))
                        {
                            mco.Value = "ValueNotSupported";
                        }

                        return true;
                    }
                    else
                    {
                        // Any other finisher text allows only "None". This includes the "none"
                        // that FinisherDetailsGet returns on SNMP failure.
                        if (!model.Equals("None"))
                        {
                            mco.Value = "ValueNotSupported";
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Exceptions are logged with address, model and serial, but Process still
                    // returns true. The value keeps whatever rewrite had already happened.
                    Log.Error("address=" + mcoRequest.DeviceAddress + ", model=" + mcoRequest.ModelName + ", serial=" + mcoRequest.SerialNumber + ", processor=" + GetType().Name + ",  exception=" + exception.GetType().Name + ", exception message=" + exception.Message);
                }
            }
            return true;
        }
        private string FinisherDetailsGet(string device)
        {
            var deviceAddress = new DeviceAddress() { HostAddress = device };
            var snmpManager = new SnmpManager();
            try
            {
                // The setting uses the request's SNMP timeout. TotalAttempts is the retry limit
                // plus one: for example, a RetryLimit of 2 gives 3 attempts.
                var setting = new SnmpSetting(".1.3.6.1.4.1.11.2.3.9.4.2.1.1.4.5.2.1.0")
                {
                    DeviceCredentials = mcoRequest.DeviceCredentials.NetworkLibraryCredentials,
                    Timeout = mcoRequest.Options.SnmpTimeout,
                    TotalAttempts = mcoRequest.Options.RetryLimit + 1
                };
                // When SNMPv3 credentials exist but are untried or not reading, this read uses
                // SNMP v2c instead.
                if (setting.DeviceCredentials.HasSnmpV3Credentials && (setting.DeviceCredentials.SnmpV3Status == NetLibDeviceCredentials.NetLibCredentialStatus.Untried || setting.DeviceCredentials.SnmpV3Status == NetLibDeviceCredentials.NetLibCredentialStatus.NotReading))
                {
                    setting.Version = SnmpVersionType.SnmpVersion2C;
                }
                return snmpManager.GetSettingValue(deviceAddress, setting);
            }
            catch (Exception ex)
            {
                Log.Debug($"Oid not supported: exception {ex}");
                // Returning "none" sends Process to the branch that allows only "None".
                return "none";
            }
        }
        /// <summary>
        /// The field is static, so it is initialised before any instance exists even though it is
        /// declared last.
        /// </summary>
        private static readonly IEapLogger Log = EapLog.McoTranslationLog;
    }
}
