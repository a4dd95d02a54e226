/*
 * Checks which SNMP credentials in a DeviceAccess actually work against a device. It runs small
 * internal pipelines (an uptime read, an access-type query, and a read of a setting followed by
 * writing the same value back) and maps each pipeline result or exception to a
 * CredentialAuthenticationResponse. Validate runs the SNMPv3 check first, and only a v3 success
 * unlocks an access-type query whose text can mark v1/v2 checks Disabled without probing. The
 * v1/v2 write test runs separately through CheckSnmpV1ReadWriteWrite, which takes the read-write
 * read outcome as input. Socket exceptions from the v3 and v1/v2 checks are rethrown; other
 * unexpected exceptions are logged and become Inconclusive or a null read value.
 */
using System;
using System.Diagnostics;
using System.Net.Sockets;
using MelteRo.Pipes;
using EapNetworkLib;
using McoTranslation.Message;

namespace MelteRo
{
    /// <summary>
    /// Immutable pair of an outcome and a reason; the constructor is private, so instances come
    /// only from the two factory methods below.
    /// </summary>
    internal class ValidationAuthenticationResponse
    {
        /// <summary>
        /// None/None marks a check that was skipped or not decided, as opposed to a real Failed or
        /// Success.
        /// </summary>
        public static ValidationAuthenticationResponse CreateDefaultResponse()
        {
            return new ValidationAuthenticationResponse(CredentialAuthenticationResponse.None, AuthenticationReason.None);
        }

        public static ValidationAuthenticationResponse Create(CredentialAuthenticationResponse response, AuthenticationReason reason = AuthenticationReason.None)
        {
            return new ValidationAuthenticationResponse(response, reason);
        }

        private ValidationAuthenticationResponse(CredentialAuthenticationResponse response, AuthenticationReason reason = AuthenticationReason.None)
        {
            AuthenticationReason = reason;
            AuthenticationResponse = response;
        }

        public CredentialAuthenticationResponse AuthenticationResponse { get; }

        public AuthenticationReason AuthenticationReason { get; }
    }

    /// <summary>
    /// One result per check; each property starts as the None/None default, so a check that
    /// Validate skips reads as None instead of null.
    /// </summary>
    internal class ValidationResponse
    {
        public ValidationAuthenticationResponse SnmpV1ReadResponse { get; set; } = ValidationAuthenticationResponse.CreateDefaultResponse();
        public ValidationAuthenticationResponse SnmpV1ReadWriteReadResponse { get; set; } = ValidationAuthenticationResponse.CreateDefaultResponse();
        public ValidationAuthenticationResponse SnmpV1ReadWriteWriteResponse { get; set; } = ValidationAuthenticationResponse.CreateDefaultResponse();
        public ValidationAuthenticationResponse SnmpV3Response { get; set; } = ValidationAuthenticationResponse.CreateDefaultResponse();
    }

    internal class CredentialValidator
    {
        private IPipelineFactory pipelineBuilder;
        /// <summary>
        /// Lazily falls back to the shared PipelineFactory.Instance on first read; assigning
        /// another factory replaces it, and assigning null makes the next read fall back to the
        /// shared instance again.
        /// </summary>
        internal IPipelineFactory PipelineBuilder
        {
            get
            {
                return pipelineBuilder ?? (pipelineBuilder = PipelineFactory.Instance);
            }

            set
            {
                pipelineBuilder = value;
            }
        }

