/*
 * Holds one request on its way to the device, as raw SNMP, LEDM or PML work, together with its
 * response. For LEDM, only conversions that are not marked "NOTSUPPORTED" are sent. On the first
 * read, the response is expanded back to every requested OID, in order.
 */
using IXVEVO.Ralvidor.CommunicationLibrary.Snmp;
using IXVEVO.Ralvidor.Connector.Base.SDA.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Ralvidor.Connector.Ext.SDA.Converters
{
    public class WorkRequestEntity
    {
        /// <summary>
        /// The subset of SnmpLedmConversions actually sent. Response values line up with this list,
        /// in the same order.
        /// </summary>
        private readonly List<SnmpLedmConversion> SupportedConversions;

        private WorkResponse _workResponse;

        private bool _ledmResponseMerged;

        public WorkRequest WorkRequest { get; private set; }

        public WorkRequestType WorkRequestType { get; private set; }

        public List<SnmpLedmConversion> SnmpLedmConversions { get; private set; }

        public bool HasSupportedOids => (SupportedConversions?.Count ?? 0) > 0;

        /// <summary>
        /// True when some requested conversions were left out of the LEDM request.
        /// </summary>
        public bool HasUnsupportedOids => (SupportedConversions?.Count ?? 0) < SnmpLedmConversions.Count;

        public WorkResponse WorkResponse
        {
            get
            {
                if (_workResponse == null)
                {
                    return null;
                }

                if (WorkRequestType == WorkRequestType.Ledm)
                {
                    // The stored LEDM response is rebuilt once, on the first read, so that unsupported OIDs
                    // are filled back into their original positions.
                    if (!_ledmResponseMerged)
                    {
                        _workResponse = CreateLedmWorkResponse(_workResponse as LedmHttpWorkResponse);
                        _ledmResponseMerged = true;
                    }

                    return _workResponse;
                }
                else
                {
                    return _workResponse;
                }
            }

            // Clearing the flag makes the next read merge the new response.
            set
            {
                _workResponse = value;
                _ledmResponseMerged = false;
            }
        }

        /// <summary>
        /// Wraps a raw SNMP body as a Base64 POST request. No conversions exist in this case.
        /// </summary>
        public WorkRequestEntity(byte[] bodyValue)
        {
            var requestValues = new SnmpHttpWorkRequest { Content = Convert.ToBase64String(bodyValue), Method = "POST" };
            requestValues.WorkItemId = Guid.NewGuid().ToString().Replace("-", string.Empty);
            WorkRequest = requestValues;
            WorkRequestType = WorkRequestType.Snmp;
        }

        public WorkRequestEntity(V1V2CRequestMessage request, WorkRequestType workRequestType)
        {
            WorkRequestType = workRequestType;
            if (WorkRequestType == WorkRequestType.Ledm)
            {
                SnmpLedmConversions = SnmpLedmConversionConverter.ConvertSnmpVariables(request.Variables.ToList());
                // A conversion is kept if it has no requested objects, or if its first requested
                // object is not "NOTSUPPORTED".
                SupportedConversions = SnmpLedmConversions.Where(convertedOid => convertedOid.RequestedObject.ToArray().Length == 0 || convertedOid.RequestedObject.ToArray()[0] != "NOTSUPPORTED")?.ToList();
                // If nothing is supported, WorkRequest stays null.
                if (HasSupportedOids)
                {
                    WorkRequest = new LedmHttpWorkRequest { ConversionRequest = SupportedConversions };
                    WorkRequest.WorkItemId = Guid.NewGuid().ToString().Replace("-", string.Empty);
                }
            }
            else if (WorkRequestType == WorkRequestType.Pml)
            {
                WorkRequest = WorkRequestConverter.CreatePmlWorkRequest(request);
            }
        }

        /// <summary>
        /// Walks the original conversions in order. Each supported one takes the next response
        /// value, and each unsupported one gets a NoSuchObject value. For example, with A and C
        /// supported, B unsupported and a response of [a, c], the result is [a, B-missing, c].
        /// </summary>
        public WorkResponse CreateLedmWorkResponse(LedmHttpWorkResponse response)
        {
            if (HasUnsupportedOids)
            {
                var list = new List<LedmSnmpConverted>(SnmpLedmConversions.Count);
                var list2 = response.ValueCollection.ToList();
                int index = 0;
                foreach (SnmpLedmConversion item in SnmpLedmConversions)
                {
                    if (SupportedConversions.Contains(item))
                    {
                        list.Add(list2[index]);
                        index++;
                    }
                    else
                    {
                        // Only the text of the NoSuchObject variable's value is kept, or null if
                        // there is none.
                        var tmp = Resources.MessageClient.VariableFactory.CreateNoSuchObjectException(item.Oid)?.Value?.ToString();
                        var converted = new LedmSnmpConverted { Oid = item.Oid, OidValue = tmp };
                        list.Add(converted);
                    }
                }

                response.ValueCollection = list;
            }

            return response;
        }
    }
}
