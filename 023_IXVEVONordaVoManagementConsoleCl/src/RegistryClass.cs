/*
 * Reads, writes and deletes registry entries under HKEY_LOCAL_MACHINE through one lazily created
 * instance, whose parent path and two subkey names come from application settings, upper-cased
 * once in the constructor. Methods named Public work under regKeyPath\regPublicKeyName, the others
 * under regKeyPath\regKeyName. Each call opens the base key in the view chosen for the OS bitness,
 * opens the subkey, and throws a plain Exception when the subkey or value is missing. Failures are
 * logged and rethrown unchanged. isValidMessage strips line breaks from text placed in log lines.
 */
using Microsoft.Win32;
using System;
using System.Configuration;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Common
{
    public class RegistryClass
    {
        #region Class Members

        /// <summary>
        /// Filled from the HPREGISTRYKEYPATH setting and copied into regKeyPath, the parent path
        /// every method builds on.
        /// </summary>
        string velvitoCalmelixRegistryKeyPath;
        private const string HKEYLOCALMACHINE = "HKEY_LOCAL_MACHINE";
        /// <summary>
        /// Lock guarding creation of regClass, so threads racing on the first RegClassInstance
        /// access build a single instance.
        /// </summary>
        private static object syncRoot = new Object();
        private static RegistryClass regClass = null;
        /// <summary>
        /// Set once in the constructor and used by every OpenBaseKey call.
        /// </summary>
        private RegistryView registryView;
        /// <summary>
        /// Subkey under regKeyPath used by the methods without Public in their name.
        /// </summary>
        private string regKeyName = string.Empty;
        /// <summary>
        /// Subkey under regKeyPath used by GetRegistryPublicFieldValue and EditPublicFieldValue.
        /// </summary>
        private string regPublicKeyName = string.Empty;
        private string regKeyPath = string.Empty;

        public enum NordaVoRegistryKeyValueName
        {
            Registered,
            TimeRemaining,
            TrialPeriod
        }
        #endregion

        #region Class Contructor
        //Singleton Registry Class
        private RegistryClass()
        {
            // A missing setting makes AppSettings return null and ToUpper throw
            // NullReferenceException, which surfaces from the first RegClassInstance access.
            // Upper-casing does not change which key opens, since registry names are
            // case-insensitive.
            velvitoCalmelixRegistryKeyPath = ConfigurationManager.AppSettings["HPREGISTRYKEYPATH"].ToUpper();
            regKeyName = ConfigurationManager.AppSettings["MGTSKEYNAME"].ToUpper();
            regPublicKeyName = ConfigurationManager.AppSettings["MGTSPUBLICKEYNAME"].ToUpper();
            // Goes by OS bitness, not process bitness: on 64-bit Windows even a 32-bit process
            // opens the 64-bit view, so it sees the same keys as a 64-bit process rather than the
            // WOW6432Node copy.
            if (System.Environment.Is64BitOperatingSystem)
            {
                registryView = RegistryView.Registry64;

            }
            else
            {
                registryView = RegistryView.Registry32;
            }
            regKeyPath = velvitoCalmelixRegistryKeyPath;
        }

        #endregion

        #region Public Methods
        //This is a public class accessible by all class
        public static RegistryClass RegClassInstance
        {
            get
            {
                // Outer check skips the lock once the instance exists; the inner check stops a
                // thread that waited on the lock from building a second one.
                if (regClass == null)
                {
                    lock (syncRoot)
                    {
                        if (regClass == null)
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "Creating RegistryClass Instance");
                            regClass = new RegistryClass();
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "Created RegistryClass Instance");
                        }
                    }
                }
                return regClass;
            }
        }
        /// <summary>
        /// "To get NORDAVO software registry path."
        /// </summary>
        public string RegistryKeyPath
        {
            get
            {
                return regKeyPath + @"\\" + regKeyName;
            }
        }

        /// <summary>
        /// RegistryHiveLocalMachineName
        /// </summary>
        public string RegistryHiveLocalMachineName
        {
            get
            {
                return HKEYLOCALMACHINE;
            }
        }

        /// <summary>
        /// "To get value for a particular registry key." 
        /// </summary>
        /// <param name="rskeyvalue"></param>
        public string GetRegistryFieldValue(string rskeyvalue)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Flow, "End::RegistryClass::GetRegistryFieldValue()");
                // Null becomes empty, and an empty value name reads the key's unnamed default
                // value.
                rskeyvalue = string.IsNullOrEmpty(rskeyvalue) ? string.Empty : rskeyvalue;
                string rskeyFieldValue = string.Empty;
                // Passing null as the key makes the private overload open regKeyPath\regKeyName.
                rskeyFieldValue = this.GetRegistryFieldValue(null, rskeyvalue);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Flow, "End::RegistryClass::GetRegistryFieldValue()");
                return rskeyFieldValue;
            }
            catch (Exception)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::RegistryClass:GetRegistryFieldValue():Exception occurred while getting registry field value");
                throw;
            }
            
        }

        /// <summary>
        /// "To get Public key value for a particular registry key."
        /// </summary>
        /// <param name="rskeyvalue"></param>
        public string GetRegistryPublicFieldValue(string rskeyvalue)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Flow, "End::RegistryClass::GetRegistryPublicFieldValue()");
                rskeyvalue = string.IsNullOrEmpty(rskeyvalue) ? string.Empty : rskeyvalue;
                string rskeyFieldValue = string.Empty;
                // Passing null as the key makes the private overload open
                // regKeyPath\regPublicKeyName.
                rskeyFieldValue = this.GetRegistryPublicFieldValue(null, rskeyvalue);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Flow, "End::RegistryClass::GetRegistryPublicFieldValue()");
                return rskeyFieldValue;
            }
            catch (Exception)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::RegistryClass:GetRegistryPublicFieldValue():Exception occurred while getting registry field value");
                throw;
            }
        }

        /// <summary>
        /// "To Edit Public Key value for a particular registry key."
        /// </summary>
        /// <param name="rskeyField"></param>
        /// <param name="rskeyFieldvalue"></param>
        public void EditPublicFieldValue(string rskeyField, string rskeyFieldvalue)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Flow, "End::RegistryClass::EditPublicFieldValue()");
                rskeyField = string.IsNullOrEmpty(rskeyField) ? string.Empty : rskeyField;
                rskeyFieldvalue = string.IsNullOrEmpty(rskeyFieldvalue) ? string.Empty : rskeyFieldvalue;
                using (RegistryKey rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
                {
                    // Opened writable; a missing subkey comes back null and raises the not-found
                    // Exception below.
                    using (RegistryKey rks = rk.OpenSubKey(regKeyPath + @"\" + regPublicKeyName, true))
                    {
                        if (rks == null)
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "RegistryClass:EditPublicFieldValue():Registry entry for " + isValidMessage(regKeyPath) + @"\" + regPublicKeyName + " not found!");
                            throw new Exception("Registry entry for " + regKeyPath + @"\" + regPublicKeyName + "  not found!");
                        }
                        else
                        {
                            // Stored as REG_SZ, replacing any existing value of that name whatever
                            // its kind; a null value is written as an empty string and an empty
                            // field name writes the default value.
                            rks.SetValue(rskeyField, rskeyFieldvalue, RegistryValueKind.String);
                        }
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Flow, "End::RegistryClass::EditPublicFieldValue()");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::RegistryClass:EditPublicFieldValue():Exception occurred while editing the registry field");
                // Bare throw keeps the original stack trace; the not-found Exception thrown above
                // is also caught here, so it is logged twice before leaving.
                throw;
            }
        }

        /// <summary>
        /// "To Edit value for a particular registry key."
        /// </summary>
        /// <param name="rskeyField"></param>
        /// <param name="rskeyFieldvalue"></param>
        public void EditFieldValue(string rskeyField, string rskeyFieldvalue)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Flow, "End::RegistryClass::EditFieldValue()");
                rskeyField = string.IsNullOrEmpty(rskeyField) ? string.Empty : rskeyField;
                rskeyFieldvalue = string.IsNullOrEmpty(rskeyFieldvalue) ? string.Empty : rskeyFieldvalue;
                using (RegistryKey rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
                {
                    // Works on regKeyPath\regKeyName, the same subkey GetRegistryFieldValue reads
                    // by default.
                    using (RegistryKey rks = rk.OpenSubKey(regKeyPath + @"\" + regKeyName, true))
                    {
                        if (rks == null)
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "RegistryClass:EditFieldValue():Registry entry for " + isValidMessage(regKeyPath) + @"\" + isValidMessage(regKeyName) + " not found!");
                            throw new Exception("Registry entry for " + regKeyPath + @"\" + regKeyName + "  not found!");
                        }
                        else
                        {
                            rks.SetValue(rskeyField, rskeyFieldvalue, RegistryValueKind.String);
                        }
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Flow, "End::RegistryClass::EditFieldValue()");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::RegistryClass:EditFieldValue():Exception occurred while editing the registry field");
                throw;
            }
        }

        /// <summary>
        /// "To DELETE SUB KEY in a particular registry key."
        /// </summary>
        /// <param name="rskey"></param>
        public void DeleteSubKey(string rskey)  //Function to delete Registry sub-key
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Flow, "End::RegistryClass::DeleteSubKey()");
                rskey = string.IsNullOrEmpty(rskey) ? string.Empty : rskey;
                using (RegistryKey rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
                {
                    using (RegistryKey rks = rk.OpenSubKey(regKeyPath + @"\" + regKeyName, true))
                    {
                        if (rks == null)
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "RegistryClass:DeleteSubKey():Registry entry for " + isValidMessage(regKeyPath) + @"\" + isValidMessage(regKeyName) + " not found!");
                            throw new Exception("Registry entry for " + isValidMessage(regKeyPath) + @"\" + isValidMessage(regKeyName) + "  not found!");
                        }
                        else
                        {
                            // This overload throws if the named subkey does not exist or still has
                            // subkeys of its own.
                            rks.DeleteSubKey(rskey);
                        }
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Flow, "End::RegistryClass::DeleteSubKey()");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::RegistryClass:DeleteSubKey():Exception occurred while deleting the sub key");
                throw;
            }
        }

        /// <summary>
        /// To DELETE FIELD VALUE in a particular registry key
        /// </summary>
        /// <param name="rk"></param>
        /// <param name="field"></param>
        public void DeleteFieldValue(RegistryKey rk, string field)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Flow, "End::RegistryClass::DeleteFieldValue()");
                // A null key or one without subkeys is left untouched, even if it holds a value
                // named field.
                if (rk != null)
                {
                    if (rk.SubKeyCount > 0)
                    {
                        foreach (String keyName in rk.GetSubKeyNames())
                        {
                            // The value is deleted from rk itself, not from the matching subkey,
                            // and a missing value raises no error. Example: subkeys "Alpha" and
                            // "Beta" with field "alph" delete rk's value "alph" once.
                            if (keyName.ToLower().Contains(field)) { rk.DeleteValue(field, false); }
                        }
                        // Recurses only into subkeys that have children of their own, opening each
                        // writable; subkeys with no children are never visited.
                        foreach (String keyName in rk.GetSubKeyNames())
                        {
                            if (rk.OpenSubKey(keyName).SubKeyCount > 0)
                            {
                                DeleteFieldValue(rk.OpenSubKey(keyName, true), field);
                            }
                        }
                    }
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Flow, "End::RegistryClass::DeleteFieldValue()");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::RegistryClass:DeleteFieldValue():Exception occurred while deleting the field value");
                throw;
            }
        }

        /// <summary>
        /// To create new registry key
        /// </summary>
        /// <param name="regKey"></param>
        public void CreateNewRegistryKey(string regKey)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Flow, "Begin::RegistryClass::CreateNewRegistryKey()");
                regKey = string.IsNullOrEmpty(regKey) ? string.Empty : regKey;
                using (RegistryKey rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
                {
                    // New keys are created only as children of regKeyPath\regKeyName.
                    using (RegistryKey rks = rk.OpenSubKey(regKeyPath + @"\" + regKeyName, true))
                    {
                        if (rks == null)
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "RegistryClass:CreateNewRegistryKey():Registry entry for " + isValidMessage(regKeyPath) + @"\" + isValidMessage(regKeyName) + " not found!");
                            throw new Exception("Registry entry for " + regKeyPath + @"\" + regKeyName + "  not found!");
                        }
                        else
                        {
                            // CreateSubKey opens an existing key instead of failing, so a repeated
                            // call leaves the key as it is.
                            rks.CreateSubKey(regKey);
                        }
                    }
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Flow, "End::RegistryClass::CreateNewRegistryKey()");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::RegistryClass:CreateNewRegistryKey():Exception occurred while creating new registry key");
                throw;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// "To get value for a particular registry key." 
        /// </summary>
        /// <param name="rskey"></param>
        /// <param name="rskeyvalue"></param>
        private string GetRegistryFieldValue(string rskey, string rskeyvalue)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Flow, "Begin::RegistryClass::GetRegistryFieldValue()");
                rskeyvalue = string.IsNullOrEmpty(rskeyvalue) ? string.Empty : rskeyvalue;
                // Example: with regKeyPath "A" and regKeyName "B", a null rskey opens "A\B" while
                // rskey "C" opens "A\C", a sibling of B rather than a child.
                rskey = string.IsNullOrEmpty(rskey) ? regKeyPath + @"\" + regKeyName : regKeyPath + @"\" + rskey;
                string rskeyFieldValue = string.Empty;
                using (RegistryKey rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
                {
                    // Opened read-only, which is all a read needs.
                    using (RegistryKey rks = rk.OpenSubKey(rskey))
                    {
                        if (rks == null)
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "RegistryClass:GetRegistryFieldValue():Registry entry for " + isValidMessage(rskey) + " not found!");
                            throw new Exception("Registry entry for " + rskey + "  not found!");
                        }
                        // A null default tells a missing value apart from an existing empty
                        // string, which is non-null and returns "".
                        if (rks.GetValue(rskeyvalue, (Object)null) == null)
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "RegistryClass:GetRegistryFieldValue():Registry entry for " + isValidMessage(rskeyvalue) + "  not found!");
                            throw new Exception("Registry entry for " + rskeyvalue + " not found!");
                        }
                        else
                        {
                            // ToString turns non-string kinds into text, so a DWORD holding 1
                            // returns "1".
                            rskeyFieldValue = rks.GetValue(rskeyvalue).ToString();
                        }
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Flow, "End::RegistryClass::GetRegistryFieldValue()");
                return rskeyFieldValue;
            }
            catch (Exception)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::RegistryClass:GetRegistryFieldValue():Exception occurred while getting registry field value");
                throw;
            }
        }

        /// <summary>
        /// "To get Public key value for a particular registry key." 
        /// </summary>
        /// <param name="rskey"></param>
        /// <param name="rskeyvalue"></param>
        private string GetRegistryPublicFieldValue(string rskey, string rskeyvalue)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Flow, "Begin::RegistryClass::GetRegistryPublicFieldValue()");
                rskeyvalue = string.IsNullOrEmpty(rskeyvalue) ? string.Empty : rskeyvalue;
                // Same path rule as GetRegistryFieldValue, but the default subkey is
                // regPublicKeyName.
                rskey = string.IsNullOrEmpty(rskey) ? regKeyPath + @"\" + regPublicKeyName : regKeyPath + @"\" + rskey;
                string rskeyFieldValue = string.Empty;
                using (RegistryKey rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
                {
                    using (RegistryKey rks = rk.OpenSubKey(rskey))
                    {
                        if (rks == null)
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "RegistryClass:GetRegistryPublicFieldValue():Registry entry for " + isValidMessage(rskey) + " not found!");
                            throw new Exception("Registry entry for " + rskey + "  not found!");
                        }
                        if (rks.GetValue(rskeyvalue, (Object)null) == null)
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "RegistryClass:GetRegistryPublicFieldValue():Registry entry for " + isValidMessage(rskeyvalue) + "  not found!");
                            throw new Exception("Registry entry for " + rskeyvalue + " not found!");
                        }
                        else
                        {
                            rskeyFieldValue = rks.GetValue(rskeyvalue).ToString();
                        }
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Flow, "End::RegistryClass::GetRegistryPublicFieldValue()");
                return rskeyFieldValue;
            }
            catch (Exception)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::RegistryClass:GetRegistryPublicFieldValue():Exception occurred while getting registry field value");
                throw;
            }

        }

        // It is for validating user input
        public String isValidMessage(String userInput)
        {
            String _userInput = "";

            try
            {
                // Null or empty input returns "".
                if (!String.IsNullOrEmpty(userInput))
                {


                    // replace line breaks with _
                    _userInput = userInput.Replace('\n', '_');
                    _userInput = _userInput.Replace('\r', '_');


                }

                return _userInput;
            }

            catch (Exception ex)
            {
                _userInput = "";
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::Executer:isValidMessage():" + ex.Message);
                return _userInput;
            }
        }
        #endregion
    }
}