        /// <summary>
        /// Requires deviceAccess.Credentials to be non-null. Order matters: the v3 result gates the
        /// access-type query, whose text then decides whether the v1/v2 read and read-write read
        /// checks are probed or reported Disabled. The write entry only copies a Failed or Disabled
        /// read-write read result and otherwise stays None.
        /// </summary>
        public ValidationResponse Validate(DeviceAccess deviceAccess, SnmpTimeout timeout, int retryLimit = 0)
        {
            var sw = new Stopwatch();
            sw.Start();
            try
            {
                // Timeouts under 1500 ms are raised to it, e.g. 800 ms becomes 1500 ms while 3000
                // ms is kept, and the clamped value is used by every check below.
                SnmpTimeout snmpTimeout = (timeout.TimeoutMillis < 1500) ? SnmpTimeout.CreateWithMilliseconds(1500) : timeout; // ignore settings less than 1500ms & set to 1500
                var snmpV3Response = CheckSnmpV3Access(deviceAccess, snmpTimeout, retryLimit);
                var snmpVersionsResponse = string.Empty;
                // The access-type query uses the v3 credentials only, so it is attempted just
                // after v3 has been shown to work; otherwise the string stays empty and no
                // Disabled overrides apply.
                if (snmpV3Response.AuthenticationResponse.Equals(CredentialAuthenticationResponse.Success))
                {
                    // A null pipeline result is turned into an empty string, so the Contains tests
                    // below never see null.
                    snmpVersionsResponse = CheckSnmpVersionAccess(deviceAccess, snmpTimeout)?.ToString() ?? string.Empty;
                }

                // If the access-type text contains V1NA (compared upper-cased), v1/v2 read is
                // reported Disabled without sending a request; otherwise the get community is
                // probed.
                var snmpV1ReadResponse = (!snmpVersionsResponse.Equals(string.Empty) && snmpVersionsResponse.ToUpperInvariant().Contains("V1NA"))
                    ? ValidationAuthenticationResponse.Create(CredentialAuthenticationResponse.Disabled) : 
                    CheckSnmpV1V2ReadAccess(deviceAccess, snmpTimeout, retryLimit);

                // When the set and get community names are equal, the read result is copied rather
                // than probing the same community twice; otherwise the same V1NA rule applies
                // before probing with the set community.
                var snmpV1ReadWriteReadResponse = (deviceAccess.Credentials.SnmpSetCommunityName == deviceAccess.Credentials.SnmpGetCommunityName)
                    ? ValidationAuthenticationResponse.Create(snmpV1ReadResponse.AuthenticationResponse, snmpV1ReadResponse.AuthenticationReason)
                    : (!snmpVersionsResponse.Equals(string.Empty) && snmpVersionsResponse.ToUpperInvariant().Contains("V1NA"))
                        ? ValidationAuthenticationResponse.Create(CredentialAuthenticationResponse.Disabled) : 
                        CheckSnmpV1V2ReadWriteReadAccess(deviceAccess, snmpTimeout, retryLimit);

                // V1RO in the access-type text forces Disabled. Otherwise a Failed or Disabled
                // read-write read result is copied, and any other outcome leaves None, since no
                // write is attempted here.
                ValidationAuthenticationResponse snmpV1ReadWriteWriteResponse =
                    (!snmpVersionsResponse.Equals(string.Empty) && snmpVersionsResponse.ToUpperInvariant().Contains("V1RO"))
                        ? ValidationAuthenticationResponse.Create(CredentialAuthenticationResponse.Disabled)
                        : (snmpV1ReadWriteReadResponse.AuthenticationResponse == CredentialAuthenticationResponse.Failed ||
                           snmpV1ReadWriteReadResponse.AuthenticationResponse == CredentialAuthenticationResponse.Disabled)
                            ? ValidationAuthenticationResponse.Create(snmpV1ReadWriteReadResponse.AuthenticationResponse, snmpV1ReadWriteReadResponse.AuthenticationReason)
                            : ValidationAuthenticationResponse.CreateDefaultResponse();

                return new ValidationResponse
                {
                    SnmpV1ReadResponse = snmpV1ReadResponse,
                    SnmpV1ReadWriteReadResponse = snmpV1ReadWriteReadResponse,
                    SnmpV1ReadWriteWriteResponse = snmpV1ReadWriteWriteResponse,
                    SnmpV3Response = snmpV3Response
                };
            }
            finally
            {
                // Runs even when a check throws, so the elapsed time is logged for failed
                // validations too.
                sw.Stop();
                EapLog.EapDatPerformanceLog.Info($"phase=read access verification, elapsed={sw.ElapsedMilliseconds}ms");
            }

        }

