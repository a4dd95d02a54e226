using System;

namespace EapNetworkLib
{
    /// <summary>
    /// Base class for all Network settings and provides generic processing support.
    /// </summary>
    public abstract class Setting
    {
        /// <summary>
        /// One logger shared by every setting type.
        /// </summary>
        protected static readonly IEapLogger Log = EapLog.EapNetworkLibLog;

        /// <summary>
        /// Defaults to false, so a setting whose Status is set and whose Verify is false counts as
        /// unmatched in Manager.VerifySettings.
        /// </summary>
        private bool ignoreSetExceptions;

        /// <summary>
        /// The credentials to use when communicating with the device.
        /// </summary>
        protected NetLibDeviceCredentials credentials;

        /// <summary>
        /// Protected field that holds the user-defined ID for this setting.
        /// </summary>
        protected string configItemId;

        /// <summary>
        /// Protected field that holds the text value of the setting.
        /// </summary>
        protected string settingValue;

        /// <summary>
        /// If true, always set the value even if it is already at the value.
        /// </summary>
        protected bool alwaysSet;

        /// <summary>
        /// Gets or sets the utility-defined cookie for use by client code.
        /// </summary>
        protected object cookie;

        /// <summary>
        /// Protected field that holds the amount of time to wait after this setting is gotten.
        /// </summary>
        protected int getDelay;

        /// <summary>
        /// Protected field that holds the amount of time to wait after this setting is set.
        /// </summary>
        protected int setDelay;

        /// <summary>
        /// Protected field that holds whether to verify the current value before setting it.
        /// </summary>
        protected bool verify = true;

        /// <summary>
        /// Occurs when an exception (if any) occurred while processing this setting.
        /// </summary>
        protected EapNetworkException status;

        /// <summary>
        /// Protected field that holds whether the value of EapUiConstants.Password settings are written the log via Logger.
        /// In other words, if this field is true, passwords will be obfuscated.
        /// </summary>
        protected bool obfuscatePasswords;

        /// <summary>
        /// Holds the password constant used to replace the actual password.
        /// </summary>
        protected const string passwordConstant = "*****";

        /// <summary>
        /// Initializes a new instance of the Setting class.
        /// </summary>
        protected Setting()
        {
            // Each setting starts with its own default credentials so DeviceCredentials is
            // non-null until a caller assigns null.
            credentials = new NetLibDeviceCredentials();
        }

        /// <summary>
        /// Gets or sets the credentials to be used when accessing the device.
        /// Not all operations will use specified credentials, for example non-password protected web pages will ignore this setting.
        /// </summary>
        public virtual NetLibDeviceCredentials DeviceCredentials
        {
            get { return credentials; }
            set { credentials = value; }
        }

        /// <summary>
        /// Gets or sets the user-defined ID for this test item.
        /// </summary>
        public string ConfigItemId
        {
            get { return configItemId; }
            set { configItemId = value; }
        }

        /// <summary>
        /// Gets or sets the utility-defined cookie for use by client code.
        /// </summary>
        public object Cookie
        {
            get { return cookie; }
            set { cookie = value; }
        }

        /// <summary>
        /// Gets or sets the text value of the setting.
        /// </summary>
        public string Value
        {
            get { return settingValue; }
            set { settingValue = value; }
        }

        /// <summary>
        /// Gets or sets whether to always set the value even if it is already at the value.
        /// </summary>
        public bool AlwaysSet
        {
            get { return alwaysSet; }
            set { alwaysSet = value; }
        }

        /// <summary>
        /// Gets or sets whether to verify the current value before setting it.
        /// </summary>
        public virtual bool Verify
        {
            get { return verify; }
            set { verify = value; }
        }

        /// <summary>
        /// Gets or sets the amount of time to wait after this setting is gotten.
        /// </summary>
        public int GetDelay
        {
            get { return getDelay; }
            set { getDelay = value; }
        }

        /// <summary>
        /// Gets or sets the amount of time to wait after this setting is set.
        /// </summary>
        public int SetDelay
        {
            get { return setDelay; }
            set { setDelay = value; }
        }

