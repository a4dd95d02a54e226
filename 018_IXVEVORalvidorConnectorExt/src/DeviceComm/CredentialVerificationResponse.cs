/*
 * Carries the result of checking one set of credentials: the credentials tried, their status and
 * source, and the locations attempted.
 */
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Plugins;
using DeviceCredentials = IXVEVO.Ralvidor.Common.Api.Proxy.DeviceCredentials;
using IXVEVO.Ralvidor.Connector.Ext.Credentials;
using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    public class CredentialVerificationResponse
    {
        public DeviceCredentials Credentials { get; set; }

        public Status Status { get; set; }

        public DSCredentialsType Source { get; set; }

        public IEnumerable<string> AttemptedLocations { get; set; }
    }
}
