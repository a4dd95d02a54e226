/*
 * Builds SNMP v1/v2c response messages. Some responses mark every requested OID as missing. Others
 * convert each work result through SnmpSdaResultConverter, keep the first failing position and set
 * the message error from it. Version3 is rejected.
 */
using IXVEVO.Ralvidor.CommunicationLibrary.Snmp;
using IXVEVO.Ralvidor.Connector.Base.SDA.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Ralvidor.Connector.Ext.SDA.Converters
{
    public static class V1V2CResponseMessageConverter
    {
        /// <summary>
        /// Copies community, message id and error from the request and adds one variable per
        /// conversion, in order.
        /// </summary>
        public static V1V2CResponseMessage CreateUnsupportedOidResponse(V1V2CRequestMessage request, IReadOnlyCollection<SnmpLedmConversion> snmpLedmConversions)
        {
            V1V2CResponseMessage response = CreateResponseMessage(request.Version);
            response.Community = request.Community;
            response.MessageId = request.MessageId;
            response.Error = request.Error;

            var variables = new List<ISnmpVariable>(snmpLedmConversions.Count);
            variables.AddRange(snmpLedmConversions.Select((conversion => CreateNoSuchObjectSnmpVariable(request.Operation, conversion))));
            response.Variables = variables;
            return response;
        }

        /// <summary>
        /// Item positions are 1-based. For example, with three items where the second fails,
        /// errorIndex is 2.
        /// </summary>
        public static V1V2CResponseMessage CreateResponseData<T>(V1V2CResponseMessage response, IEnumerable<T> responses, SnmpVersion version)
        {
            var responseVariables = new List<ISnmpVariable>();
            var index = 1;
            var errorIndex = -1;
            var errorOccured = false;
            foreach (var item in responses)
            {
                SnmpSdaResult result = null;

                // Only PmlSnmpData and LedmSnmpConverted items are converted. Other types add no
                // variable but still advance index.
                var pmlResponse = item as PmlSnmpData;
                if (pmlResponse != null)
                {
                    // After the first failure, errorOccured is passed as hasError. Under Version1
                    // this turns every later item into an error as well.
                    result = SnmpSdaResultConverter.CreateResponseVariable(pmlResponse.Oid, pmlResponse.ContentType, pmlResponse.Value, version, errorOccured);
                }
                else
                {
                    var ledmResponse = item as LedmSnmpConverted;
                    if (ledmResponse != null)
                    {
                        result = SnmpSdaResultConverter.CreateResponseVariable(ledmResponse.Oid, ledmResponse.OidValue, version, errorOccured);
                    }
                }

                if (result != null)
                {
                    if (result.HasError)
                    {
                        errorOccured = true;
                        // Only the first failure sets the index. Later failures leave it
                        // unchanged.
                        if (errorIndex == -1)
                        {
                            errorIndex = index;
                        }
                    }
                }

                if (result != null)
                {
                    responseVariables.Add(result.SnmpVariable);
                }

                index++;
            }

            if (errorOccured)
            {
                // The message error is set only when something failed. Otherwise the response
                // keeps its existing error.
                response.Error = SnmpSdaResult.CreateError(version, errorIndex);
            }

            response.Variables = responseVariables;
            return response;
        }

        public static V1V2CResponseMessage CreateResponseMessage(SnmpVersion version)
        {
            switch (version)
            {
                case SnmpVersion.Version1:
                    return Resources.MessageClient.MessageFactory.CreateV1Response();
                case SnmpVersion.Version2C:
                    return Resources.MessageClient.MessageFactory.CreateV2CResponse();
                case SnmpVersion.Version3:
                    // Version3 and any unknown version both throw.
                    throw new ArgumentOutOfRangeException("version");
                default:
                    throw new ArgumentOutOfRangeException("version");
            }
        }

        private static ISnmpVariable CreateNoSuchObjectSnmpVariable(SnmpOperation operation, SnmpLedmConversion conversion)
        {
            // For Get-type operations the OID is reported as missing.
            if (operation != SnmpOperation.GetNext)
            {
                return Resources.MessageClient.VariableFactory.CreateNoSuchObjectException(conversion.Oid);
            }

            // GetNext answers with the OID from CreateGetNextOid and an empty octet string.
            return Resources.MessageClient.VariableFactory.CreateOctetString(Resources.CreateGetNextOid(conversion.Oid), string.Empty);
        }
    }
}