        /// <summary>
        /// Gets or sets whether to swallow exceptions when setting/verifying settings.
        /// </summary>
        public bool IgnoreSetExceptions
        {
            get { return ignoreSetExceptions; }
            set { ignoreSetExceptions = value; }
        }

        /// <summary>
        /// Gets or sets an exception (if any) which occurred while processing this setting.
        /// </summary>
        public EapNetworkException Status
        {
            get { return status; }
            set { status = value; }
        }

        /// <summary>
        /// Gets or sets whether passwords are obfuscated when written to the log.
        /// </summary>
        public bool ObfuscatePasswords
        {
            get { return obfuscatePasswords; }
            set { obfuscatePasswords = value; }
        }

        /// <summary>
        /// Returns the real value or a *******
        /// </summary>
        /// <param name="value">Real Password Value</param>
        /// <returns></returns>
        public object ObfuscateLogValue(object value)
        {
            // The argument is returned unchanged when masking is off, so the caller sees its own
            // object back, not a copy or a string.
            var retstring = value;

            if (ObfuscatePasswords)
            {
                // Any value is replaced whole by the fixed mask, not just password-looking parts;
                // callers should only pass values that are entirely secret.
                retstring = passwordConstant;
            }

            return retstring;
        }

        /// <summary>
        /// Exposed form data sent to devices. If the flag is set, the passwords will be replaced with dummy data
        /// </summary>
        /// <param name="value">The form data containing the password and other oauth token</param>
        /// <returns>The original data with the password and oath token replaced with dummy value</returns>
        public object ObfuscateFormData(object value)
        {
            string returnValue = string.Empty;

            try
            {
                if (ObfuscatePasswords)
                {
                    // A non-string argument makes this cast throw, which the catch below turns
                    // into the bare mask.
                    returnValue = (string)value;
                    int endPos;
                    int startIndex; 
                    int length; 
                    // Each field's value runs from just after its key up to the next named key; if
                    // that following key is absent, IndexOf gives -1 and Substring throws, so the
                    // whole result becomes the mask.
                    if (returnValue.Contains("fldPassword_PJL="))
                    {
                        startIndex = returnValue.IndexOf("fldPassword_PJL=", StringComparison.Ordinal);
                        endPos = returnValue.IndexOf("&fldVerify_PJL=", StringComparison.Ordinal);
                        startIndex = startIndex + "fldPassword_PJL=".Length;
                        // Example: key found at 10, so the value starts at 10 + 16 = 26; with
                        // "&fldVerify_PJL=" at 34 the length is 8 characters.
                        length = endPos - startIndex;
                        // Replace swaps every occurrence of the value text anywhere in the string,
                        // not only this field, and an empty value (length 0) makes Replace throw.
                        returnValue = returnValue.Replace(returnValue.Substring(startIndex, length), passwordConstant);
                    }

                    // The steps run in this order because each later search works on the string
                    // already changed by earlier replacements.
                    if (returnValue.Contains("username="))
                    {
                        startIndex = returnValue.IndexOf("username=", StringComparison.Ordinal);
                        endPos = returnValue.IndexOf("&authPassphraseAlgorithm=", StringComparison.Ordinal);
                        startIndex = startIndex + "username=".Length;
                        length = endPos - startIndex;
                        returnValue = returnValue.Replace(returnValue.Substring(startIndex, length), passwordConstant);
                    }

                    // Because "authPassphraseAlgorithm=" is handled first, the later
                    // "authPassphrase=" search finds the key at its own position rather than
                    // inside the algorithm key.
                    if (returnValue.Contains("authPassphraseAlgorithm="))
                    {
                        startIndex = returnValue.IndexOf("authPassphraseAlgorithm=", StringComparison.Ordinal);
                        endPos = returnValue.IndexOf("&authPassphrase=", StringComparison.Ordinal);
                        startIndex = startIndex + "authPassphraseAlgorithm=".Length;
                        length = endPos - startIndex;
                        returnValue = returnValue.Replace(returnValue.Substring(startIndex, length), passwordConstant);
                    }

                    if (returnValue.Contains("authPassphrase="))
                    {
                        startIndex = returnValue.IndexOf("authPassphrase=", StringComparison.Ordinal);
                        endPos = returnValue.IndexOf("&privacyPassphraseAlgorithm=", StringComparison.Ordinal);
                        startIndex = startIndex + "authPassphrase=".Length;
                        length = endPos - startIndex;
                        returnValue = returnValue.Replace(returnValue.Substring(startIndex, length), passwordConstant);
                    }

                    // The same ordering holds here: the algorithm key is masked before the plain
                    // "privacyPassphrase=" key is searched.
                    if (returnValue.Contains("privacyPassphraseAlgorithm="))
                    {
                        startIndex = returnValue.IndexOf("privacyPassphraseAlgorithm=", StringComparison.Ordinal);
                        endPos = returnValue.IndexOf("&privacyPassphrase=", StringComparison.Ordinal);
                        startIndex = startIndex + "privacyPassphraseAlgorithm=".Length;
                        length = endPos - startIndex;
                        returnValue = returnValue.Replace(returnValue.Substring(startIndex, length), passwordConstant);
                    }

                    if (returnValue.Contains("privacyPassphrase="))
                    {
                        startIndex = returnValue.IndexOf("privacyPassphrase=", StringComparison.Ordinal);
                        endPos = returnValue.IndexOf("&Applie=", StringComparison.Ordinal);
                        startIndex = startIndex + "privacyPassphrase=".Length;
                        length = endPos - startIndex;
                        returnValue = returnValue.Replace(returnValue.Substring(startIndex, length), passwordConstant);
                    }
                }
            }
            catch (Exception e)
            {
                // On any failure the whole value is replaced by the mask, so a malformed string is
                // never logged in full.
                Log.Error("Unexpected exception obfuscating passwords: " + e.Message);
                returnValue = passwordConstant;
            }