        /// <summary>
        /// Returns the raw result of the access-type pipeline, or an empty string on any exception;
        /// retries are not passed, so the pipeline gets the default limit of 0.
        /// </summary>
        public object CheckSnmpVersionAccess(DeviceAccess deviceAccess, SnmpTimeout timeout)
        {
            try
            {
                // Only the v3 fields are copied into a fresh DeviceAccess, so the query runs with
                // v3 credentials alone.
                DeviceAccess adminCredentials = new DeviceAccess(deviceAccess.Address, new DeviceCredentials
                {
                    SnmpV3Username = deviceAccess.Credentials.SnmpV3Username,
                    SnmpV3AuthenticationProtocol = deviceAccess.Credentials.SnmpV3AuthenticationProtocol,
                    SnmpV3AuthenticationPassword = deviceAccess.Credentials.SnmpV3AuthenticationPassword,
                    SnmpV3PrivacyProtocol = deviceAccess.Credentials.SnmpV3PrivacyProtocol,
                    SnmpV3PrivacyPassword = deviceAccess.Credentials.SnmpV3PrivacyPassword,
                    SnmpV3ContextName = deviceAccess.Credentials.SnmpV3ContextName
                });
                adminCredentials.PingStatus = deviceAccess.PingStatus;
                var snmpAccessTypeChecker = BuildInternalPipeline(adminCredentials, timeout,
                    "GetDirectSnmpRwAccessTypeForAllSnmp");
                return snmpAccessTypeChecker.Execute();
            }
            catch (Exception)
            {
                // Every exception, socket errors included, yields an empty string, which Validate
                // treats as "no access-type information".
                return string.Empty;
            }
        }

        /// <summary>
        /// Public entry for the write test; it clamps the timeout to at least 1500 ms like Validate
        /// and logs its own elapsed time.
        /// </summary>
        public ValidationAuthenticationResponse CheckSnmpV1ReadWriteWrite(DeviceAccess deviceAccess, SnmpTimeout timeout, CredentialAuthenticationResponse snmpV1ReadWriteReadResponse, int retryLimit = 0)
        {
            var sw = new Stopwatch();
            sw.Start();
            try
            {
                SnmpTimeout snmpTimeout = (timeout.TimeoutMillis < 1500) ? SnmpTimeout.CreateWithMilliseconds(1500) : timeout; // ignore settings less than 1500ms & set to 1500
                return CheckSnmpV1V2ReadWriteWriteAccess(deviceAccess, snmpTimeout, snmpV1ReadWriteReadResponse, retryLimit);
            }
            finally
            {
                sw.Stop();
                EapLog.EapDatPerformanceLog.Info($"phase=read write verification, elapsed={sw.ElapsedMilliseconds}ms");
            }
        }

        /// <summary>
        /// Returns None when no v3 credentials exist; otherwise it reads system uptime with a copy
        /// that carries only the v3 fields and the ping status.
        /// </summary>
        private ValidationAuthenticationResponse CheckSnmpV3Access(DeviceAccess deviceAccess, SnmpTimeout timeout, int retryLimit = 0)
        {
            if (!deviceAccess.Credentials.HasSnmpV3Credentials)
            {
                return ValidationAuthenticationResponse.CreateDefaultResponse();
            }

            DeviceAccess adminCredentials = new DeviceAccess(deviceAccess.Address, new DeviceCredentials
            {
                SnmpV3Username = deviceAccess.Credentials.SnmpV3Username,
                SnmpV3AuthenticationPassword = deviceAccess.Credentials.SnmpV3AuthenticationPassword,
                SnmpV3AuthenticationProtocol = deviceAccess.Credentials.SnmpV3AuthenticationProtocol,
                SnmpV3ContextName = deviceAccess.Credentials.SnmpV3ContextName,
                SnmpV3PrivacyPassword = deviceAccess.Credentials.SnmpV3PrivacyPassword,
                SnmpV3PrivacyProtocol = deviceAccess.Credentials.SnmpV3PrivacyProtocol
            });

            adminCredentials.PingStatus = deviceAccess.PingStatus;

            var v3Pipeline = BuildInternalPipeline(adminCredentials, timeout, "GetSysUpTime", retryLimit);
            try
            {
                v3Pipeline.Execute();
                // The result reason is checked before the result code, so a verification failure
                // or a non-FIPS algorithm is reported as Failed whatever the code says; the
                // non-FIPS case also carries its own reason.
                if (v3Pipeline.ResultReason == McoResultReason.SnmpV3VerificationFailed)
                {
                    return ValidationAuthenticationResponse.Create(CredentialAuthenticationResponse.Failed);
                }
                if (v3Pipeline.ResultReason == McoResultReason.SnmpV3NonFipsAlgorithm)
                {
                    return ValidationAuthenticationResponse.Create(CredentialAuthenticationResponse.Failed,
                        AuthenticationReason.HostSnmpV3FipsComplianceFailure);
                }

                // Any code other than Success with no recognized reason is Inconclusive, not
                // Failed.
                return v3Pipeline.Result == McoResultCode.Success
                    ? ValidationAuthenticationResponse.Create(CredentialAuthenticationResponse.Success)
                    : ValidationAuthenticationResponse.Create(CredentialAuthenticationResponse.Inconclusive);
            }
            catch (EapInvalidSnmpV3CredentialsException)
            {
                return ValidationAuthenticationResponse.Create(CredentialAuthenticationResponse.Failed);
            }
            catch (EapDeviceTimeoutException)
            {
                /* We can't confirm that our bogus credentials failed due to timeouts */
                return ValidationAuthenticationResponse.Create(CredentialAuthenticationResponse.TimedOut);
            }
            catch (Exception e)
            {
                // rethrow the SocketException to the client so client can handle
                // all these exceptions indicate id00057 communication failure
                if (e is SocketException || e is SnmpSocketException)
                {
                    // Socket errors propagate unchanged to the caller instead of becoming a
                    // credential verdict.
                    throw;
                }

                /* Other cases like connection reset/aborted/ no route to host */
                var host = adminCredentials.Address;
                EapLog.MelteRoraryLog.Warn($"src=CredentialsValidator method=CheckSnmpV1V2 address={host} exception={e.GetType()} exceptionMessage={e.Message}");
                // Any other exception is logged with the address and reported as Inconclusive.
                return ValidationAuthenticationResponse.Create(CredentialAuthenticationResponse.Inconclusive);
            }
        }

