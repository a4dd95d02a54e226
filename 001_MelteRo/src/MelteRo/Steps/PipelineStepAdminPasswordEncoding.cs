/*
 * Produces the admin password value to send to a device. It returns the adminPasswordToSet
 * parameter unchanged for addresses that are not WPP devices, and for WPP devices whose
 * PasswordEncoding node cannot be read. Otherwise it asks the device proxy for a one-time service
 * key and reads the hex key and key id from the first otps entry. It then wraps the password in a
 * JWE built with direct AES-128-GCM encryption. Any failure after the node check records result
 * details and returns an empty result with false.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using MelteRo;
using MelteRo.Metadata;
using MelteRo.Pipes;
using MelteRo.Steps;
using EapNetworkLib;
using Jose;
using log4net;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace MelteRo.Steps
{
    internal class PipelineStepAdminPasswordEncoding : PipelineStep
    {
        private INetworkManagerXmlRest xmlRest;
        private IEapWebClientFactory webClientFactory;

        /// <summary>
        /// This property can be set to substitute another implementation; when none is set, the
        /// getter falls back to the step's NetworkManager.
        /// </summary>
        internal INetworkManagerXmlRest XmlRest
        {
            private get
            {
                return this.xmlRest ?? NetworkManager;
            }

            set
            {
                this.xmlRest = value;
            }
        }

        /// <summary>
        /// With no factory set, each read creates a new EapWebClientFactory.
        /// </summary>
        internal IEapWebClientFactory WebClientFactory
        {
            private get
            {
                return this.webClientFactory ?? new EapWebClientFactory();
            }

            set
            {
                this.webClientFactory = value;
            }
        }

        protected override bool Execute(out object stepResult)
        {
            PipelineStep.Log.Error("Entered the pipelinestep AdminPasswordEncoding");
            string xmlResult = null;
            string JwtValue = string.Empty;
            JToken response = null;
            // A missing parameter leaves patToSetValue null.
            Pipeline.Parameters.TryGetValue("adminPasswordToSet", out var patToSet);
            string patToSetValue = patToSet?.ToString();
            if (DeviceAddress.IsWppDevice(Pipeline.Access.Address))
            {
                string getJson = "//sec:SecurityService/sec:AdministratorAuthenticationSettings/dd:PasswordEncoding";

                // Reading the node only decides whether encoding applies. An error or a null node
                // falls back to the plain password and still reports success.
                try
                {
                    xmlResult = NetworkManager.GetXmlRestValue(Pipeline, "/security", new XmlSelectionParams() { Xpath = getJson }, (HttpRequestOptions)null, "GetRequestJedi.SecurityService");
                    PipelineStep.Log.Debug("Password Encoding node retrieved is " + xmlResult);
                }
                catch (Exception ex)
                {
                    PipelineStep.Log.Error("Password Encoding node cannot be retrieved " + ex.Message);
                    stepResult = patToSetValue;
                    return true;
                }

                if (xmlResult == null)
                {
                    PipelineStep.Log.Info("Password Encoding node is null");
                    stepResult = patToSetValue;
                    return true;
                }

                string address = Pipeline.Access.Address;
                string cloudId = DeviceAddress.GetCloudId(address);

                try
                {
                    // endpoint url for connecting to the device
                    string httpRequestScheme = "https://";
                    // The POST goes over HTTPS to the device address itself, with the device's
                    // cloud id in the path. It carries an empty body and the device credentials.
                    var httpRequestUrl = httpRequestScheme + address +
                                     "/ProxyAPI/v2/WppDevices/" + cloudId + "/OtpServiceKey";

                    // Set up Web client to perform the Http request.
                    var client = this.WebClientFactory.Create(address, null, null);
                    var request = EapHttpRequestMessage.Create(HttpMethod.Post, httpRequestUrl, new NetLibDeviceCredentials(Pipeline.Access.Credentials.NetworkLibraryCredentials));
                    request.Content = new StringContent(string.Empty);

                    PipelineStep.Log.Info("Proceeding to set");
                    var uriToken = client.CallOtpServiceKey(request);
                    PipelineStep.Log.Info("Password encoding response received");
                    response = JToken.Parse(uriToken?.Content);
                }
                catch (Exception ex)
                {
                    PipelineStep.Log.Error("Error in PipelineStepAdminPasswordEncoding for OtpServiceKey: " + ex.Message);
                    this.AddResultDetails("Error in PipelineStepAdminPasswordEncoding for OtpServiceKey: " + ex.Message);
                    stepResult = string.Empty;
                    return false;
                }

                string key = string.Empty;
                string kid = string.Empty;
                try
                {
                    // SelectToken returns null when the path is missing, so an absent key or kid
                    // gives null here without an exception. A null key later fails inside
                    // GenerateJwt, and the catch around that call turns the failure into a false
                    // result.
                    key = response.SelectToken("otps[0].key")?.ToString();

                }
                catch (Exception ex)
                {
                    PipelineStep.Log.Error("Error in PipelineStepAdminPasswordEncoding for key generation: " + ex.Message);
                    this.AddResultDetails("Error in PipelineStepAdminPasswordEncoding for key generation: " + ex.Message);
                    stepResult = string.Empty;
                    return false;

                }

                try
                {
                    kid = response.SelectToken("otps[0].kid")?.ToString();

                }
                catch (Exception ex)
                {
                    PipelineStep.Log.Error("Error in PipelineStepAdminPasswordEncoding for kid generation: " + ex.Message);
                    this.AddResultDetails("Error in PipelineStepAdminPasswordEncoding for kid generation: " + ex.Message);
                    stepResult = string.Empty;
                    return false;
                }


                // aud is fixed and iss carries the cloud id; both go into the JWE header.
                string aud = "com.hp.cdm.platform.stratus.service.svc_dss";
                string iss = string.Format("com.hp.cdm.platform.stratus.entityId.{0}", cloudId);

                try
                {
                    PipelineStep.Log.Info("Generating Jwt password");
                    JwtValue = this.GenerateJwt(patToSetValue, key, kid, aud, iss);
                }

                catch (Exception ex)
                {

                    PipelineStep.Log.Error("Error from PipelineStepAdminPasswordEncoding: " + ex.Message);
                    this.AddResultDetails("Error from PipelineStepAdminPasswordEncoding: " + ex.Message);
                    stepResult = string.Empty;
                    return false;

                }
                // Only this path returns an encoded value; every other success path returns the
                // plain parameter.
                stepResult = JwtValue;
                return true;
            }
            else
            {
                stepResult = patToSetValue;
                return true;
            }
        }

        /// <summary>
        /// Builds and serializes a JWT from a symmetric key made of the secret's UTF-8 bytes. The
        /// token has sub, a fresh jti, iss and aud claims plus one role claim per entry in roles,
        /// and it expires expireMinutes from now in UTC.
        /// </summary>
        public string GenerateJwtToken(string secretKey, string issuer, string audience, int expireMinutes, string[] roles)
        {
            var signingKey = new SymmetricSecurityKey(System.Text.Encoding.UTF8.GetBytes(secretKey));
            var credentials = new Microsoft.IdentityModel.Tokens.SigningCredentials(signingKey, "A128GCM");

            var claims = new List<System.Security.Claims.Claim> {
            new System.Security.Claims.Claim("sub", "username"),
            new System.Security.Claims.Claim("jti", Guid.NewGuid().ToString()),
            new System.Security.Claims.Claim("iss", issuer),
            new System.Security.Claims.Claim("aud", audience)
            };
            foreach (var role in roles)
            {
                claims.Add(new System.Security.Claims.Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", role));
            }

            var token = new System.IdentityModel.Tokens.Jwt.JwtSecurityToken(
                issuer,
                audience,
                claims,
                expires: DateTime.UtcNow.AddMinutes(expireMinutes),
                signingCredentials: credentials
            );

            return new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler().WriteToken(token);
        }

        /// <summary>
        /// Encrypts the password as the JWE payload, using the key directly (dir) under A128GCM, so
        /// the decoded key must be 16 bytes, which is 32 hex characters. The header carries kid,
        /// the fixed content type, aud, iss and a new jti per call, so tokens differ between calls.
        /// </summary>
        private string GenerateJwt(string password, string key, string kid, string aud, string iss)
        {
            PipelineStep.Log.Debug("Entered method GenerateJwt to generate Jwt ");

            try
            {
                // Converting Hex string to Bytes
                byte[] enckey = HexStringToByteArray(key);
                var headers = new Dictionary<string, object>()
                        {
                            { "kid",  kid},
                            { "cty",  "vnd.hp.cdm.service.dss.version.1.resource.dssPasswordEncryption+json"  },
                            { "aud",  aud  },
                            {  "iss", iss },
                            { "jti",  Guid.NewGuid().ToString() }
                        };


                string jwt = Jose.JWT.Encode(password, enckey, Jose.JweAlgorithm.DIR, Jose.JweEncryption.A128GCM, null, headers);
                PipelineStep.Log.Info("Token generated");
                return jwt;
            }

            catch (SecurityTokenEncryptionKeyNotFoundException ex)
            {
                // Each listed exception type is logged, added to the result details and rethrown
                // for Execute to catch. Other exception types pass through without either.
                PipelineStep.Log.Error("SecurityTokenEncryptionKeyNotFoundException occurred, 'key parameter is not found in the token's signing or encryption key set. " + ex.Message);
                this.AddResultDetails(ex.Message);

                throw ex;
            }

            catch (CryptographicException ex)
            {
                PipelineStep.Log.Error("CryptographicException occurred,  " + ex.Message);
                this.AddResultDetails(ex.Message);
                throw ex;

            }
            catch (InvalidOperationException ex)
            {
                PipelineStep.Log.Error("InvalidOperationException occurred,  " + ex.Message);
                this.AddResultDetails(ex.Message);
                throw ex;

            }

            catch (ArgumentException ex)
            {
                PipelineStep.Log.Info("ArgumentException occurred,  " + ex.Message);
                this.AddResultDetails(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Decodes two hex characters per byte, accepting upper or lower case: "0aFF" gives {0x0A,
        /// 0xFF}. An odd length makes the last Substring throw, a non-hex pair throws
        /// FormatException, and null throws before the loop.
        /// </summary>
        public static byte[] HexStringToByteArray(string hex)
        {
            int NumberChars = hex.Length;
            byte[] bytes = new byte[NumberChars / 2];
            for (int i = 0; i < NumberChars; i += 2)
            {
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            }

            return bytes;
        }
    }
}
