namespace IXVEVO.Ralvidor.Connector.Ext.Web
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Net;
    using System.Threading.Tasks;
    using System.Web.Http;
    using System.Web.Http.Description;

    using IXVEVO.Ralvidor.Common.Api.Proxy;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Connector.Base.Web;
    using IXVEVO.Ralvidor.Connector.Ext.Credentials;
    using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;

    /// <summary>
    /// Controller for managing device credentials.
    /// </summary>
    [RoutePrefix("api/credentials")]
    public class CredentialsController : BaseInternalController
    {
        /// <summary>
        /// The tracer.
        /// </summary>
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(CredentialsController));

        /// <summary>
        /// The credential store.
        /// </summary>
        private readonly ICredentialStore credentialStore;

        /// <summary>
        /// The shutdown event.
        /// </summary>
        private readonly IWebAppShutdown shutdown;

        /// <summary>
        /// The EAP device manager.
        /// </summary>
        private readonly IEapDeviceManager eapDeviceManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialsController"/> class.
        /// </summary>
        /// <param name="credentialStore">
        /// The credential store.
        /// </param>
        /// <param name="shutdown">
        /// The shutdown event.
        /// </param>
        /// <param name="eapDeviceManager">
        /// The EAP device manager.
        /// </param>
        public CredentialsController(
                ICredentialStore credentialStore,
                IWebAppShutdown shutdown,
                IEapDeviceManager eapDeviceManager)
        {
            Guard.ArgumentNotNull(credentialStore, "credentialStore");
            Guard.ArgumentNotNull(shutdown, "shutdown");
            Guard.ArgumentNotNull(eapDeviceManager, "eapDeviceManager");
            this.credentialStore = credentialStore;
            this.shutdown = shutdown;
            this.eapDeviceManager = eapDeviceManager;
        }

        /// <summary>
        /// Gets credentials for the specified device.
        /// </summary>
        /// <param name="deviceId">
        /// The device id.
        /// </param>
        /// <returns>
        /// The credentials.
        /// </returns>
        [Route("{deviceId}")]
        [AllowAnonymousAccess]
        public DeviceCredentials Get(int deviceId)
        {
            Tracer.DebugMsg("Get credentials: device=" + deviceId);

            var creds = this.credentialStore.GetCredentials(deviceId, DSCredentialsType.Local);

            if (creds == null)
            {
                throw new HttpResponseException(HttpStatusCode.NotFound);
            }
            return creds;
        }

        /// <summary>
        /// Stores credentials for the specified device.
        /// </summary>
        /// <param name="deviceId">
        /// The device id.
        /// </param>
        /// <param name="deviceCredentials">
        /// The device credentials.
        /// </param>
        [Route("{deviceId}")]
        [AllowAnonymousAccess]
        public void Put(int deviceId, DeviceCredentials deviceCredentials)
        {
            if (deviceCredentials == null)
            {
                Tracer.DebugMsg("Put credentials: deviceCredentials=null, device=" + deviceId);
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            Tracer.DebugMsg("Put credentials: device=" + deviceId);

            this.credentialStore.StoreCredentials(deviceId, deviceCredentials, DSCredentialsType.Local);
        }

        /// <summary>
        /// Deletes credentials of specified type for the specified device.
        /// </summary>
        /// <param name="deviceId">Device identifier.</param>
        /// <param name="credentialType">Credential type to be deleted.</param>
        [Route("{deviceId}/{credentialType}")]
        [AllowAnonymousAccess]
        public void Delete(int deviceId, string credentialType)
        {
            // default indicates to delete all credentials
            var credTypeString = string.IsNullOrEmpty(credentialType) ? "all" : credentialType;
            Tracer.DebugMsg($"Delete {credTypeString} credentials: device={deviceId}");

            DeviceCredentialsRequest authProfile = null;
            if (!string.IsNullOrEmpty(credentialType))
            {
                authProfile = new DeviceCredentialsRequest();

                switch (credentialType.ToLower(new CultureInfo("en-US", false)))
                {
                    case "v1read":
                        authProfile.CredType = CredentialType.SnmpV1V2Read;
                        break;

                    case "v1readwrite":
                        authProfile.CredType = CredentialType.SnmpV1V2ReadWrite;
                        break;

                    case "ewsadmin":
                        authProfile.CredType = CredentialType.Admin;
                        break;

                    case "v3":
                        authProfile.CredType = CredentialType.SnmpV3;
                        break;

                    default:
                        throw new HttpResponseException(HttpStatusCode.NotFound);
                }
            }

            this.credentialStore.DeleteCredentials(deviceId, DSCredentialsType.Local, authProfile);
        }

        /// <summary>
        /// Deletes all the credentials for the specified device.
        /// </summary>
        /// <param name="deviceId">
        /// The device id.
        /// </param>
        [Route("{deviceId}")]
        [AllowAnonymousAccess]
        public void Delete(int deviceId)
        {
            this.Delete(deviceId, null);
        }

        /// <summary>
        /// Verifies which of the supplied credentials work on a device.
        /// </summary>
        /// <param name="deviceCredentialCollection">
        /// The device Credential Collection.
        /// </param>
        [RequireApiKey]
        [Route("verifyCredentials")]
        [ResponseType(typeof(Task<EnumerableResults<DeviceResponse>>))]
        public async System.Threading.Tasks.Task<DeviceCredentialResponse> VerifyCredentials(
            DeviceCredentialCollection deviceCredentialCollection)
        {
            // verify the input is not null at any level down to IP address
            Guard.ArgumentNotNull(deviceCredentialCollection, "deviceCredentialCollection");
            Guard.ArgumentNotNull(deviceCredentialCollection.DeviceIdentifier, "deviceIdentifier");
            Guard.ArgumentNotNull(deviceCredentialCollection.DeviceIdentifier.Addressing, "addressing");

            if (!deviceCredentialCollection.TryDefaultCredentials)
            {
                // If it is not complete according to our rules, reject the request
                if (deviceCredentialCollection.Admin.Count < 1
                    || deviceCredentialCollection.SnmpV1V2Read.Count < 1
                    || deviceCredentialCollection.SnmpV1V2ReadWrite.Count < 1
                    || deviceCredentialCollection.SnmpV3.Count < 1)
                {
                    Tracer.InfoMsg("A credential of each type was not passed. Returning BadRequest");
#pragma warning disable S3457 // This is an internally generated message.
                    throw new ArgumentException("A none complete list of credentials were passed. We require one set for each type.", "credentials");
#pragma warning restore S3457
                }
            }
            else
            {
                // When try default is set, add default credentials into the list of credentials to be attempted
                deviceCredentialCollection.Admin.Add(new AdminCredentials());
                deviceCredentialCollection.SnmpV1V2Read.Add(new SnmpV1V2Read());
                deviceCredentialCollection.SnmpV1V2ReadWrite.Add(new SnmpV1V2ReadWrite());
                deviceCredentialCollection.SnmpV3.Add(new SnmpV3());
            }

            var deviceCredentialResponse = new DeviceCredentialResponse();

            var deviceIdentifier = deviceCredentialCollection.DeviceIdentifier;
            var hasAddressing = false;
            if (deviceIdentifier.Addressing != null
                && !string.IsNullOrEmpty(deviceIdentifier.Addressing.HostName))
            {
                hasAddressing = true;
            }
            else if (deviceIdentifier.Addressing != null
                     && !string.IsNullOrEmpty(deviceIdentifier.Addressing.IPAddress))
            {
                hasAddressing = true;
            }
            else if (deviceIdentifier.Addressing != null
                     && !string.IsNullOrEmpty(deviceIdentifier.Addressing.IPv6Address))
            {
                hasAddressing = true;
            }

            if (!hasAddressing)
            {
                Tracer.InfoMsg("The device information retrieve when looking up the device was not enough to finish the request.");
#pragma warning disable S3457 // This is an internally generated message.
                throw new ArgumentException(
                    "Missing Device Identification or Addressing",
                    "deviceIdentifier");
#pragma warning restore S3457
            }

            // Request the model name only, so we can later query for more
            var configItems = new List<ConfigItem>
            {
                new ConfigItem
                {
                    Name = "DeviceModel", Operation = DeviceItemOperation.Get
                }
            };

            // Outer loop for indexing
            var readCredIndex = 0;
            var readWriteCredIndex = 0;
            var v3CredIndex = 0;
            var adminCredIndex = 0;
            var deviceAddress = deviceIdentifier?.Addressing?.Address;
            // Main loop that contacts the device for retries. We continue while there is at least one credential to try.
            // Each loop can have one credential per type. So we loop until we are out of iterations for each type.
            while (adminCredIndex >= 0
                   || readCredIndex >= 0
                   || readWriteCredIndex >= 0
                   || v3CredIndex >= 0)
            {
                Tracer.InfoMsg("Credential verification loop enter for address=" + deviceAddress);
                var creds = new DeviceCredentials();

                // On each indexed credential type, if the response is still null, we should supply credentials.
                // Otherwise, it is null, and we will skip.
                // When there is only one credential in the list, always pass that credential,
                // no matter what was returned
                if (adminCredIndex == deviceCredentialCollection.Admin.Count)
                {
                    Tracer.DebugMsg("Admin credential list exhausted.");
                    deviceCredentialResponse.AdminCredentialResponse.Admin = deviceCredentialCollection.Admin[adminCredIndex - 1];
                    creds.Admin = deviceCredentialResponse.AdminCredentialResponse.Admin;
                    adminCredIndex = -1;
                }
                else if (deviceCredentialResponse.AdminCredentialResponse.Admin != null)
                {
                    Tracer.DebugMsg("Using successful admin credential.");
                    creds.Admin = deviceCredentialResponse.AdminCredentialResponse.Admin;
                }
                else if (deviceCredentialResponse.AdminCredentialResponse.State.Result == "NotTried")
                {
                    Tracer.DebugMsg("Admin credential not tried. Retrying on the next run.");
                    creds.Admin = deviceCredentialCollection.Admin[--adminCredIndex];
                    adminCredIndex++;
                }
                else
                {
                    Tracer.DebugMsg("Using the next admin credential");
                    creds.Admin = deviceCredentialCollection.Admin[adminCredIndex++];
                }

                if (readCredIndex == deviceCredentialCollection.SnmpV1V2Read.Count)
                {
                    Tracer.DebugMsg("Snmp read credential list exhausted.");
                    deviceCredentialResponse.ReadCredentialResponse.SnmpV1V2Read = deviceCredentialCollection.SnmpV1V2Read[readCredIndex - 1];
                    creds.SnmpV1V2Read = deviceCredentialResponse.ReadCredentialResponse.SnmpV1V2Read;
                    readCredIndex = -1;
                }
                else if (deviceCredentialResponse.ReadCredentialResponse.SnmpV1V2Read != null)
                {
                    Tracer.DebugMsg("Using successful snmp read credential.");
                    creds.SnmpV1V2Read = deviceCredentialResponse.ReadCredentialResponse.SnmpV1V2Read;
                }
                else if (deviceCredentialResponse.ReadCredentialResponse.State.Result == "NotTried")
                {
                    Tracer.DebugMsg("Snmp read credential not tried. Retrying on the next run.");
                    creds.SnmpV1V2Read = deviceCredentialCollection.SnmpV1V2Read[--readCredIndex];
                    readCredIndex++;
                }
                else
                {
                    Tracer.DebugMsg("Using the next snmp read credential");
                    creds.SnmpV1V2Read = deviceCredentialCollection.SnmpV1V2Read[readCredIndex++];
                }

                if (readWriteCredIndex == deviceCredentialCollection.SnmpV1V2ReadWrite.Count)
                {
                    Tracer.DebugMsg("Snmp read/write credential list exhausted.");
                    deviceCredentialResponse.ReadWriteCredentialResponse.SnmpV1V2ReadWrite = deviceCredentialCollection.SnmpV1V2ReadWrite[readWriteCredIndex - 1];
                    creds.SnmpV1V2ReadWrite = deviceCredentialResponse.ReadWriteCredentialResponse.SnmpV1V2ReadWrite;
                    readWriteCredIndex = -1;
                }
                else if (deviceCredentialResponse.ReadWriteCredentialResponse.SnmpV1V2ReadWrite != null)
                {
                    Tracer.DebugMsg("Using successful snmp read/write credential.");
                    creds.SnmpV1V2ReadWrite = deviceCredentialResponse.ReadWriteCredentialResponse.SnmpV1V2ReadWrite;
                }
                else if (deviceCredentialResponse.ReadWriteCredentialResponse.State.Result == "NotTried")
                {
                    Tracer.DebugMsg("Snmp read/write credential not tried. Retrying on the next run.");
                    creds.SnmpV1V2ReadWrite = deviceCredentialCollection.SnmpV1V2ReadWrite[--readWriteCredIndex];
                    readWriteCredIndex++;
                }
                else
                {
                    Tracer.DebugMsg("Using the next snmp read/write credential");
                    creds.SnmpV1V2ReadWrite = deviceCredentialCollection.SnmpV1V2ReadWrite[readWriteCredIndex++];
                }
                 
                if (v3CredIndex == deviceCredentialCollection.SnmpV3.Count)
                {
                    Tracer.DebugMsg("Snmp v3 credential list exhausted.");
                    deviceCredentialResponse.V3CredentialResponse.SnmpV3 = deviceCredentialCollection.SnmpV3[v3CredIndex - 1];
                    creds.SnmpV3 = deviceCredentialResponse.V3CredentialResponse.SnmpV3;
                    v3CredIndex = -1;
                }
                else if (deviceCredentialResponse.V3CredentialResponse.SnmpV3 != null)
                {
                    Tracer.DebugMsg("Using successful snmp v3 credential.");
                    creds.SnmpV3 = deviceCredentialResponse.V3CredentialResponse.SnmpV3;
                }
                else if (deviceCredentialResponse.V3CredentialResponse.State.Result == "NotTried")
                {
                    Tracer.DebugMsg("Snmp v3 credential not tried. Retrying on the next run.");
                    creds.SnmpV3 = deviceCredentialCollection.SnmpV3[--v3CredIndex];
                    v3CredIndex++;
                }
                else
                {
                    Tracer.DebugMsg("Using the next snmp v3 credential");
                    creds.SnmpV3 = deviceCredentialCollection.SnmpV3[v3CredIndex++];
                }

                if (adminCredIndex == -1
                    && readCredIndex == -1
                    && readWriteCredIndex == -1
                    && v3CredIndex == -1)
                {
                    Tracer.InfoMsg("Exiting credential loop because our search is complete.");
                    break;
                }

                deviceIdentifier.DeviceCredentials = creds;

                var deviceRequest = new DeviceRequest
                {
                    DeviceIdentifier = deviceIdentifier,
                    ConfigItems = configItems
                };

                var request = new InternalDeviceRequest
                {
                    DeviceRequest = deviceRequest,
                    OcvStatus = OcvStatus.Request
                };

                var internalResponse = await eapDeviceManager.SubmitCredentialVerificationRequestAsync(request, true, this.shutdown.Token);

                // Null value occurs when the retry loop triggered during the async call.
                // We should always just try again if this happens.
                var daResponse = internalResponse?.DeviceAuthenticationResponse;
                if (daResponse != null)
                {
                    // Only mark the credential as failing if we tried it. Otherwise leave it as not tried for the next pass through.
                    if (daResponse.AdminResponse == CredentialAuthenticationResponse.Success)
                    {
                        Tracer.DebugMsg("Admin credential succeeded");
                        deviceCredentialResponse.AdminCredentialResponse.Admin = creds.Admin;
                        deviceCredentialResponse.AdminCredentialResponse.State.Result = "Success";
                        adminCredIndex = -1;
                    }
                    else if (daResponse.AdminResponse == CredentialAuthenticationResponse.NotTried)
                    {
                        Tracer.DebugMsg("Admin credential not tried.");
                        deviceCredentialResponse.AdminCredentialResponse.State.Result = "NotTried";
                    }
                    else
                    {
                        Tracer.DebugMsg("Admin credential failed");
                        deviceCredentialResponse.AdminCredentialResponse.State.Result = "Failed";
                    }

                    if (daResponse.SnmpV1ReadResponse == CredentialAuthenticationResponse.Success)
                    {
                        Tracer.DebugMsg("Snmp read credential succeeded.");
                        deviceCredentialResponse.ReadCredentialResponse.SnmpV1V2Read = creds.SnmpV1V2Read;
                        deviceCredentialResponse.ReadCredentialResponse.State.Result = "Success";
                        readCredIndex = -1;
                    }
                    else if (daResponse.SnmpV1ReadResponse == CredentialAuthenticationResponse.NotTried)
                    {
                        Tracer.DebugMsg("Snmp read credential not tried.");
                        deviceCredentialResponse.ReadCredentialResponse.State.Result = "NotTried";
                    }
                    else
                    {
                        Tracer.DebugMsg("Snmp read credential failed.");
                        deviceCredentialResponse.ReadCredentialResponse.State.Result = "Failed";
                    }

                    if (daResponse.SnmpV1ReadWriteReadResponse == CredentialAuthenticationResponse.Success
                        && daResponse.SnmpV1ReadWriteWriteResponse == CredentialAuthenticationResponse.Success)
                    {
                        Tracer.DebugMsg("Snmp read/write credential succeeded.");
                        deviceCredentialResponse.ReadWriteCredentialResponse.SnmpV1V2ReadWrite = creds.SnmpV1V2ReadWrite;
                        deviceCredentialResponse.ReadWriteCredentialResponse.State.Result = "Success";
                        readWriteCredIndex = -1;
                    }
                    else if (daResponse.SnmpV1ReadWriteReadResponse == CredentialAuthenticationResponse.NotTried
                             || daResponse.SnmpV1ReadWriteWriteResponse == CredentialAuthenticationResponse.NotTried)
                    {
                        Tracer.DebugMsg("Snmp read/write credential not tried.");
                        deviceCredentialResponse.ReadWriteCredentialResponse.State.Result = "NotTried";
                    }
                    else
                    {
                        Tracer.DebugMsg("Snmp read/write credential failed.");
                        deviceCredentialResponse.ReadWriteCredentialResponse.State.Result = "Failed";
                    }

                    if (daResponse.SnmpV3Response == CredentialAuthenticationResponse.Success)
                    {
                        Tracer.DebugMsg("Snmp v3 credential succeeded.");
                        deviceCredentialResponse.V3CredentialResponse.SnmpV3 = creds.SnmpV3;
                        deviceCredentialResponse.V3CredentialResponse.State.Result = "Success";
                        v3CredIndex = -1;
                    }
                    else if (daResponse.SnmpV3Response == CredentialAuthenticationResponse.NotTried)
                    {
                        Tracer.DebugMsg("Snmp v3 credential not tried.");
                        deviceCredentialResponse.V3CredentialResponse.State.Result = "NotTried";
                    }
                    else
                    {
                        Tracer.DebugMsg("Snmp v3 credential failed.");
                        deviceCredentialResponse.V3CredentialResponse.State.Result = "Failed";
                    }
                }
            }

            // The device does not return the right values for default credentials, so we will use whatever the defaults are.
            // Explicitly Default any other unset credentials. Really, we just want the None v1 community names
            if (deviceCredentialResponse.AdminCredentialResponse.Admin.UserName == null
                && deviceCredentialResponse.AdminCredentialResponse.Admin.Password == null)
            {
                deviceCredentialResponse.AdminCredentialResponse.Admin.UserName = "admin";
                deviceCredentialResponse.AdminCredentialResponse.Admin.Password = "";
            }

            if (deviceCredentialResponse.ReadCredentialResponse.SnmpV1V2Read.Password == null)
            {
                deviceCredentialResponse.ReadCredentialResponse.SnmpV1V2Read.Password = "public";
            }

            if (deviceCredentialResponse.ReadWriteCredentialResponse.SnmpV1V2ReadWrite.Password == null)
            {
                deviceCredentialResponse.ReadWriteCredentialResponse.SnmpV1V2ReadWrite.Password = "public";
            }

            Tracer.InfoMsg("Credential verification loop exit for address=" + deviceAddress);
            return deviceCredentialResponse;
        }
    }
}
