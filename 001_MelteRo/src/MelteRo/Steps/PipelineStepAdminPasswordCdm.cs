namespace MelteRo.Steps
{
    #region using
    using System;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using log4net;
    using Pipes;
    using EapNetworkLib;
    using System.Text.RegularExpressions;
    #endregion

    /// <summary>
    /// The step uses to set the Admin password on the device through the CDM AccountPolicy
    /// </summary>
    internal class PipelineStepAdminPasswordCdm : PipelineStep
    {
        #region Fields

        private INetworkManagerXmlRest xmlRest;

        #endregion Fields

        #region Properties It helps for Unit tests

        /// <summary>
        /// Gets or sets XmlRest.
        /// </summary>
        internal INetworkManagerXmlRest XmlRest
        {
            private get
            {
                // When no instance has been injected, the pipeline's NetworkManager is used, so
                // tests can set XmlRest to a stub and leave production code untouched.
                return this.xmlRest ?? NetworkManager;
            }

            set
            {
                this.xmlRest = value;
            }
        }

        #endregion Properties

        #region Override
        /// <summary>
        /// It helps to invoke the step to set the Admin password
        /// </summary>
        /// <param name="stepResult">
        /// The <c>string</c> value contains the updated value set to the device
        /// </param>
        /// <returns>
        /// The <c>bool</c> value that helps to verify the step execution passed or failed
        /// </returns>
        protected override bool Execute(out object stepResult)
        {
            // Getting pipeline last result that contains the device response
            string deviceAccountPolicyResponse = this.Pipeline.LastResult?.ToString();
            // Any JsonReaderException from parsing the policy or the version parameter is caught
            // below and ends the step with false, but it leaves the pipeline result code
            // unchanged.
            try
            {
                // Reads current Password from the access credentials
                string currentPassword = this.Pipeline.Access.Credentials.AdminPassword;

                // Reads new Password from input json request
                this.Pipeline.Parameters.TryGetValue("adminPasswordToSet", out var param);

                // Holds the json that provides the version value
                this.Pipeline.Parameters.TryGetValue("ValueFromUrl", out var isCdmAccountPolicy);

                // A flag to control cdm account policy url
                this.Pipeline.Parameters.TryGetValue("url", out var cdmAccountPolicyUrl);

                string passwordToSet = param?.ToString();
                // The "ValueFromUrl" parameter has to hold a JSON object; if it is missing, the
                // ToString call throws and the general catch rethrows the exception.
                string versionValue = JObject.Parse(isCdmAccountPolicy.ToString()).SelectToken("version")?.ToString();

                // Checks if device has any value set
                if (deviceAccountPolicyResponse != null)
                {
                    string minimumPasswordLength;
                    string getComplexityEnabled;

                    // The "ResponseAsEmpty" marker means the device sent back no policy, so the
                    // defaults below are used in place of parsing.
                    if (deviceAccountPolicyResponse != "ResponseAsEmpty")
                    {
                        // Reads minimumPasswordLength on device
                        minimumPasswordLength = JObject.Parse(deviceAccountPolicyResponse.ToString()).SelectToken("minimumPasswordLength")?.ToString();

                        // Reads passwordComplexity on Device
                        getComplexityEnabled = JObject.Parse(deviceAccountPolicyResponse).SelectToken("enablePasswordComplexity")?.ToString();
                    }
                    else
                    {
                        // These defaults apply when the device has no policy: a password must have
                        // at least 8 characters and pass the complexity check.
                        minimumPasswordLength = "8";
                        getComplexityEnabled = "true";
                    }

                    // Checks password length compliance with current value on device
                    if (!CheckPasswordLength(passwordToSet, minimumPasswordLength))
                    {
                        // Length is checked before complexity, so a password that is both short
                        // and weak is reported as InvalidPasswordLength.
                        stepResult = string.Empty;
                        this.Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                        this.Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidPasswordLength;
                        return false;
                    }

                    // Checks password complexity value with current value on device
                    if (!CheckPasswordComplexity(passwordToSet, getComplexityEnabled))
                    {
                        stepResult = string.Empty;
                        this.Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                        this.Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.NonCompliantPassword;
                        return false;
                    }

                    // The body is serialized as
                    // {"version":...,"credentials":{"currentPassword":...,"proposedPassword":...}};
                    // the property names come from the lowercase members of the classes below.
                    CredentialsToSet credentialsObject = new CredentialsToSet
                    {
                        version = versionValue.ToString(),
                        credentials = new AdminPassword
                        {
                            currentPassword = currentPassword.ToString(),
                            proposedPassword = passwordToSet
                        }
                    };

                    string devicerequest = JsonConvert.SerializeObject(credentialsObject);
                    string u = cdmAccountPolicyUrl.ToString();
                    // The step returns true once SetRawData comes back; whatever the device sends
                    // in the response content is not examined.
                    var response = this.XmlRest.SetRawData(this.Pipeline, u, devicerequest);
                    var deviceresponse = response.Content;

                    // On success the step result is the new password in plain text.
                    stepResult = passwordToSet;
                    return true;
                }
                else
                {
                    // A null LastResult means the policy read failed, and that is reported as
                    // invalid input rather than as an exception.
                    stepResult = "ERROR_NULL_INPUT";
                    this.Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                    this.Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                    string message = string.Format("pipeline.LastResult is null. Error occured while retreiving Admin AccountPolicy Response , so it is returning null.");
                    Log.Error(message);
                    this.AddResultDetails(message);
                    return false;
                }
            }
            catch (JsonSerializationException jsonex)
            {
                this.AddResultDetails("Invalid json input obtained while Serializing");
                Log.Error($"Error in Json Serialization for {nameof(PipelineStepAdminPasswordCdm)}: exception= {jsonex}");
                this.Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                this.Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidJsonFormat;
                stepResult = string.Empty;
                return false;
            }
            catch (JsonReaderException jsonexception)
            {
                // Thrown when an error occurs while reading Json text.
                Log.Info("Exception occured while parsing the Json: " + jsonexception.Message);
                stepResult = this.Pipeline.LastResult;
                this.AddResultDetails("The json was not in proper format");
                return false;
            }
            catch (EapOAuthAccessException ex)
            {
                Log.Error("Failed with EapOAuthAccessException");
                // OAuth access failures are passed to the caller so that authentication can be
                // handled above this step.
                throw ex;
            }
            catch (Exception ex)
            {

                string errorMessage = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
                errorMessage = ex.InnerException == null ? errorMessage : errorMessage + " InnerException= " + ex.InnerException.Message;
                Log.Error("The details of the error occured for " + nameof(PipelineStepAdminPasswordCdm) + " : exception type=" + ex.GetType().Name + ", exception message=" + ex.Message);
                this.AddResultDetails(errorMessage);

                // The error text is scanned for "BadRequest" because a rejected current password
                // comes back as an exception rather than a status code; every other exception is
                // rethrown.
                if (errorMessage.Contains("BadRequest"))
                {
                    Log.Error("Passed current admin password is wrong");
                    this.AddResultDetails("Bad Request for the admin password value");
                    this.Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    this.Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                    stepResult = string.Empty;
                    return false;

                }

                throw;
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// The methods helps to check Passworld Length conpliance with device's minimum password length
        /// </summary>
        /// <param name="passwordToSet"> it contains the string value to set</param>
        /// <param name="minimumLength"> contains the device's value of minimum password length</param>
        /// <returns>
        /// A <c>bool </c> that holds the result of password length compliance with device value
        /// </returns>
        private static bool CheckPasswordLength(string passwordToSet, string minimumLength)
        {
            // for storing password length
            var length = passwordToSet.Length;

            // converting minimum length in integer format
            var resultNumber = int.Parse(minimumLength);

            // Checking password length is >= than the minimum length present in device
            if (length < resultNumber)
            {
                // return false if length is less than the minimum length
                return false;
            }
            else
            {
                // return true when passwordLength is >= than minimum length
                return true;
            }
        }

        /// <summary>
        /// The methods helps to check Passworld Complexity with device's password complexity value
        /// </summary>
        /// <param name="passwordToSet"> it contains the string value to set</param>
        /// <param name="getComplexityEnabled"> it is device value for PasswordComplexity</param>
        /// <returns> 
        /// A <c>bool </c> that holds the result of password complexity compliance with device value
        /// </returns>
        private static bool CheckPasswordComplexity(string passwordToSet, string getComplexityEnabled)
        {
            var checkPasswordComplexity = false;

            // Compares null value will not be occured because of the checker step 
            if (string.Compare(getComplexityEnabled, "true") == 0)
            {
                Log.Debug("Password Complexity enabled on device.");
                // The pattern needs at least three of four character classes: upper case, lower
                // case, digit and non-word character. For example "abc123!" passes using lower
                // case, digit and symbol, while "abcdef12" fails because it has only two classes.
                if (Regex.IsMatch(passwordToSet, "((?=.*[A-Z])(?=.*[a-z])(?=.*\\d)" + "|(?=.*[a-z])(?=.*\\d)(?=.*\\W)" + "|(?=.*\\d)(?=.*\\W)(?=.*[A-Z])" + "|(?=.*[A-Z])(?=.*[a-z])(?=.*\\W))"))
                {
                    checkPasswordComplexity = true;
                }
                
            }
            else
            {
                checkPasswordComplexity = true;
            }

            return checkPasswordComplexity;
        }
        #endregion
    }
    /// <summary>
    /// JSON payload shape; the member names are lowercase so that they serialize to the property
    /// names the device expects.
    /// </summary>
    internal class AdminPassword
    {
        public string currentPassword { get; set; }

        public string proposedPassword { get; set; }
    }
    internal class CredentialsToSet
    {
        public string version { get; set; }

        /// <summary>
        /// The type is object so that the serializer writes the runtime AdminPassword members.
        /// </summary>
        public object credentials { get; set; }
    }

}
