/*
 * Reads a device's model name over SNMP by querying several OIDs: a standard one, vendor-specific
 * ones, and the Bitronics one, whose value is a semicolon-separated string parsed for MDL and DES
 * fields. Each read is stored in deviceModelList as a ModelNameResponse holding either the trimmed
 * name or the caught exception, so one failed OID does not stop the others. Execute then picks a
 * result: a name matching the known identity model, or else the first usable name in a fixed
 * priority order. When no OID yields any name, it rethrows one recorded error chosen by type
 * priority, or it records every response in the result details and returns an empty name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace MelteRo.Steps
{
    using EapNetworkLib;
    using MelteRo.Pipes;

    internal class PipelineStepGetModelName : PipelineStep
    {

        /// <summary>
        /// When nothing has been assigned, the getter falls back to NetworkManager.Instance, so a
        /// substitute manager only needs to be set before Execute runs.
        /// </summary>
        internal INetworkManagerSnmp SnmpManager
        {
            private get
            {
                return snmpManager ?? NetworkManager.Instance;
            }
            set
            {
                snmpManager = value;
            }
        }

        /// <summary>
        /// Keyed by OID, except the MDL and DES entries, which are keyed by the Bitronics OID with
        /// "MDL" or "DES" appended.
        /// </summary>
        private readonly Dictionary<string, ModelNameResponse> deviceModelList = new Dictionary<string, ModelNameResponse>();

        private const string PrinterModelSnmpConsumer = ".1.3.6.1.4.1.11.2.3.9.4.2.1.1.3.2.0";
        private const string PrinterModelSnmp = ".1.3.6.1.2.1.25.3.2.1.3.1";
        private const string PrinterModelSnmpCanon = ".1.3.6.1.4.1.1602.1.1.1.1.0";
        private const string PrinterModelSnmpZebra = ".1.3.6.1.4.1.10642.1.1.0";
        private const string Bitronics = ".1.3.6.1.4.1.11.2.3.9.1.1.7.0";

        private const string OctetString = "OctetString";
        private const string HPProprietaryOctetString = "HPProprietaryOctetString";
        private INetworkManagerSnmp snmpManager;

        /// <summary>
        /// Every read happens before any choice is made, so the error and name lists below cover
        /// all OIDs.
        /// </summary>
        protected override bool Execute(out object stepResult)
        {
            deviceModelList.Add(PrinterModelSnmpConsumer, GetModelName(PrinterModelSnmpConsumer, HPProprietaryOctetString));
            deviceModelList.Add(PrinterModelSnmp, GetModelName(PrinterModelSnmp, OctetString));
            deviceModelList.Add(PrinterModelSnmpCanon, GetModelName(PrinterModelSnmpCanon, OctetString));
            deviceModelList.Add(PrinterModelSnmpZebra, GetModelName(PrinterModelSnmpZebra, OctetString));
            AddModelNamesFromBitronics();

            // An entry is either an error or a name, because GetModelName sets Error only in its
            // catch block, so these two lists do not overlap.
            var errorList = deviceModelList.Where(x => x.Value.Error != null).ToList();
            var modelNameList = deviceModelList.Where(x => !string.IsNullOrEmpty(x.Value.ModelName)).ToList();

            // This branch runs only when no OID gave a non-empty name. Errors are checked in this
            // fixed order, so a timeout is reported ahead of a socket or connection failure, even
            // if both occurred.
            if (!modelNameList.Any())
            {
                var exception = errorList.FirstOrDefault(x => x.Value.Error is EapSnmpTimeoutException);
                // FirstOrDefault on KeyValuePair returns a default pair whose Value is null when
                // nothing matches, which is what this test relies on.
                if (exception.Value != null)
                {
                    throw exception.Value.Error;
                }

                exception = errorList.FirstOrDefault(x => x.Value.Error is EapSnmpOverHttpTimeoutException);
                if (exception.Value != null)
                {
                    throw exception.Value.Error;
                }

                var snmpOverWppException = errorList.FirstOrDefault(x => x.Value.Error is EapSnmpOverWppNotSupportedException);
                if (snmpOverWppException.Value != null)
                {
                    throw snmpOverWppException.Value.Error;
                }

                var eapOAuthAccessException = errorList.FirstOrDefault(x => x.Value.Error is EapOAuthAccessException);
                if (eapOAuthAccessException.Value != null)
                {
                    throw eapOAuthAccessException.Value.Error;
                }

                var snmpSocketException = errorList.FirstOrDefault(x => x.Value.Error is SnmpSocketException);
                if (snmpSocketException.Value != null)
                {
                    throw snmpSocketException.Value.Error;
                }

                var socketException = errorList.FirstOrDefault(x => x.Value.Error is SocketException);
                if (socketException.Value != null)
                {
                    throw socketException.Value.Error;
                }
    
                var connectionException = errorList.FirstOrDefault(x => x.Value.Error is EapConnectionException);
                if (connectionException.Value != null)
                {
                    throw connectionException.Value.Error;
                }

                // No error of a listed type was recorded, so the device counts as unrecognizable:
                // the step still succeeds, with an empty name and the raw responses written to the
                // result details.
                ConstructResultDetails();
                Log.DebugFormat("General Exception for all OIDs in GetModelName PipelineStep. Returning as unrecognizable device");
                stepResult = "";
                return true;
            }

            // A model already known from the identity wins when any read name equals it ignoring
            // case, and the read value is returned with its own casing.
            if (!string.IsNullOrEmpty(Pipeline.Access.Identity.DeviceModel))
            {
                foreach (var item in modelNameList)
                {
                    if (string.Equals(item.Value.ModelName, Pipeline.Access.Identity.DeviceModel, StringComparison.InvariantCultureIgnoreCase))
                    {
                        stepResult = item.Value.ModelName;
                        return true;
                    }
                }
            }

            // When the identity gives no match, the priority order is the consumer OID, then the
            // standard OID, then the Bitronics MDL field. The DES field is used only by the
            // identity match above and in the result details.
            var consumer = modelNameList.FirstOrDefault(x => x.Key.Equals(PrinterModelSnmpConsumer) && x.Value != null);
            var snmp = modelNameList.FirstOrDefault(x => x.Key.Equals(PrinterModelSnmp) && x.Value != null);
            var canon = modelNameList.FirstOrDefault(x => x.Key.Equals(PrinterModelSnmpCanon) && x.Value != null);
            var zebra = modelNameList.FirstOrDefault(x => x.Key.Equals(PrinterModelSnmpZebra) && x.Value != null);
            var bitronics = modelNameList.FirstOrDefault(x => x.Key.Equals(Bitronics + "MDL") && x.Value != null);

            // Placeholder replies such as "NotSupported" are skipped here, so the next OID in the
            // priority order is tried.
            if (!string.IsNullOrEmpty(consumer.Value?.ToString()) && !IsNotSupportedResult(consumer.Value.ModelName))
            {
                stepResult = consumer.Value.ModelName;
                return true;
            }

            if (!string.IsNullOrEmpty(snmp.Value?.ToString()) && !IsNotSupportedResult(snmp.Value.ModelName))
            {
                // A standard value naming Canon or Zebra is replaced by the vendor value; if that
                // vendor read gave no name, the standard value is kept.
                if (snmp.Value.ModelName.Contains("Canon"))
                {
                    stepResult = canon.Value?.ModelName ?? snmp.Value.ModelName;
                    return true;
                }
                else if (snmp.Value.ModelName.Contains("Zebra"))
                {
                    stepResult = zebra.Value?.ModelName ?? snmp.Value.ModelName;
                    return true; 
                }
                else
                {
                    stepResult = snmp.Value.ModelName;
                    return true;
                }
            }

            // The MDL entry holds the whole raw Bitronics string when the MDL pattern did not
            // match.
            if (bitronics.Value != null && !IsNotSupportedResult(bitronics.Value.ModelName))
            {                
                stepResult = bitronics.Value.ModelName;
                return true;
            }

            // Every name found was a placeholder, so this is handled like the all-failed case, but
            // without rethrowing any error.
            ConstructResultDetails();
            stepResult = "";
            return true;
        }


        /// <summary>
        /// Overwrites empty or null names in deviceModelList with "Empty" or "null", so it must run
        /// only after the chosen result is fixed. For example, two OIDs that timed out with the
        /// same message, plus one empty reply, give "Failed to read DeviceModelName –
        /// &lt;message&gt;,Empty response(s)", because Distinct removes the repeated message.
        /// </summary>
        private void ConstructResultDetails()
        {
            var resultList = new List<string>();
            foreach (var model in deviceModelList)
            {
                if (model.Value.Error != null)
                {
                    resultList.Add(model.Value.Error.Message);
                    Log.DebugFormat("Failed to read DeviceModelName- " + model.Value.Error.Message + " from " + model.Key);
                }
                else
                {
                    if (model.Value.ModelName == string.Empty)
                    {

                        model.Value.ModelName = "Empty";
                    }
                    if (model.Value.ModelName == null)
                    {
                        model.Value.ModelName = "null";
                    }
                    resultList.Add(model.Value.ModelName);
                    Log.DebugFormat("Failed to read DeviceModelName- " + model.Value.ModelName + " from " + model.Key);
                }

            }
            resultList = resultList.Distinct().ToList();
            var result = "Failed to read DeviceModelName – " + string.Join(",", resultList) + " response(s)";
            Pipeline.ConfigItemResponse.ResultDetails.Add("GetPrinterModelRawSnmp", result);
        }

        /// <summary>
        /// Callers pass names already filtered as non-empty, so modelName is not null here.
        /// </summary>
        private static bool IsNotSupportedResult(string modelName)
        {
            return modelName.Equals("NotSupported", StringComparison.InvariantCultureIgnoreCase)
                || modelName.Equals("NoSuchInstanceException", StringComparison.InvariantCultureIgnoreCase)
                || modelName.Equals("NoSuchObjectException", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// This method retrieves bitronics string & parses it to pick MDL and DES values.
        /// </summary>
        private void AddModelNamesFromBitronics()
        {
            // A failed read is stored under the plain Bitronics key. A successful one is stored
            // only as its MDL and DES entries, or as the plain key when the value is empty.
            var octetStringModelName = GetModelName(Bitronics, OctetString);
            if (octetStringModelName.Error != null)
            {
                deviceModelList.Add(Bitronics, octetStringModelName);
            }
            else
            {
                AddModelNameFromPattern(octetStringModelName.ModelName, "MDL:([^;]*);");
                AddModelNameFromPattern(octetStringModelName.ModelName, "DES:([^;]*);");
            }
        }

        /// <summary>
        /// Example: the value "MDL:ABC 123;DES:Desc;" with pattern "MDL:([^;]*);" matches "MDL:ABC
        /// 123;". Splitting on ':' gives "ABC 123;", and trimming gives "ABC 123", which is stored
        /// under the Bitronics OID plus "MDL".
        /// </summary>
        private void AddModelNameFromPattern(string modelName, string pattern)
        {
            if (string.IsNullOrEmpty(modelName))
            {
                // The indexer is used here rather than Add, so handling an empty value once for
                // each pattern does not fail on a duplicate key.
                deviceModelList[Bitronics] = new ModelNameResponse { ModelName = modelName };
                return;
            }
            var match = Regex.Match(modelName, pattern);
            // An empty match.Value means the pattern was not found, and that case falls through to
            // storing the unparsed string.
            var suffix = match.Value.Equals("") ? null : match.Value.Split(new[] { ':' });
            if (suffix != null && suffix.Length >= 2)
            {
                deviceModelList.Add(Bitronics + pattern.Split(new[] { ':' })[0], new ModelNameResponse()
                {
                    ModelName = suffix[1]?.TrimEnd(new[] { ';' })?.Trim()
                });
                return;
            }
            // Without a parsed field, the whole raw string is kept as the name, so the MDL choice
            // in Execute may return the full Bitronics string.
            deviceModelList.Add(Bitronics + pattern.Split(new[] { ':' })[0], new ModelNameResponse { ModelName = modelName });
        }

        private ModelNameResponse GetModelName(string oid, string oidType)
        {
            var modelNameResponse = new ModelNameResponse();

            try
            {
                // A null reply stays null, because of the null-conditional Trim, and Execute then
                // treats it as no name.
                modelNameResponse.ModelName = SnmpManager.GetSnmpValue(Pipeline, oid, oidType)?.Trim();
            }
            catch (EapOAuthAccessException)
            {
                throw;
            }
            catch (EapInvalidSnmpV3CredentialsException)
            {
                Log.ErrorFormat("Invalid SnmpV3Credentials exception caught in PipelineStep GetModelName");
                throw;
            }
            catch (EapSnmpV3FipsComplianceException)
            {
                throw;
            }
            catch (Exception exception)
            {
                // An authorization failure that arrives as a general exception is turned into the
                // SNMPv3 credentials exception, so it also ends the step. Every other exception is
                // only recorded, and the step goes on with the other OIDs.
                if (exception.Message != null && exception.Message.Contains("AuthorizationError"))
                {
                    Log.ErrorFormat("Invalid SnmpV3Credentials exception caught in PipelineStep GetModelName - AuthorizationError");
                    throw new EapInvalidSnmpV3CredentialsException(exception.Message);
                }
                else
                {
                    modelNameResponse.Error = exception;
                }
            }
            return modelNameResponse;
       }
    }
}
