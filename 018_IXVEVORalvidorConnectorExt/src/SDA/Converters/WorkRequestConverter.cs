/*
 * Converts an SNMP v1/v2c request into a PML work request. It lists every requested OID, and for
 * set operations it also packs each value and its type.
 */
using IXVEVO.Ralvidor.CommunicationLibrary.Snmp;
using IXVEVO.Ralvidor.Connector.Base.SDA.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace IXVEVO.Ralvidor.Connector.Ext.SDA.Converters
{
    public static class WorkRequestConverter
    {
        public static WorkRequest CreatePmlWorkRequest(V1V2CRequestMessage request)
        {
            // The OID list is filled for every operation, not only for set.
            var oidList = new Collection<string>();
            var variablesList = request.Variables.ToList();
            foreach (ISnmpVariable variable in variablesList)
            {
                oidList.Add(variable.ObjectIdentifier);
            }

            var content = string.Empty;
            var type = string.Empty;

            // Get-type requests leave content and type as empty strings.
            if (request.Operation.ToString().Equals("set", StringComparison.OrdinalIgnoreCase))
            {
                for (int i = 0; i < variablesList.Count; i++)
                {
                    var variable = variablesList[i];
                    var contentType = variable.SnmpOidType.ToString();

                    string encodedContent;
                    // Byte arrays are Base64-encoded directly. Any other value is encoded from the
                    // UTF-8 bytes of its ToString text.
                    var variableValue = variable.Value as byte[];
                    if (variableValue != null)
                    {
                        encodedContent = Convert.ToBase64String(variableValue);
                    }
                    else
                    {
                        byte[] byteValue = System.Text.Encoding.UTF8.GetBytes(variable.Value.ToString());
                        encodedContent = Convert.ToBase64String(byteValue);
                    }

                    // Values and types are joined by commas in the same order, so position n in
                    // content matches position n in type. For example, two values give
                    // "QQ==,Qg==".
                    if (i == variablesList.Count - 1)
                    {
                        content += encodedContent;
                        type += contentType;
                    }
                    else
                    {
                        content += encodedContent + ",";
                        type += contentType + ",";
                    }
                }
            }

            var workRequest = new PmlWorkRequest
            {
                Content = content,
                ContentType = type,
                Operation = request.Operation.ToString(),
                OidList = oidList,
            };
            // A new GUID with its hyphens removed, which gives 32 hex characters.
            workRequest.WorkItemId = Guid.NewGuid().ToString().Replace("-", string.Empty);

            return workRequest;
        }
    }
}
