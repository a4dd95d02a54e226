/*
 * Reads one SNMP value from the device for a pipeline step and turns SNMP failures into step
 * outcomes. Execute takes oid and oidtype from Pipeline.Parameters and, when Operand names a
 * community override, builds v1/v2 credentials from the step's own parameters. It passes them to
 * SnmpManager.GetSnmpValue. A success stores the raw value with ConditionCode false; ignorable
 * failures return true with an empty result and ConditionCode true; other failures add result
 * details and throw. HasSnmpV3CredentialsAndSnmpV1V2Access, with HasReadOrReadWriteAccess, decides
 * whether an override may run on a device that holds SNMPv3 credentials.
 */
namespace MelteRo.Steps
{
    using System;
    using System.Linq;
    using MelteRo.Pipes;
    using EapNetworkLib;
    using EapXmlRepository;
    using McoTranslation.Message;

    /// <summary>
    /// The Get SNMP Pipeline Step retrieves a value from an SNMP OID.
    /// The specified value may be a hex value that requires translation using a hash table.
    /// Or it may be an integer that requires translating using a state table.
    /// The pipeline definition file specifies the oid to retrieve.
    /// </summary>
    internal class PipelineStepGetSnmp : PipelineStep
    {
        /// <summary>
        /// Operand values that replace the device's stored community with one built from the
        /// matchValue and password parameters; they also change how a timeout is handled below.
        /// </summary>
        private const string ReadCommunityNameOverride = "ReadCommunityNameOverride";
        private const string ReadWriteCommunityNameOverride = "ReadWriteCommunityNameOverride";

        /// <summary>
        /// Holds the latest failure text; each SnmpSettingException overwrites it, first with the
        /// logged model summary and, on the generic path, with the message carried by
        /// EapInternalServerErrorException.
        /// </summary>
        private string error = string.Empty;
        private INetworkManagerSnmp snmpManager;

        /// <summary>
        /// Lets another INetworkManagerSnmp be supplied; while none is set, each read of the
        /// private getter falls back to NetworkManager.Instance.
        /// </summary>
        internal INetworkManagerSnmp SnmpManager
        {
            private get { return this.snmpManager ?? NetworkManager.Instance; }

            set { this.snmpManager = value; }
        }

