/*
 * Handles the email server Mco when talking to a device over CDM. On Get, the request processor
 * points the EmailServer Mco at a fixed CDM servers path. For every operation it adds an
 * updateUrlDynamic parameter, built from the URL looked up for email.defaultSmtpServers plus a
 * serverUsage=email query. On Set it also gives each SMTPServerSettings entry a ServerUsage block
 * and, if none is present, a Name child. On Set, the response processor removes ServerUsage
 * children from SMTPServerSettings in the EmailServer response, which is the kind of child the
 * request side adds.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Web;
using EapNetworkLib;
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.CustomProcessors.GetCdmUrl;
using McoTranslation.Message;
using System.Runtime.Caching;
using System.Net.Http;
using System.Xml.Linq;
using MelteRo;
using McoTranslation.Utility;
using MCVersion = McoCommonLib.MCVersion;

namespace McoTranslation.CustomProcessors.EmailServerForCdm
{
    internal class EmailServerCdmResponseProcessor : McoResponseProcessor
    {
        public EmailServerCdmResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
                if (operationType == RequestOperationType.Set)
                {
                    // Looks up the response keyed by the Mco named EmailServer, whatever mcoName
                    // is passed; its value is expected to be the list of settings children.
                    Mco emailServerMco= mcoResponse.McoResponses.FirstOrDefault(mco => mco.Key.Name == "EmailServer").Key;
                    var emailServerMcoObj= emailServerMco.Value as List<Mco>;
                    // Both loops walk ToList copies, so the inner loop can remove items from the
                    // live child list without breaking the enumeration.
                    foreach (Mco eachEmailServer in emailServerMcoObj.ToList())
                    {
                        // Process SMTPServerSettings
                        if (eachEmailServer.Name.Equals("SMTPServerSettings"))
                        {
                            var eachsmtpServerSettings = eachEmailServer.Value as List<Mco>;
                            foreach (Mco eachsmtpServerSetting in eachsmtpServerSettings.ToList())
                            {
                                if (eachsmtpServerSetting.Name.Equals("ServerUsage"))
                                {
                                    eachsmtpServerSettings.Remove(eachsmtpServerSetting);
                                }
                            }
                        }
                    }
               
            }
            return true;
        }
    }

    public class EmailServerForCdmRequestProcessor : McoRequestProcessor
    {
        /// <summary>
        /// Declared with new so this class logs through the McoTranslation log under the inherited
        /// name Log.
        /// </summary>
        protected new static readonly IEapLogger Log = EapLog.McoTranslationLog;

        public EmailServerForCdmRequestProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            Log.Debug("Started executing EmailServerForCdmRequestProcessor");
            Mco editEmail = this.mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("EmailServer"));

            // On Get, the EmailServer Mco's metadata is replaced with an absolute identifier that
            // covers every entry of the CDM servers list, typed as a ReadWrite Mco set.
            if (mcoRequest.RequestOperationType == RequestOperationType.Get)
            {
                McoMetadata mcoMetadata = new McoMetadata(new Metadata
                {
                    Identifier = new Identifier { relative = false, relativeSpecified = false, Value = "cdm-path:CommonEmailServerCdm:servers[*]" },
                    Category = new Category { relative = true, relativeSpecified = true, Value = "General.DeviceInformation" },
                    MCVersion = new MCVersion { Start = "0.0" },
                    Capability = new Capability { Access = CapabilityAccess.ReadWrite, ValueType = CapabilityValueType.McoSet }
                });
                editEmail.Metadata = mcoMetadata;
            }

            String serverUsage = "email";
            var emailServerMetadata = GetCdmUrlRequestProcessor.GetCdmUrl(mcoRequest, "email.defaultSmtpServers");
            // Only the part before the first '?' is kept, so any existing query is dropped; for
            // example, 'base/servers?x=1' becomes 'base/servers'.
            string emailServerURL = emailServerMetadata.ToString().Split('?')[0];

            if (!string.IsNullOrEmpty(emailServerURL))
            {
                StringBuilder urlToCdm = new StringBuilder();
                // ParseQueryString on an empty string gives a collection whose ToString
                // URL-encodes its pairs, so the parameter becomes, for example,
                // 'base/servers?serverUsage=email'.
                NameValueCollection queryString = HttpUtility.ParseQueryString(string.Empty);
                queryString.Add("serverUsage", serverUsage);
                urlToCdm.Append(emailServerURL + "?" + queryString.ToString());
                string updateUrlDynamicString = urlToCdm.ToString();
                editEmail.AddParameter("updateUrlDynamic", updateUrlDynamicString);
            }

            if (mcoRequest.RequestOperationType == RequestOperationType.Set)
            {
                // Every child named SMTPServerSettings gets a new ServerUsage block. Name is added
                // only when one is not already present, so a Name supplied by the caller is kept.
                Mco eachMco = McoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("EmailServer"));
                var eachMcores = eachMco.Value as List<Mco>;                   
                eachMcores.ToList().ForEach(x =>
                {
                    if (x.Name.Equals("SMTPServerSettings"))
                    {
                        var smtpSChilds = x.Value as List<Mco>;
                        smtpSChilds.Add(ProcessserverUsage());
                        if(!smtpSChilds.Any(mco =>mco.Name.Equals("Name")))
                        {
                            smtpSChilds.Add(NameValue());
                        }
                    }                       
                });
            }
            return true;
        }

        /// <summary>
        /// Builds the ServerUsage complex Mco, whose three Boolean children mark the server for
        /// email only: Email true, Fax false, AutomatedEmail false.
        /// </summary>
        public Mco ProcessserverUsage()
        {
            Log.Debug("Executing ProcessserverUsage");
            var serverUsageMco = FrameMco("ServerUsage", "", McoType.Complex, CapabilityValueType.McoSet, "serverUsage");
            var emailMco = FrameMco("Email", "true", McoType.Simple, CapabilityValueType.Bool, "email");
            var faxMco = FrameMco("Fax", "false", McoType.Simple, CapabilityValueType.Bool, "fax");
            var automatedEmailMco = FrameMco("AutomatedEmail", "false", McoType.Simple, CapabilityValueType.Bool, "automatedEmail");
            var childMco = new List<Mco>();
            childMco.Add(emailMco);
            childMco.Add(faxMco);
            childMco.Add(automatedEmailMco);
            serverUsageMco.Value = childMco;
            return serverUsageMco;
        }

        /// <summary>
        /// Supplies the default Name child, with the literal value 'name', for a Set request that
        /// carries no Name of its own.
        /// </summary>
        public Mco NameValue()
        {
            Log.Debug("Executing NameValue");
            return FrameMco("Name", "name", McoType.Simple, CapabilityValueType.String, "name");
        }
        /// <summary>
        /// Creates an Mco whose metadata has a relative identifier set to path, an empty relative
        /// category, version start 0.0, and ReadWrite access with the given value type.
        /// </summary>
        private static Mco FrameMco(string mcoName, object value, McoType type, CapabilityValueType mcoType, string path)
        {
            return new Mco(mcoName, value, type)
            {
                Metadata = new McoMetadata(new Metadata
                {
                    Identifier = new Identifier { relative = true, relativeSpecified = true, Value = path },
                    Category = new Category { relative = true, relativeSpecified = true, Value = "" },
                    MCVersion = new MCVersion { Start = "0.0" },
                    Capability = new Capability { Access = CapabilityAccess.ReadWrite, ValueType = mcoType },
                })
            };
        }
    }
}
