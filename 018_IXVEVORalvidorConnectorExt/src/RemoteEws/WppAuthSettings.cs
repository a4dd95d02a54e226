/*
 * Supplies the WPP client's connector credentials as a Basic authentication header. The header is
 * built from the connector GUID and authorization key in cloud proxy data, and both are read again
 * on each access.
 */
using System;
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.JamServices.Libraries.Wpp;

namespace IXVEVO.Ralvidor.Connector.Ext.RemoteEws
{
    public class WppAuthSettings : IWppAuthSettings
    {
        private readonly ICloudProxyData cloudProxyData;

        public WppAuthSettings(ICloudProxyData cloudProxyData)
        {
            Guard.ArgumentNotNull(cloudProxyData, "cloudProxyData");

            this.cloudProxyData = cloudProxyData;
        }

        Guid ConnectorGuid { get { return cloudProxyData.ConnectorGuid; } }

        byte[] AuthorizationKey { get { return cloudProxyData.AuthorizationKey; } }

        // Connector authentication header value
        public AuthenticationHeaderValue HeaderValue
        {
            get
            {
                // A null key or an empty GUID yields null. Otherwise the parameter is the Base64
                // of "<guid>:<Base64 of key>", with the GUID written in its default hyphenated
                // form.
                if (AuthorizationKey != null && ConnectorGuid != Guid.Empty)
                {
                    var schema = AuthenticationSchemes.Basic.ToString();
                    var parameter = Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", ConnectorGuid, Convert.ToBase64String(AuthorizationKey))));

                    return new AuthenticationHeaderValue(schema, parameter);
                }

                return null;
            }
        }
    }
}
