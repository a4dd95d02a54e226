using MelteRo.Pipes;
using System.Collections.Concurrent;
using System;


namespace MelteRo.Steps
{
    /// <summary>
    /// Returns LastResult when its length is within the device's password limits, and otherwise
    /// returns the Operand as the result; the step reports success in both cases.
    /// </summary>
    internal class PipelineStepMinimumPasswordLengthCheck : PipelineStep
    {
        private INetworkManagerSnmp snmpManager;
        private INetworkManagerXmlRest xmlRest;

        private string xpath;

        internal INetworkManagerSnmp SnmpManager
        {
            // Falls back to the shared manager unless a replacement is injected.
            private get { return snmpManager ?? NetworkManager.Instance; }
            set { snmpManager = value; }
        }

        internal INetworkManagerXmlRest XmlRest
        {
            private get { return xmlRest ?? this.NetworkManager; }
            set { xmlRest = value; }
        }

        /// <summary>
        /// Checks the network's minimum password against the current input's length.
        /// </summary>
        protected override bool Execute(out object stepResult)
        {
            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                string message = string.Format("PipelineStep Prepend operand is null.  An operand to compare against must be provided.  Input Validation failed.");
                Log.Error(message);
                AddResultDetails(message);
                return false;
            }

            if (Pipeline.LastResult == null)
            {
                stepResult = "ERROR_NULL_INPUT";
                string message = string.Format("pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.");
                Log.Error(message);
                AddResultDetails(message);
                return false;
            }

            // Add throws if "portOverride" is already present. It is removed at the end of the
            // normal path and before the short-password return; the return for an overlong
            // password without a MinLength endpoint leaves it in the parameters.
            Pipeline.Parameters.Add("portOverride", 7627);

            // Default maximum; the branches below raise or lower it for the operand's password
            // type.
            int maxPwLength = 16;
            int length = Pipeline.LastResult.ToString().Length;

            string minPwLength = null;  

            if (Operand.Contains("SNMPV3"))
            {
                try
                {
                    maxPwLength = 255;
                    if (Operand == "$SNMPV3DIPassword")
                    {
                        maxPwLength = 32;
                    }

                    object lengthValue;
                    // SNMPv3 minimum comes from the "minLength" parameter; if it is absent, any
                    // length is accepted.
                    minPwLength = Pipeline.Parameters.TryGetValue("minLength", out lengthValue) ? lengthValue?.ToString() : null;
                }
                catch {minPwLength = null;}
            }
            else if (Operand.Contains("samsung"))
            {
                try
                {
                    // Passwords shorter than 8 are rejected before any SNMP query is made.
                    if (length < 8)
                    {
                        Pipeline.Parameters.Remove("portOverride");
                        stepResult = Operand;
                        return true;
                    }

                    maxPwLength = 64;
			        minPwLength = NetworkManager.GetSnmpValue(Pipeline, "1.3.6.1.4.1.236.11.5.11.81.32.6.1.3.2.1.4.0", "Integer");

                }
                catch {minPwLength = null;}
            }
            else if (Operand.Equals("NetworkSnmpPasswordToSet"))
            {
                // No minimum, so only the 16-character maximum applies.
                minPwLength = "0";
            }
            else
            {
                Version matchedVersion = new Version("8.4");
                object mcVersion;
                Pipeline.Parameters.TryGetValue("MCVersion", out mcVersion);
                Version mcNetworkVersion;

                Version.TryParse(mcVersion?.ToString(), out mcNetworkVersion);

                // A null or unparsable MCVersion compares less than 8.4 and keeps the 16-character
                // maximum.
                if (mcNetworkVersion >= matchedVersion)
                {
                    maxPwLength = 32;
                }
                if (Operand.Contains("admin"))
                {
                    xpath = "//sec:AdministratorAuthenticationSettings/sec:PolicyDetails/sec:PasswordSettings/sec:MinLength";
                }
                else if (Operand.Contains("remote"))
                {
                    xpath = "//sec:RemoteConfigurationAuthenticationSettings/sec:PolicyDetails/sec:PasswordSettings/sec:MinLength";
                }

                // If the operand contains neither "admin" nor "remote", xpath keeps any value from
                // an earlier run of this instance.
                minPwLength = XmlRest.GetXmlRestValue(Pipeline, "/security", new XmlSelectionParams
                {
                    Xpath = xpath
                }, null, "GetRequestJedi.SecurityService");

                // If  GetXmlRestValue returned a null value then 
                // no endpoint is present so a pw differnt than the default will throw as an error
                if (minPwLength == null && length > maxPwLength)
                {                    
                    stepResult = Operand;
                    return true;  
                }
            }

            Pipeline.Parameters.Remove("portOverride");

            if (minPwLength == null)
            {
                // SNMPV3 was not enabled so all values are valid
                stepResult = Pipeline.LastResult;
                return true;
            }

            
            int minLength;
            // A non-numeric minimum becomes 0, so only the maximum is checked.
            int.TryParse(minPwLength, out minLength);
            if (minLength <= length && length <= maxPwLength)
            {
                stepResult = Pipeline.LastResult;
                return true;
            }
           
            stepResult = Operand;
            return true;
        }
    }
}