        /// <summary>
        /// Tests whether the set community can read: it builds test credentials holding only the
        /// set community name and runs the uptime read with them.
        /// </summary>
        private ValidationAuthenticationResponse CheckSnmpV1V2ReadWriteReadAccess(DeviceAccess deviceAccess, SnmpTimeout timeout, int retryLimit = 0)
        {
            var readWriteCreds = new TestCredentials
            {
                SnmpSetCommunityName = deviceAccess.Credentials.SnmpSetCommunityName
            };
            readWriteCreds.SetSnmpV1V2ReadWriteReadAccessStatus();
            var readWriteAccess = new DeviceAccess(deviceAccess.Address, readWriteCreds)
            {
                PingStatus = deviceAccess.PingStatus
            };
            return CheckSnmpV1V2Get(readWriteAccess, timeout, "GetSysUpTime", retryLimit);
        }

        /// <summary>
        /// Only Success or Disabled from the read-write read proceeds; every other state, including
        /// None, Inconclusive and TimedOut, returns Failed without contacting the device.
        /// </summary>
        private ValidationAuthenticationResponse CheckSnmpV1V2ReadWriteWriteAccess(DeviceAccess deviceAccess, SnmpTimeout timeout, CredentialAuthenticationResponse rwReadState, int retryLimit = 0)
        {
            switch (rwReadState)
            {
                case CredentialAuthenticationResponse.Success:
                case CredentialAuthenticationResponse.Disabled:
                    if (rwReadState == CredentialAuthenticationResponse.Disabled) return ValidationAuthenticationResponse.Create(CredentialAuthenticationResponse.Disabled);

                    // Write the current sleep mode back to the device; if that is inconclusive or the sleep mode
                    // could not be read, fall back to writing the current system contact.
                    var sleepModeValue = deviceAccess.ManageOAuth ? null : GetSnmpV1V2(deviceAccess, timeout, "GetSleepMode", retryLimit);

                    ValidationAuthenticationResponse v1V2ReadWriteWriteResponse;
                    // When ManageOAuth is set, the sleep mode is not read, so this test falls
                    // through to the system contact path; an empty or null sleep mode does the
                    // same.
                    if (!string.IsNullOrEmpty(sleepModeValue))
                    {
                        var readWriteCreds = new TestCredentials
                        {
                            SnmpSetCommunityName = deviceAccess.Credentials.SnmpSetCommunityName,
                        };
                        var readWriteAccess = new DeviceAccess(deviceAccess.Address, readWriteCreds)
                        {
                            PingStatus = deviceAccess.PingStatus
                        };
                        // Writes back the value just read, so a successful test leaves the device
                        // setting as it was.
                        v1V2ReadWriteWriteResponse = CheckSnmpV1V2Set(readWriteAccess, timeout,
                            "SetSleepMode", sleepModeValue, retryLimit);
                        // Only an Inconclusive set falls back to the system contact; Failed,
                        // TimedOut or Success from the sleep-mode write are returned as they are.
                        if (v1V2ReadWriteWriteResponse.AuthenticationResponse ==
                            CredentialAuthenticationResponse.Inconclusive)
                        {
                            v1V2ReadWriteWriteResponse = TrySettingSysContact(deviceAccess, timeout, retryLimit);
                        }
                    }
                    else
                    {
                        v1V2ReadWriteWriteResponse = TrySettingSysContact(deviceAccess, timeout, retryLimit);
                    }

                    return v1V2ReadWriteWriteResponse;
            }

            return ValidationAuthenticationResponse.Create(CredentialAuthenticationResponse.Failed);
        }