            return returnValue;
        }

        /// <summary>
        /// Exposed form data sent to devices. If the flag is set, the password will be replaced with dummy data
        /// </summary>
        /// <param name="value">The form data containing the password</param>
        /// <returns>The original data with the password replaced with dummy value</returns>
        public object ObfuscateTicketValue(object value)
        {
            string returnValue = string.Empty;

            try
            {
                if (ObfuscatePasswords)
                {
                    returnValue = (string)value;
                    int endPos;
                    int startIndex;
                    int length;
                    // Each element's text between its opening and closing tag is masked; a missing
                    // closing tag makes the length negative and ends in the catch below.
                    if (returnValue.Contains("<dd:Password>"))
                    {
                        startIndex = returnValue.IndexOf("<dd:Password>", StringComparison.Ordinal);
                        endPos = returnValue.IndexOf("</dd:Password>", StringComparison.Ordinal);
                        startIndex = startIndex + "<dd:Password>".Length;
                        length = endPos - startIndex;
                        returnValue = returnValue.Replace(returnValue.Substring(startIndex, length), passwordConstant);
                    }

                    if (returnValue.Contains("<dd:PJLPassword>"))
                    {
                        startIndex = returnValue.IndexOf("<dd:PJLPassword>", StringComparison.Ordinal);
                        endPos = returnValue.IndexOf("</dd:PJLPassword>", StringComparison.Ordinal);
                        startIndex = startIndex + "<dd:PJLPassword>".Length;
                        length = endPos - startIndex;
                        returnValue = returnValue.Replace(returnValue.Substring(startIndex, length), passwordConstant);
                    }

                    if (returnValue.Contains("<dd:OldPJLPassword>"))
                    {
                        startIndex = returnValue.IndexOf("<dd:OldPJLPassword>", StringComparison.Ordinal);
                        endPos = returnValue.IndexOf("</dd:OldPJLPassword>", StringComparison.Ordinal);
                        startIndex = startIndex + "<dd:OldPJLPassword>".Length;
                        length = endPos - startIndex;
                        returnValue = returnValue.Replace(returnValue.Substring(startIndex, length), passwordConstant);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Unexpected exception obfuscating passwords: " + e.Message);
                returnValue = passwordConstant;
            }

            return returnValue;
        }
    }
}
