/*
 * On Get responses for the "PrimarySipServer" or "SecondarySipServer" list MCO, moves the matching
 * password status value into that list as a child named "SecurityPassword". It then removes the
 * standalone status item from the response. The status item is present because
 * FaxOverIpSoutionRequestProcessor adds it to the request. FrameMco builds an MCO with
 * relative-path metadata, a version start of "0.0" and read-write capability of the given value
 * type. Process always returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelteRo;
using EapNetworkLib;
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using MCVersion = McoCommonLib.MCVersion;

namespace McoTranslation.CustomProcessors.FaxOverIpSolution
{
    public class FaxOverIpSolutionResponseProcessor : McoResponseProcessor
    {
        public FaxOverIpSolutionResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }
        public override bool Process(string mcoName)
        {
            if (operationType == RequestOperationType.Get)
            {
                string pwdType = null, pwdStatus = null;
                // Processing continues only when a key named mcoName exists and its value is a
                // List<Mco>. SingleOrDefault throws if several keys share that name.
                if ((mcoResponse?.McoResponses?.Keys?.SingleOrDefault(r => r.Name.Equals(mcoName)))?.Value is List<Mco> mcos)
                {
                    if (mcoName == "PrimarySipServer")
                    {
                        pwdType = "SecurityPassword";
                        pwdStatus = "PrimarySipSecurityPasswordStatus";
                    }
                    else if (mcoName == "SecondarySipServer")
                    {
                        pwdType = "SecurityPassword";
                        pwdStatus = "SecondarySipSecurityPasswordStatus";
                    }
                    // pwdType and pwdStatus stay null for any mcoName other than the two server
                    // names.
                    var newMco = FrameMco(pwdType, "", McoType.Simple, CapabilityValueType.Enumeration, "");
                    var pwdStatusMco = mcoResponse.McoResponses.Keys.FirstOrDefault(mco => mco.Name == pwdStatus);
                    var pwdStatusValue = mcoResponse.McoResponses.FirstOrDefault(x => x.Key.Name.Equals(pwdStatus)).Value;
                    // The status value becomes the new child's value as text. If no status key was
                    // found, the value stays null.
                    newMco.Value = pwdStatusMco?.Value.ToString();
                    // The list receives a plain Simple MCO that carries only the name and value,
                    // not the metadata built by FrameMco.
                    mcos.Add(new Mco(newMco.Name, newMco?.Value, McoType.Simple));
                    // The status item is removed here so that it appears only nested under its
                    // server entry.
                    mcoResponse.RemoveMcoResponse(pwdStatusMco);
                }
            }
            return true;
        }

        /// <summary>
        /// The path argument becomes the relative identifier value. The category is always an empty
        /// relative value.
        /// </summary>
        private static Mco FrameMco(string mcoName, object value, McoType type, CapabilityValueType mcoType, string path)
        {
            return new Mco(mcoName, value, type)
            {
                Metadata = new McoMetadata(new Metadata()
                {
                    Identifier = new Identifier()
                    {
                        relative = true,
                        relativeSpecified = true,
                        Value = path
                    },
                    Category = new Category()
                    {
                        relative = true,
                        relativeSpecified = true,
                        Value = ""
                    },
                    MCVersion = new MCVersion()
                    {
                        Start = "0.0"
                    },
                    Capability = new Capability()
                    {
                        Access = CapabilityAccess.ReadWrite,
                        ValueType = mcoType
                    }
                })
            };
        }
    }
}