        /// <summary>
        /// Reads the system contact with the caller's credentials and writes the same value back
        /// using an access that holds only the set community.
        /// </summary>
        private ValidationAuthenticationResponse TrySettingSysContact(DeviceAccess deviceAccess, SnmpTimeout timeout, int retryLimit = 0)
        {
            var sysContactValue = GetSnmpV1V2(deviceAccess, timeout, "GetSysContact", retryLimit);
            var readWriteCreds = new TestCredentials
            {
                SnmpSetCommunityName = deviceAccess.Credentials.SnmpSetCommunityName
            };
            var readWriteAccess = new DeviceAccess(deviceAccess.Address, readWriteCreds)
            {
                PingStatus = deviceAccess.PingStatus
            };
            // A null read means the contact could not be read and gives Failed; an empty string is
            // not null and is still written back.
            if (sysContactValue == null) return ValidationAuthenticationResponse.Create(CredentialAuthenticationResponse.Failed);

            return CheckSnmpV1V2Set(readWriteAccess, timeout, "SetSysContact", sysContactValue, retryLimit);
        }

        /// <summary>
        /// Every path except a Success result returns null: not supported, read-only or v1/v2
        /// disabled reasons, other unrecognized failures, and non-socket exceptions.
        /// </summary>
        private string GetSnmpV1V2(DeviceAccess v1V2ReadWriteAccess, SnmpTimeout timeout, string transform, int retryLimit = 0)
        {
            var ewsV1V2V1Pipeline = BuildInternalPipeline(v1V2ReadWriteAccess, timeout, transform, retryLimit);
            try
            {
                // A non-string pipeline result makes this cast throw; the exception is caught
                // below, logged, and null is returned.
                var value = (string) ewsV1V2V1Pipeline.Execute();
                switch (ewsV1V2V1Pipeline.Result)
                {
                    case McoResultCode.McoNotSupported:
                        return null;
                    case McoResultCode.Success:
                        return value;
                    default:
                        switch (ewsV1V2V1Pipeline.ResultReason)
                        {
                            case McoResultReason.SnmpReadOnlyMode:
                            case McoResultReason.SnmpV1V2Disabled:
                                return null;
                        }
                        // Any other failure reason leaves the switch and reaches the final return
                        // null.
                        break;
                }
            }
            catch (Exception e)
            {
                // rethrow the SocketException to the client so client can handle
                // all these exceptions indicate id00057 communication failure
                if (e is SocketException || e is SnmpSocketException)
                {
                    // Socket errors are rethrown rather than read as a missing value.
                    throw;
                }

                var host = ewsV1V2V1Pipeline.Access.Address;
                EapLog.MelteRoraryLog.Warn($"src=CredentialsValidator method=CheckSnmpV1V2 address={host} exception={e.GetType()} exceptionMessage={e.Message}");
            }
            return null;
        }

        private ValidationAuthenticationResponse CheckSnmpV1V2ReadAccess(DeviceAccess deviceAccess, SnmpTimeout timeout, int retryLimit = 0)
        {
            var readAccess = new DeviceAccess(deviceAccess.Address, new DeviceCredentials
            {
                SnmpGetCommunityName = deviceAccess.Credentials.SnmpGetCommunityName
            })
            {
                PingStatus = deviceAccess.PingStatus
            };
            return CheckSnmpV1V2Get(readAccess, timeout, "GetSysUpTime", retryLimit);
        }

