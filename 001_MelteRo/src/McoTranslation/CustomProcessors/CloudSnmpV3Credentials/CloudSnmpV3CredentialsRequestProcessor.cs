/*
 * Adds a KeyType entry with the value passPhrase to the SnmpV3Config of a Set request, which is
 * found by walking the named MCO down through DesiredCdmData and CdmData. The entry is added only
 * when SnmpV3Config already holds more than one item. FrameMco builds the entry with relative
 * identifier metadata and read-write capability. Get requests pass through unchanged, and any
 * exception during the walk is logged and reported as false.
 */
using MelteRo;
using EapNetworkLib;
using IXVEVO.JamServices.Libraries.Wpp;
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System.Linq;
using System;
using System.Collections.Generic;
using MCVersion = McoCommonLib.MCVersion;

namespace McoTranslation.CustomProcessors.CloudSnmpV3Credentials
{
    public class CloudSnmpV3CredentialsRequestProcessor : McoRequestProcessor
    {
        // EAP Logger
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        public CloudSnmpV3CredentialsRequestProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        {

        }

        public override bool Process(string mcoName)
        {
            // The lookup by name happens before the try. A missing MCO only fails when its Value
            // is read inside the try, where the null reference is caught and false is returned.
            var response = mcoRequest.Mcos.FirstOrDefault((a) => a.Name.Equals(mcoName));
            try
            {
                if (operationType == RequestOperationType.Set)
                {
                    Log.Debug("Started CloudSnmpV3CredentialsRequestProcessor");

                    //Loop through the MCO Request to find the contents within the mco

                    if (response.Value != null)
                    {
                        (response.Value as List<Mco>).ToList().ForEach((mco) =>
                        {
                            if (mco.Name.Equals("DesiredCdmData") && mco.Value != null)
                            {
                                (mco.Value as List<Mco>).ToList().ForEach((subMco) =>
                                {
                                    if (subMco.Name.Equals("CdmData") && subMco.Value != null)
                                    {
                                        (subMco.Value as List<Mco>).ToList().ForEach((item) =>
                                        {
                                            if (item.Name.Equals("SnmpV3Config") && item.Value != null)
                                            {
                                                var SnmpV3ConfigValue = item.Value as List<Mco>;
                                                // For example, a SnmpV3Config with two entries gains
                                                // a third one, KeyType; with one entry or none,
                                                // nothing is added.
                                                if (SnmpV3ConfigValue.Count > 1)
                                                {
                                                    Mco keyType = FrameMco("KeyType", "passPhrase", McoType.Simple, CapabilityValueType.String, "keyType");
                                                    //Adding KeyType in SnmpV3ConfigValue
                                                    SnmpV3ConfigValue.Add(keyType);
                                                }
                                               
                                            }
                                        });
                                    }
                                });
                            }
                        });
                    }
                }
            }
            catch (Exception e)
            {
                // The logged text carries the exception type and message, plus the inner
                // exception's message when one exists.
                string error = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                error = e.InnerException != null ? error + " InnerException= " + e.InnerException.Message : error;
                Log.Error("The details of the error occured for CloudSnmpV3CredentialsRequestProcessor: " + error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds an MCO of the given type whose metadata marks the path as a relative identifier.
        /// Its MC version starts at 0.0, and it has read-write access with the given value type.
        /// </summary>
        private static Mco FrameMco(string mcoName, object value, McoType type, CapabilityValueType mcoType, string path)
        {
            Mco mco = new Mco(mcoName, value, type);
            mco.Metadata = new McoMetadata(
                new Metadata()
                {
                    Identifier = new Identifier()
                    {
                        relative = true,
                        relativeSpecified = true,
                        Value = path,
                    },
                    Category = new Category()
                    {
                        relative = true,
                        relativeSpecified = true,
                        Value = "",
                    },
                    MCVersion = new MCVersion()
                    {
                        Start = "0.0"
                    },
                    Capability = new Capability()
                    {
                        Access = CapabilityAccess.ReadWrite,
                        ValueType = mcoType,
                    }
                });
            return mco;
        }

    }
}
