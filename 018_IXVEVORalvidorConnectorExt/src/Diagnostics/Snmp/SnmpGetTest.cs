using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.CommunicationLibrary;
using IXVEVO.Ralvidor.Connector.Ext.Credentials;
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;
using IXVEVO.Ralvidor.Connector.Ext.Persist;
using IXVEVO.Ralvidor.CommunicationLibrary.Snmp;
using IXVEVO.Ralvidor.CommunicationLibrary.Snmp.Composite;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Snmp
{
    using IXVEVO.Ralvidor.Connector.Ext.Snmp;

    /// <summary>
    /// Runs an SNMP get of one OID against each known address of the device, recording one case per
    /// credential tried.
    /// </summary>
    public sealed class SnmpGetTest : SnmpTest
    {
        public const string Name = "SnmpGet";
        public const string Description =
            "For each passed SNMP credential, checks if the passed object identifier can be retrieved.";

        public const string SuccessDetailsFormat = "Successfully retrieved {0} within specified {1}ms timeout and {2} retries";
        public const string CredentialsNotFoundFormat = "No {0} credentials found for the device";

        /// <summary>
        /// Result key is source plus credential type, e.g. "Public (V1Read)".
        /// </summary>
        public const string ResultKeyFormat = "{0} ({1})";

        private class CredentialTestSet
        {
            public CredentialTestSet(string Source)
            {
                this.Source = Source;
            }
            public List<TypedSnmpCredentials> Credentials { get; set;  } = new List<TypedSnmpCredentials>();
            public string Source { get; }
        }

        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(SnmpGetTest));

        private readonly ICredentialsHelper credentialsHelper;

        private readonly IDeviceDS deviceDataStore;

        /// <summary>
        /// Set by TryGetDSDevice and read by RunSnmpTest, so the instance holds per-run state.
        /// </summary>
        private DSDevice storedDevice;

        private SnmpGetTest(
       ICompositeSnmp compositeSnmp,
       ICredentialsHelper credentialsHelper,
       IDeviceDS deviceDS)
       : base(compositeSnmp)
        {
            this.credentialsHelper = credentialsHelper;
            this.deviceDataStore = deviceDS;
        }

        public static DeviceDiagnosticTest Create(
            ICompositeSnmp compositeSnmp,
            ICredentialsHelper credentialsHelper,
            IDeviceDS deviceDS)
        {
            return new SnmpGetTest(compositeSnmp, credentialsHelper, deviceDS);
        }

        public override string TestName
        {
            get
            {
                return Name;
            }
        }

        public override string TestDescription
        {
            get
            {
                return Description;
            }
        }

        public override async Task<IEnumerable<DeviceDiagnosticTestResult>> ExecuteAsync(DeviceDiagnosticTestRequest request)
        {
            var results = new List<DeviceDiagnosticTestResult>();

            // Each non-empty address form (host name, IPv4, IPv6) gets its own result, so a device
            // with all three is probed three times.
            if (!string.IsNullOrEmpty(this.Access.HostName))
            {
                var testResult = new DeviceDiagnosticTestResult
                                 {
                                     Name = this.TestName + string.Format(NameExtensionFormat, "HostName"),
                                     Description = this.TestDescription,
                                     Retries = request.Retries,
                                     Timeout = request.Timeout,
                                     InputParameters = request.Parameters
                                 };
                await this.RunSnmpTest(testResult, request, this.Access.HostName);
                results.Add(testResult);
            }

            if (!string.IsNullOrEmpty(this.Access.IPv4Address))
            {
                var testResult = new DeviceDiagnosticTestResult
                                 {
                                     Name = this.TestName + string.Format(NameExtensionFormat, "IPv4Address"),
                                     Description = this.TestDescription,
                                     Retries = request.Retries,
                                     Timeout = request.Timeout,
                                     InputParameters = request.Parameters
                                 };

                await this.RunSnmpTest(testResult, request, this.Access.IPv4Address);
                results.Add(testResult);
            }

            if (!string.IsNullOrEmpty(this.Access.IPv6Address))
            {
                var testResult = new DeviceDiagnosticTestResult
                                 {
                                     Name = this.TestName + string.Format(NameExtensionFormat, "IPv6Address"),
                                     Description = this.TestDescription,
                                     Retries = request.Retries,
                                     Timeout = request.Timeout,
                                     InputParameters = request.Parameters
                                 };

                await this.RunSnmpTest(testResult, request, this.Access.IPv6Address);
                results.Add(testResult);
            }

            return results;
        }

        /// <summary>
        /// Credential choice: passed credentials are used alone; otherwise, when the device
        /// resolves in the store, stored credentials of each tested type plus the public set;
        /// otherwise only the public set.
        /// </summary>
        private async Task RunSnmpTest(DeviceDiagnosticTestResult result, DeviceDiagnosticTestRequest request, string address)
        {
            List<CredentialTestSet> credentialsToTry = new List<CredentialTestSet>();
            // The indexer throws when the request carries no object identifier parameter.
            var oid = request.Parameters[ObjectIdentifierParameter];
            var retries = request.Retries;
            var timeout = request.Timeout;
            if (this.Credentials == null && this.TryGetDSDevice())
            {
                foreach (var type in TestedCredTypes)
                {
                    DeviceCredentials storedCredentials =
                        await this.credentialsHelper.GetCredentialsForRequest(null, this.storedDevice, type);

                    var creds = GetCredentialsToTry(storedCredentials);

                    if (creds.Any())
                    {
                        var set = new CredentialTestSet(type.ToString());

                        foreach (var cred in creds)
                        {
                            set.Credentials.Add(cred);
                        }

                        credentialsToTry.Add(set);
                    }
                    else
                    {
                        // Dictionary.Add throws on a duplicate key, so each credential type may
                        // appear only once in TestedCredTypes.
                        result.Results.Add(type.ToString(), new CaseResult { Name = type.ToString(), Result = NotTestedResult, Details = string.Format(CredentialsNotFoundFormat, type.ToString()) } );
                    }
                }

                // Public is tried even after stored credentials, so results show whether the
                // device answers the default community as well.
                credentialsToTry.Add(SnmpGetTest.CreatePublicCredentialSet());
            }
            else if (this.Credentials != null)
            {
                var set = new CredentialTestSet("PassedCredentials");
                set.Credentials = GetCredentialsToTry(this.Credentials).ToList();

                credentialsToTry.Add(set);
            }
            else
            {
                credentialsToTry.Add(SnmpGetTest.CreatePublicCredentialSet());
            }

            foreach (var credset in credentialsToTry)
            {
                foreach (var credential in credset.Credentials)
                {
                    var key = string.Format(ResultKeyFormat, credset.Source, credential.CredentialType.ToString());
                    var caseResult = await this.ExecuteGetWith(address, credential, oid, retries, timeout);
                    // Keys such as "PassedCredentials (V1Read)" stay unique because
                    // GetCredentialsToTry adds at most one entry per credential type.
                    result.Results.Add(key, caseResult);
                }
            }
        }

        /// <summary>
        /// Builds both read and read-write entries with the "public" community, so two cases are
        /// tried under the Public source.
        /// </summary>
        private static CredentialTestSet CreatePublicCredentialSet()
        {
            // if we don't have any creds for the device then default to using 'public'
            var creds = SnmpGetTest.GetCredentialsToTry(
                new DeviceCredentials
                    {
                        SnmpV1V2Read = new SnmpV1V2Read { Password = "public" },
                        SnmpV1V2ReadWrite = new SnmpV1V2ReadWrite { Password = "public" }
                    });

            var credset = new CredentialTestSet("Public");
            foreach (var cred in creds)
            {
                credset.Credentials.Add(cred);
            }

            return credset;
        }

        private bool TryGetDSDevice()
        {
            // A missing DeviceId means the stored-credential path is skipped, not that the test
            // fails.
            if (this.Access.DeviceId != null)
            {
                long deviceId;
                if (!long.TryParse(this.Access.DeviceId, out deviceId))
                {
                    Tracer.ErrorMsg(string.Format("In {0} test, validated DeviceId={1} is not a long, {2}={3}", Name, this.Access.DeviceId, this.Access.MainAccessType, this.Access.MainAccess));
                    return false;
                }

                this.storedDevice = this.deviceDataStore.GetDeviceByCloudId(deviceId);
                if (this.storedDevice == null)
                {
                    Tracer.ErrorMsg(string.Format("In {0} test, validated DeviceId={1} did not resolve to a device, {2}={3}", Name, this.Access.DeviceId, this.Access.MainAccessType, this.Access.MainAccess));
                    return false;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns at most one credential of each type; entries with empty fields are silently left
        /// out, and null input gives an empty list.
        /// </summary>
        private static List<TypedSnmpCredentials> GetCredentialsToTry(DeviceCredentials credentials)
        {
            var creds = new List<TypedSnmpCredentials>();

            if (credentials == null)
            {
                return creds;
            }

            if (!string.IsNullOrEmpty(credentials.SnmpV1V2Read?.Password))
            {
                creds.Add(new TypedSnmpCredentials(TypedSnmpCredentials.SnmpCredentialType.V1Read)
                              {
                                  Community = credentials.SnmpV1V2Read.Password
                              });
            }

            if (!string.IsNullOrEmpty(credentials.SnmpV1V2ReadWrite?.Password))
            {
                creds.Add(new TypedSnmpCredentials(TypedSnmpCredentials.SnmpCredentialType.V1ReadWrite)
                              {
                                  Community = credentials.SnmpV1V2ReadWrite.Password
                              });
            }

            // V3 needs user name and both passwords; the protocol names are parsed
            // case-insensitively and Enum.Parse throws on an unrecognised or null name.
            if (!string.IsNullOrEmpty(credentials.SnmpV3?.UserName) &&
                !string.IsNullOrEmpty(credentials.SnmpV3.AuthenticationPassword) &&
                !string.IsNullOrEmpty(credentials.SnmpV3.PrivacyPassword))
            {
                creds.Add(
                    new TypedSnmpCredentials(TypedSnmpCredentials.SnmpCredentialType.V3)
                        {
                            V3Credential = new SnmpV3Credential(
                                credentials.SnmpV3.UserName,
                                (SnmpV3AuthenticationAlgorithm)Enum.Parse(typeof(SnmpV3AuthenticationAlgorithm), credentials.SnmpV3.AuthenticationProtocol, true),
                                (SnmpV3PrivacyAlgorithm)Enum.Parse(typeof(SnmpV3PrivacyAlgorithm), credentials.SnmpV3.PrivacyProtocol, true),
                                credentials.SnmpV3.AuthenticationPassword,
                                credentials.SnmpV3.PrivacyPassword,
                                credentials.SnmpV3.Context)
                        });
            }

            return creds;
        }

        private async Task<CaseResult> ExecuteGetWith(
            string address,
            TypedSnmpCredentials credentials,
            string oid,
            int retries,
            int timeout)
        {
            // Starts as Failed, so any caught exception leaves the case failed with only Error and
            // Details filled in.
            CaseResult caseResult = new CaseResult
            {
                Name = credentials.CredentialType.ToString(),
                Result = FailedResult
            };

            var stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();
            try
            {
                var responses = await CompositeSnmp.GetVariableBindingValuesAsync(
                    new DeviceAddress { HostAddress = address },
                    credentials,
                    new List<SnmpGetRequest> { ConvertToSnmpGetRequest(oid) },
                    timeout,
                    retries);

                caseResult.Result = PassedResult;
                // Only the first response is read, matching the single get request sent.
                caseResult.Value = GetValue(responses.First());
                caseResult.Details = string.Format(SnmpGetTest.SuccessDetailsFormat, oid, timeout, retries);
            }
            catch (DeviceTimeoutException)
            {
                caseResult.Error = TimedOut;
                caseResult.Details = TimedOutDetail;
            }
            catch (SnmpException e)
            {
                var error = GetSnmpErrorFromExceptionMessage(e);
                caseResult.Error = error;
                var details = SnmpTest.GetErrorDetailsForError(error);
                // For an unrecognised SNMP error the raw exception message is kept, because no
                // canned detail exists for it.
                caseResult.Details = error.Equals(UnhandledError) ? e.Message : details;
            }
            catch (SnmpCredentialException)
            {
                caseResult.Error = "CredsFailed";
                caseResult.Details = string.Format("Device did not respond to the SNMP request due to incorrect {0} credentials.", credentials.CredentialType);
            }
            catch (Exception e)
            {
                caseResult.Error = UnhandledError;
                caseResult.Details = e.Message;
            }
            finally
            {
                stopWatch.Stop();
            }

            // Elapsed covers the whole attempt including retries, and is set whether the get
            // succeeded or failed.
            caseResult.Elapsed = stopWatch.ElapsedMilliseconds;

            return caseResult;
        }

        private static string GetValue(SnmpGetResponse response)
        {
            var receivedBinding = VariableBindingConverter.ConvertToVariableBinding(response);
            return receivedBinding.value;
        }

        private static SnmpGetRequest ConvertToSnmpGetRequest(string oid)
        {
            return new SnmpGetRequest { ObjectIdentifier = oid, ObjectIdentifierType = SnmpOidType.ObjectIdentifier };
        }
    }
}