        /// <summary>
        /// Executes the Get SNMP step.
        /// </summary>
        /// <param name="stepResult">Output parameter returning the step result details.</param>
        /// <returns>Returns true if the step succeeded.  Returns false if the step failed.</returns>
        protected override bool Execute(out object stepResult)
        {
            object oidObject;
            // A missing oid parameter leaves oidObject null, and the cast below passes that null
            // on to the manager.
            Pipeline.Parameters.TryGetValue("oid", out oidObject);

            object oidTypeObject;
            if (!Pipeline.Parameters.TryGetValue("oidtype", out oidTypeObject))
            {
                oidTypeObject = "OctetString";
            }

            var oid = (string)oidObject;
            var oidType = (string)oidTypeObject;

            // To cut the log size, we will log only the last 6 values in the dotted stirng.
            var arr = oid?.Split(new char[] { '.' });
            // For example 1.3.6.1.2.1.1.4.0 has nine parts and is logged as 1.2.1.1.4.0; a null
            // oid stays null because the lifted comparison with 6 is false.
            var shortenedOid = arr?.Count() > 6 ? string.Join(".", arr, arr.Length - 6, 6) : oid;

            NetLibDeviceCredentials deviceCredentials = null;
            bool madeUpCredentials = false;
            // Only the two override operands reach this block; for any other Operand
            // deviceCredentials stays null and madeUpCredentials stays false.
            if (this.Operand == ReadCommunityNameOverride || this.Operand == ReadWriteCommunityNameOverride)
            {
                // The override runs when the device has no SNMPv3 credentials, or has them and its
                // model still reports v1 read or read-write access; otherwise the step reports
                // DISABLED.
                if (this.HasSnmpV3CredentialsAndSnmpV1V2Access() || !Pipeline.Access.Credentials.HasSnmpV3Credentials)
                {
                    madeUpCredentials = true;
                    object matchValueObject;
                    Pipeline.Parameters.TryGetValue("matchValue", out matchValueObject);
                    // matchValue defaults to public when absent; a non-string value turns into
                    // null through the as cast.
                    string snmpCommunity = matchValueObject == null ? "public" : matchValueObject as string;

                    object passwordObject;
                    Pipeline.Parameters.TryGetValue("password", out passwordObject);
                    string password = passwordObject as string;

                    // A string password takes precedence over matchValue, so matchValue abc with
                    // password xyz queries with community xyz.
                    if (password != null)
                    {
                        snmpCommunity = password;
                    }

                    deviceCredentials = new NetLibDeviceCredentials();
                    switch (this.Operand)
                    {
                        case ReadCommunityNameOverride:
                            deviceCredentials.SnmpReadCommunityName = snmpCommunity;
                            break;
                        case ReadWriteCommunityNameOverride:
                            // The read-write override also marks the credential status as Reading
                            // alongside the read-write community name.
                            deviceCredentials.SnmpV1V2ReadWriteReadStatus = NetLibDeviceCredentials.NetLibCredentialStatus.Reading;
                            deviceCredentials.SnmpReadWriteCommunityName = snmpCommunity;
                            break;
                    }
                }
                else
                {
                    // With SNMPv3 credentials and v1/v2 access disabled or not reported, the step
                    // succeeds without touching the device, returning DISABLED with ConditionCode
                    // true.
                    Pipeline.ConditionCode = true;
                    stepResult = "DISABLED";
                    PipelineStep.Log.DebugFormat("  PipelineStep #{0} GetSnmp SNMPv1v2 disabled.  Returning DISABLED.", Pipeline.ExecuteNextOrderNumber);
                    return true;
                }
            }

            try
            {
                // deviceCredentials is null here unless an override was built above.
                var value = this.SnmpManager.GetSnmpValue(Pipeline, oid, oidType, deviceCredentials);

                Pipeline.ConditionCode = false;
                stepResult = value;
                PipelineStep.Log.DebugFormat("  PipelineStep #{0} GetSnmp raw: {1} = {2}", Pipeline.ExecuteNextOrderNumber, oid,
                    Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(value));
                return true;
            }
            catch (SnmpSettingException se)
            {
                // Logged at Info before any decision, so even ignored SNMP errors leave a trace
                // with the device model.
                this.error = " src=GetSnmp, model name=" + Pipeline.Access.Identity?.DeviceModel + (se.InnerException != null ? " with inner exception message=" + se.InnerException.Message : string.Empty);
                PipelineStep.Log.Info(this.error);
                // IgnoreExceptions turns any SnmpSettingException into a successful step with an
                // empty result, before details are added or the error is translated.
                if (IgnoreExceptions)
                {
                    stepResult = string.Empty;
                    Pipeline.ConditionCode = true;
                    PipelineStep.Log.DebugFormat("  PipelineStep #{0} GetSnmp raw ignored exception due to Operand=IgnoreExceptions.", Pipeline.ExecuteNextOrderNumber + ". Ignored exception: " + se.Message);
                    return true;
                }

                this.AddResultDetails("src=GetSnmp, " +
                    (se.InnerException != null ? " with inner exception message=" + se.InnerException.Message : (se.Message != null ? " with exception message = " + se.Message : string.Empty)) +
                    " and exception oid ends with " +
                    shortenedOid);

                Pipeline.ConditionCode = false;
                // Translation order: NoSuchName conditions become EapItemNotSupportedException, a
                // message containing AuthorizationError becomes EapSnmpTimeoutException, and
                // anything else becomes EapInternalServerErrorException.
                if (se.NoSuchNameToItemNotSupported())
                {
                    PipelineStep.Log.Debug("  src=GetSnmp, method=NoSuchNameToItemNotSupported, address=" + Pipeline.Access.Address + ", message=Converted NoSuch to ItemNotSupported for model " +
                      Pipeline.Access.Identity?.DeviceModel + " and oid" + oid);
                    stepResult = string.Empty;
                    throw new EapItemNotSupportedException();
                }
                else if (se.Message.Contains("AuthorizationError"))
                {
                    // Thrown from inside a catch clause, this exception leaves the method and is
                    // not handled by the EapSnmpTimeoutException clause of the same try, so the
                    // madeUpCredentials check there does not apply to it.
                    throw new EapSnmpTimeoutException(se.Message);
                }
                else
                {
                    stepResult = string.Empty;
                    this.error = "  src=GetSnmp, method=Execute, address=" + Pipeline.Access.Address + ", message=SNMP GetSettingValue failed" + (string.IsNullOrEmpty(oid) ? string.Empty : "for OID =" + oid) + (string.IsNullOrEmpty(se.Message) ? string.Empty : " with exception message=" + se.Message + (se.InnerException != null ? " with inner exception message=" + se.InnerException.Message : string.Empty));
                    PipelineStep.Log.Error(this.error);
                    throw new EapInternalServerErrorException(this.error);
                }
            }
            catch (EapSnmpOverHttpTimeoutException)
            {
                // SNMP over HTTP timeouts and SNMP over Wpp not supported errors are swallowed
                // only with IgnoreExceptions; otherwise they are rethrown unchanged.
                if (IgnoreExceptions)
                {
                    stepResult = string.Empty;
                    Pipeline.ConditionCode = true;
                    PipelineStep.Log.DebugFormat("  src=GetSnmp, method=Execute, address=" + Pipeline.Access.Address + "PipelineStep #{0} GetSnmp ignored SNMP over HTTP timeout.", Pipeline.ExecuteNextOrderNumber);
                    return true;
                }

                throw;
            }
            catch (EapSnmpOverWppNotSupportedException)
            {
                if (IgnoreExceptions)
                {
                    stepResult = string.Empty;
                    Pipeline.ConditionCode = true;
                    PipelineStep.Log.DebugFormat("  src=GetSnmp, method=Execute, address=" + Pipeline.Access.Address + "PipelineStep #{0} GetSnmp ignored SNMP over Wpp not supported.", Pipeline.ExecuteNextOrderNumber);
                    return true;
                }

                throw;
            }
            catch (EapSnmpTimeoutException etimeEx)
            {
                // A timeout is rethrown with result details only when no override credentials were
                // built and IgnoreExceptions is off; otherwise it yields an empty successful
                // result with ConditionCode true.
                if (!madeUpCredentials && !IgnoreExceptions)
                {
                    this.AddResultDetails("src= GetSnmp, " +
                    (etimeEx.InnerException != null ? " with inner exception message=" + etimeEx.InnerException.Message : (etimeEx.Message != null ? " with exception message = " + etimeEx.Message : string.Empty)) +
                    " and exception oid ends with " +
                    shortenedOid);

                    throw;
                }
                else
                {
                    stepResult = string.Empty;
                    Pipeline.ConditionCode = true;
                    PipelineStep.Log.DebugFormat("  src=GetSnmp, method=Execute, address=" + Pipeline.Access.Address + "PipelineStep #{0} GetSnmp raw ignored timeout due to Operand={1}.", Pipeline.ExecuteNextOrderNumber, this.Operand);
                    return true;
                }
            }
        }

