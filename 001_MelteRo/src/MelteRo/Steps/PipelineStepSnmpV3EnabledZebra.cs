/*
 * Reads or sets the SNMPv3 enable setting on a Zebra printer, depending on the request's operation
 * type. The current value is read first over SGD, through a Zebra SDK connection on the default
 * ZPL port. A Get request turns a "?" reply into EapItemNotSupportedException. A Set request
 * builds a configure-one JSON request, authenticated as admin with the protected-mode password,
 * and sends it to port 9200 through SendSnmpV3JsonToDevice. SDK connection failures return false
 * with a network-error reason, other exceptions are logged and rethrown, and the SDK connection is
 * closed in finally.
 */
using Zebra.Sdk.Comm;
using Zebra.Sdk.Printer;
using System;
using EapNetworkLib;
using Newtonsoft.Json;
using System.Web.Script.Serialization;
using System.Net.Sockets;
using System.Text;

namespace MelteRo.Steps
{
    class PipelineStepSnmpV3EnabledZebra : PipelineStep
    {
        protected override bool Execute(out Object stepResult)
        {
            
            // Missing parameters stay null. On a Set request valueToSet.Equals then throws, and
            // protectedModePassword.ToString throws whenever a payload is built without it.
            Object valueToSet;
            Pipeline.Parameters.TryGetValue("valueToSet", out valueToSet);
            

            Object protectedModePassword;
            Pipeline.Parameters.TryGetValue("protectedModePassword", out protectedModePassword);

            TcpConnection printerConnection = null;

            try
            {
                // Create a printer connection object
                printerConnection = new TcpConnection(Pipeline.Access.Address, TcpConnection.DEFAULT_ZPL_TCP_PORT);
                printerConnection.Open();

                // This reply drives both the Get answer and the guard on turning SNMPv3 on below.
                String snmpResult = SGD.GET("ip.snmpv3.enable", printerConnection);

                RequestOperationType configOperation = Pipeline.ConfigItemRequest.XFormType; 

                // The operation is compared by its enum name, so only members named exactly Get or
                // Set enter a branch. Any other operation reads the setting and goes straight to
                // the final return.
                if (configOperation.ToString().Equals("Get"))
                {
                    // Exact, case-sensitive matches here, unlike the Contains test used in the Set
                    // branch.
                    if (snmpResult.Equals("on"))
                    {
                        stepResult = true;
                    }
                    if (snmpResult.Equals("off"))
                    {
                        stepResult = false;
                    }
                    // A "?" reply raises EapItemNotSupportedException, which the general catch
                    // logs, records and rethrows.
                    if (snmpResult.Equals("?"))
                    {
                        throw new EapItemNotSupportedException();
                    }
                }

                Object jsonRequestPayload = null;

                int port = 9200;  //since we are updating device, we need port number to 9200

                String ipAddress = Pipeline.Access.Address;


                if (configOperation.ToString().Equals("Set"))
                {
                    // Only the exact, case-sensitive strings "False" and "True" build a payload.
                    if (valueToSet.Equals("False"))
                    {
                        jsonRequestPayload = new RootObject
                        {
                            Protect = new Protect
                            {
                                Snmpv3Authentication = new Snmpv3Authentication
                                {
                                    Username = "admin",
                                    Password = protectedModePassword.ToString(),
                                    Type = "basic"
                                },
                                Operation = "configure-one",
                                ConfigureSnmpv3 = new ConfigureSnmpv3
                                {
                                    Snmpv3Enable = "off"
                                }
                            }
                        };
                    }
                    else if (valueToSet.Equals("True"))
                    {
                        // Turning SNMPv3 on is requested only when the current reading contains
                        // "on".
                        if (snmpResult.Contains("on"))
                        {
                            jsonRequestPayload = new RootObject
                            {
                                Protect = new Protect
                                {
                                    Snmpv3Authentication = new Snmpv3Authentication
                                    {
                                        Username = "admin",
                                        Password = protectedModePassword.ToString(),
                                        Type = "basic"
                                    },
                                    Operation = "configure-one",
                                    ConfigureSnmpv3 = new ConfigureSnmpv3
                                    {
                                        Snmpv3Enable = "on"
                                    }
                                }
                            };
                        }
                        else
                        {
                            // When the printer does not report SNMPv3 on, the pipeline result is
                            // set to Failed with the non-compliant-password reason, and no
                            // exception is thrown here.
                            Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                            Pipeline.ResultReason = McoTranslation.Message.McoResultReason.SnmpV3EnabledFailureForNonCompliantPassword;
                        }
                    }

                    

                // Convert C# object to JSON string
                string jsonString = JsonConvert.SerializeObject(jsonRequestPayload, Newtonsoft.Json.Formatting.Indented);

                // Indented output begins with the opening brace and a line break. Dropping the
                // first two characters and prefixing "{}{" sends an empty object ahead of the
                // request object.
                jsonString = "{}{" + jsonString.Substring(2);

                 SendSnmpV3JsonToDevice(ipAddress, port, jsonString);
                    
                }


                }
            catch (ConnectionException e)
            {
                // Only the Zebra SDK's ConnectionException lands here. Socket errors from the port
                // 9200 send take the general catch and are rethrown.
                stepResult = String.Empty;
                string connectionFailureMessage = string.Format("An error occured while connecting to device in PipelineStepSGDCommandsForZebra: " + e.Message);
                Log.Error(connectionFailureMessage);
                AddResultDetails(connectionFailureMessage);
                Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ResultReason = McoTranslation.Message.McoResultReason.NetworkError;

                return false;
            }
            catch (Exception e)
            {
                // Any other failure is logged and added to the result details before being
                // rethrown to the pipeline.
                stepResult = String.Empty;
                string exceptionMsg = string.Format("An Exception occured at PipelineStepSGDCommandsForZebra : " + e.Message);
                Log.Error(exceptionMsg);
                AddResultDetails(exceptionMsg);
                throw e;
            }
            finally
            {
                // Closed whenever the connection object was created, including after a failed
                // Open.
                if (printerConnection != null)
                {
                    printerConnection.Close();
                    Log.Info("Connection Closed");
                }
            }

            // Normal completion of either branch returns true with Pipeline.LastResult as the step
            // result.
            stepResult = Pipeline.LastResult;
            return true;          
        }