        /// <summary>
        /// Adds the value to write and sets disableSetVerify to "true" before running, then maps
        /// the result the same way as a read.
        /// </summary>
        private ValidationAuthenticationResponse CheckSnmpV1V2Set(DeviceAccess v1V2Access, SnmpTimeout timeout,
            string transform, string valueToSet, int retryLimit = 0)
        {
            var v1V2Pipeline = BuildInternalPipeline(v1V2Access, timeout, transform, retryLimit);
            v1V2Pipeline.Parameters.Add("valueToSet", valueToSet);
            v1V2Pipeline.Parameters.Add("disableSetVerify", "true");
            return CheckSnmpV1V2(v1V2Pipeline);
        }

        private ValidationAuthenticationResponse CheckSnmpV1V2Get(DeviceAccess v1V2Access, SnmpTimeout timeout, string transform, int retryLimit = 0)
        {
            var v1V2Pipeline = BuildInternalPipeline(v1V2Access, timeout, transform, retryLimit);
            return CheckSnmpV1V2(v1V2Pipeline);
        }

        /// <summary>
        /// Shared mapping for v1/v2 reads and writes: Success for a Success code, Failed for the
        /// four authorization or disabled reasons, and Inconclusive for any other reason.
        /// </summary>
        private static ValidationAuthenticationResponse CheckSnmpV1V2(IPipeline v1V2Pipeline)
        {
            try
            {
                v1V2Pipeline.Execute();
                if (v1V2Pipeline.Result == McoResultCode.Success)
                {
                    return ValidationAuthenticationResponse.Create(CredentialAuthenticationResponse.Success);
                }

                switch (v1V2Pipeline.ResultReason)
                {
                    case McoResultReason.SnmpSetAuthorizationFailed:
                    case McoResultReason.SnmpReadOnlyMode:
                    case McoResultReason.SnmpV1V2Disabled:
                    case McoResultReason.SnmpV1V2ReadAuthorizationFailed:
                        return ValidationAuthenticationResponse.Create(CredentialAuthenticationResponse.Failed);
                    default:
                        return ValidationAuthenticationResponse.Create(CredentialAuthenticationResponse.Inconclusive);
                }
            }
            catch (EapDeviceTimeoutException)
            {
                // A timeout is judged by the earlier ping. If the ping failed, the result is
                // TimedOut. If the ping succeeded, a silent reply counts as Failed. If ping was
                // disabled, it is Inconclusive, and any other ping state gives None.
                switch (v1V2Pipeline.Access.PingStatus)
                {
                    case PingStatus.Failed:
                        return ValidationAuthenticationResponse.Create(CredentialAuthenticationResponse.TimedOut);
                    case PingStatus.Success:
                        return ValidationAuthenticationResponse.Create(CredentialAuthenticationResponse.Failed);
                    case PingStatus.Disabled:
                        return ValidationAuthenticationResponse.Create(CredentialAuthenticationResponse.Inconclusive);
                    default:
                        return ValidationAuthenticationResponse.CreateDefaultResponse();
                }
            }
            catch (Exception e)
            {
                // rethrow the SocketException to the client so client can handle
                // all these exceptions indicate id00057 communication failure
                if (e is SocketException || e is SnmpSocketException)
                {
                    // Socket errors propagate to the caller unchanged.
                    throw;
                }

                var host = v1V2Pipeline.Access.Address;
                EapLog.MelteRoraryLog.Warn($"src=CredentialsValidator method=CheckSnmpV1V2 address={host} exception={e.GetType()} exceptionMessage={e.Message}");
                // Other exceptions are logged with the address and reported as Inconclusive.
                return ValidationAuthenticationResponse.Create(CredentialAuthenticationResponse.Inconclusive);
            }
        }

        /// <summary>
        /// Copies the timeout into a new SnmpTimeout from its milliseconds and passes the retry
        /// limit through request options; the pipeline is named by the transform string.
        /// </summary>
        private IPipeline BuildInternalPipeline(DeviceAccess access, SnmpTimeout timeout, string transform, int retryLimit = 0)
        {
            var opt = new RequestOptions() { RetryLimit = retryLimit, SnmpTimeout = SnmpTimeout.CreateWithMilliseconds(timeout.TimeoutMillis) };
            return PipelineBuilder.BuildInternalPipeline(transform, access, opt);
        }
    }
}