        /// <summary>
        /// Compares case-insensitively, so Read and READWRITE both count; null, empty or any other
        /// text such as disable gives false.
        /// </summary>
        private static bool HasReadOrReadWriteAccess(string access)
        {
            return !string.IsNullOrEmpty(access) && (access.Equals("read", StringComparison.InvariantCultureIgnoreCase) || access.Equals("readwrite", StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Returns true only when the device has SNMPv3 credentials and its model's
        /// SnmpVersionSupport reports v1 access. A missing DeviceResponse or ModelId leaves the
        /// access empty and gives false; an empty SnmpVersionSupport also gives false, after
        /// logging and adding a result detail.
        /// </summary>
        private bool HasSnmpV3CredentialsAndSnmpV1V2Access()
        {
            string v1v2Access = string.Empty;
            if (Pipeline.Access.Credentials != null && Pipeline.Access.Credentials.HasSnmpV3Credentials)
            {
                if (Pipeline.DeviceResponse != null && Pipeline.DeviceResponse.ModelId != null)
                {
                    string snmpAccessState = Pipeline.DeviceResponse.ModelId.SnmpVersionSupport;

                    if (string.IsNullOrEmpty(snmpAccessState))
                    {
                        string errMessage = string.Format("Snmp V3 credentials are set but failed to retrieve the SNMPv1/v2 access state. Device address=" + Pipeline.Access.Address);

                        PipelineStep.Log.Debug(errMessage);
                        this.AddResultDetails(errMessage);
                        return false;
                    }

                    // V1rw is checked first: a state holding V1rw yields readwrite, one holding
                    // only V1ro yields read, and anything else, such as V3 alone, yields disable.
                    v1v2Access = snmpAccessState.Contains("V1rw") ? "readwrite" : snmpAccessState.Contains("V1ro") ? "read" : "disable";
                }

                return PipelineStepGetSnmp.HasReadOrReadWriteAccess(v1v2Access);
            }

            return false;
        }
    }
}