        /// <summary>
        /// Opens a new TCP connection per command, ends the payload with CRLF and reads at most one
        /// 1024-byte reply. Any exception is logged and rethrown to the caller.
        /// </summary>
        public static void SendSnmpV3JsonToDevice(string ipAddress, int port, string jsonPayload)
        {


            // The using blocks dispose the stream and the client, closing the socket once the
            // single read returns.
            try
            {

                // Connect to the Zebra printer
                using (TcpClient client = new TcpClient(ipAddress, port))
                {
                    using (NetworkStream stream = client.GetStream())
                    {
                        // ✅ Append "\r\n" at the end of the JSON payload
                        string finalPayload = jsonPayload + "\r\n";

                        // Convert string to byte array
                        byte[] data = Encoding.UTF8.GetBytes(finalPayload);

                        // Send JSON data to the updating printer
                        stream.Write(data, 0, data.Length);
                        stream.Flush();

                        // Optionally read response
                        byte[] response = new byte[1024];
                        // Read returns 0 when the printer closes without replying, which gives an
                        // empty string; a longer reply is cut to what this one read of up to 1024
                        // bytes returns.
                        int bytesRead = stream.Read(response, 0, response.Length);
                        string responseString = Encoding.UTF8.GetString(response, 0, bytesRead);
                    }
                }
            }
            catch (Exception e)
            {
                string exceptionMsg = string.Format("An Exception occured at PipelineStepEnableProtectedModeForZebra : " + e.Message);
                Log.Error(exceptionMsg);
                throw;
            }
        }


    }
    /// <summary>
    /// Top-level wrapper; the whole request sits under the "protect" key.
    /// </summary>
    public class RootObject
    {
        [JsonProperty("protect")]
        public Protect Protect { get; set; }
    }

    /// <summary>
    /// Request body; the setting change is keyed "configure-one", the same string used as the
    /// Operation value.
    /// </summary>
    public class Protect
    {
        [JsonProperty("authentication")]
        public Snmpv3Authentication Snmpv3Authentication { get; set; }

        [JsonProperty("operation")]
        public string Operation { get; set; }

        [JsonProperty("configure-one")]
        public ConfigureSnmpv3 ConfigureSnmpv3 { get; set; }
    }

    /// <summary>
    /// Credentials object written under "authentication", with the keys lower-cased by the
    /// attributes.
    /// </summary>
    public class Snmpv3Authentication
    {
        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }
    }

    /// <summary>
    /// Carries the single setting, written as "snmpv3-enable" with "on" or "off".
    /// </summary>
    public class ConfigureSnmpv3
    {
        [JsonProperty("snmpv3-enable")]
        public string Snmpv3Enable { get; set; }
    }

}
