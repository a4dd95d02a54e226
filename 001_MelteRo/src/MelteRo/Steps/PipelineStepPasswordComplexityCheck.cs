/*
 * Checks a password, or a password length, that an earlier pipeline step left in
 * Pipeline.LastResult against the password-complexity setting read from the device. The Operand
 * decides where the complexity flag comes from and which checks run. The flag can come from a
 * pipeline parameter, an SNMP OID, a JEDI security XPath or the SecurityDyn XML resource. A failed
 * check still returns true, but sets the step result to the Operand string instead of LastResult;
 * a passing check hands LastResult on unchanged. The first class also stores the flag it found in
 * the "Complexity" parameter, which PipelineStepCheckPasswordContainsUserName reads later.
 */
using System;
using System.Text.RegularExpressions;
using EapNetworkLib;
using EapXmlRepository;
using MelteRo.Metadata;
using System.Collections.Generic;
using MelteRo.Pipes;
using MelteRo.Binding;
using System.Linq;
using IXVEVO.JamServices.Libraries.Wpp;
using McoTranslation.Message;

namespace MelteRo.Steps
{
    #region PipelineStepPasswordComplexityCheck

    /// <summary>
    /// Picks one device read per Operand, then runs the checks shared by all branches at the end of
    /// Execute. The only exception is "samsungMinLength", which does its own range check and can
    /// return early.
    /// </summary>
    internal class PipelineStepPasswordComplexityCheck : PipelineStep
    {
        /// <summary>
        /// Set only in the JEDI branch, from whether Operand contains "admin" or "remote". Because
        /// it is a field, it keeps its value between runs of the same step instance.
        /// </summary>
        private string xpath;

        protected override bool Execute(out object stepResult)
        {
            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                string msg = string.Format("PipelineStep Prepend operand is null.  An operand to compare against must be provided.  Input Validation failed.");
                Log.Error(msg);
                AddResultDetails(msg);
                return false;
            }
            if (Pipeline.LastResult == null)
            {
                stepResult = "ERROR_NULL_INPUT"; 
                string msg = string.Format("pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.");
                Log.Error(msg);
                AddResultDetails(msg);
                return false;
            }
            // The port override applies only to the device reads below and is removed again before
            // the checks. Parameters.Add throws if the key is already present, so the early
            // returns before line 163 remove it first, or a second run on the same
            // pipeline would throw here.
            Pipeline.Parameters.Add("portOverride", 7627);
            string gettingPasswordComplexityNode = null;
            // Captured before any branch runs. For the *PasswordToSet operands LastResult is the
            // candidate password; for the *MinLength operands the same value is parsed as a
            // length.
            string pwdValueToSet = Pipeline.LastResult.ToString();

            // Contains and Equals are ordinal and case-sensitive, so operand spelling must match
            // exactly. The branches are tried in order and the first match wins.
            if (Operand.Contains("SNMPV3"))
            {
                try
                {
                    object complexityValue;
                    // Takes the flag from a pipeline parameter instead of the device. Any casing
                    // of "True" is normalised to "true" because the shared checks compare
                    // case-sensitively. Other values such as "False" are kept as they are and so
                    // disable the regex check.
                    gettingPasswordComplexityNode = Pipeline.Parameters.TryGetValue("complexityValue", out complexityValue) ? complexityValue?.ToString() : null;
                    if (gettingPasswordComplexityNode != null && string.Compare(gettingPasswordComplexityNode, "True", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        gettingPasswordComplexityNode = "true";
                    }
                }
                catch (Exception e)
                {
                    Log.Debug("CCC Features are not present on the device");
                    gettingPasswordComplexityNode = null;
                }
            }
            else if (Operand.Equals("samsungMinLength"))
            {
                // Limits for this branch are 4..64 by default, raised to 8..64 when the device
                // reports complexity. Example: a LastResult of 6 passes with complexity off, but
                // fails once the OID returns "2".
                int deviceMinLength = 4;
                int maxLength = 64;
                // A non-numeric LastResult leaves lastResult at 0, which is below both minimums
                // and so always fails the range check.
                int.TryParse(Pipeline.LastResult.ToString(), out int lastResult);

                try
                {
                    gettingPasswordComplexityNode = NetworkManager.GetSnmpValue(Pipeline, "1.3.6.1.4.1.236.11.5.11.81.32.6.1.3.2.1.5.0", "Integer");

                    // Only the reading "2" counts as enabled. Any other reading stays as its raw
                    // string and, if the length passes, is stored as "Complexity" unchanged.
                    if (string.Compare(gettingPasswordComplexityNode, "2") == 0)
                    {
                        gettingPasswordComplexityNode = "true";
                    }

                }
                catch (Exception e)
                {
                    Log.Debug("CCC Features are not present on the device");
                    gettingPasswordComplexityNode = null;
                }

                if (string.Compare(gettingPasswordComplexityNode, "true") == 0)
                {
                    deviceMinLength = 8;
                    Log.Debug("Password Complexity enabled on device.");
                }

                // This branch returns before the shared checks below, so "Complexity" is not
                // stored; the port override is removed before returning.
                if (lastResult < deviceMinLength || lastResult > maxLength)
                {
                    Pipeline.Parameters.Remove("portOverride");
                    stepResult = Operand;
                    return true; // return true to get out of the current PipelineStep chain and move on to the next one.
                }
            }
            else if (Operand.Equals("samsungPasswordToSet"))
            {
                // Since the device admin password max length is 64 it is mandatory to have complexity turned on.
                gettingPasswordComplexityNode = "true";
            }
            else if (Operand.Equals("herbsPasswordToSet"))
            {
                try
                {
                    gettingPasswordComplexityNode = NetworkManager.GetSnmpValue(Pipeline, "1.3.6.1.4.1.236.11.5.11.81.32.6.1.3.2.1.5.0", "Integer");

                    // Maps the OID's reading to the flag: 1 to "false", 2 to "true", and 3 to
                    // null. Null skips all shared checks and leaves "Complexity" untouched; any
                    // other reading is kept as is. Once a key matches, the replaced value equals
                    // no later key, so at most one mapping applies.
                    var dicobj = new Dictionary<string, string>() {
                        { "1", "false"}, {"2", "true"}, {"3", null} };
                    var list = dicobj.ToList();

                    list.ForEach((vlist) =>
                    {
                        if (vlist.Key.Equals(gettingPasswordComplexityNode))
                        {
                            gettingPasswordComplexityNode = vlist.Value;
                        }
                    });

                }
                catch (Exception e)
                {
                    Log.Debug("AdminPasswordComplexity is not present on the device");
                    gettingPasswordComplexityNode = null;
                }

            }
            else
            {
                //Admin Authentication Settings
                if (Operand.Contains("admin"))
                {
                    xpath = "//sec:AdministratorAuthenticationSettings/sec:PolicyDetails/sec:PasswordSettings/sec:IsPasswordComplexityEnabled";
                }
                //Remote Authentication Settings
                else if (Operand.Contains("remote"))
                {
                    xpath = "//sec:RemoteConfigurationAuthenticationSettings/sec:PolicyDetails/sec:PasswordSettings/sec:IsPasswordComplexityEnabled";
                }

                try
                {
                    // Reads the flag from the JEDI security service. A failure is only logged as a
                    // warning and leaves the flag null, so the step passes LastResult through
                    // without any check.
                    gettingPasswordComplexityNode = NetworkManager.GetXmlRestValue(Pipeline,
                            "/security",
                            new XmlSelectionParams { Xpath = xpath },
                            null,
                            "GetRequestJedi.SecurityService");

                    if (gettingPasswordComplexityNode == null)
                    {
                        Log.Verbose("CCC Features are not present on the device");
                    }
                }
                catch (Exception e)
                {
                    Log.Warn("Could not find the PasswordComplexity Node value. Exception=" + e.Message);
                }
            }
            // Every path that reaches here runs this removal, whether or not the device read
            // succeeded, because the catches above swallow their exceptions.
            Pipeline.Parameters.Remove("portOverride");

            if (gettingPasswordComplexityNode != null)
            {
                // Remove then Add replaces a value left by an earlier run, so "Complexity" holds
                // the latest non-null reading.
                Pipeline.Parameters.Remove("Complexity");
                Pipeline.Parameters.Add("Complexity", gettingPasswordComplexityNode);
                if (Operand.Equals("adminMinLength") || Operand.Equals("remoteMinLength"))
                {
                    int.TryParse(Pipeline.LastResult.ToString(), out int lastResult);

                    // A missing or unparsable MCVersion leaves mcVersion null. Comparing null
                    // against 8.4 yields false, so the 16-character maximum applies.
                    Pipeline.Parameters.TryGetValue("MCVersion", out object deviceMCVersion);

                    Version.TryParse(deviceMCVersion?.ToString(), out Version mcVersion);

                    bool passwordLength = MethodForCheckingPasswordMinLength(gettingPasswordComplexityNode, lastResult, Operand, mcVersion);

                    if (!passwordLength)
                    {
                        stepResult = Operand;
                        return true; // return true to get out of the current PipelineStep chain and move on to the next one.
                    }

                }
                // Reached by operands such as "samsungPasswordToSet" and "herbsPasswordToSet",
                // after any length check. It runs the regex against the password captured at the
                // start.
                if (Operand.Contains("Password"))
                {
                    bool passwordcomplexity = checkPasswordComplexity(pwdValueToSet, gettingPasswordComplexityNode, Operand);

                    if (passwordcomplexity == false)
                    {
                        stepResult = Operand;
                        return true; // return true to get out of the current PipelineStep chain and move on to the next one.
                    }


                }
            }
            Log.Debug("Done Check for Expression");
            stepResult = Pipeline.LastResult;
            return true;

        }

        /// <summary>
        /// Accepts a length between a minimum and a maximum. The minimum is 0, or 3 when the flag
        /// is exactly "true"; the maximum is 16, or 32 when the device version is 8.4 or later.
        /// Example: length 20 with complexity on passes on version 8.4 (3 &lt;= 20 &lt;= 32), but
        /// fails on 8.3, where the cap is 16.
        /// </summary>
        private static bool MethodForCheckingPasswordMinLength(string gettingPasswordComplexityNode,
            int lastResult,
            string Operand,
            Version mcid)
        {
            bool passwordLength = false;
            int deviceMinLength = 0;
            int maxLength = 16;
            Version maxLengthMCVersion = new Version("8.4");

            if (mcid >= maxLengthMCVersion)
            {
                maxLength = 32;
            }

            if (string.Compare(gettingPasswordComplexityNode, "true") == 0)
            {
                deviceMinLength = 3;
                Log.Debug("Password Complexity enabled on device.");
            }

            if (lastResult >= deviceMinLength && lastResult <= maxLength)
            {
                passwordLength = true;
            }

            return passwordLength;
        }

        /// <summary>
        /// Passes any password when the flag is not exactly "true". Otherwise the four lookahead
        /// alternatives are the four ways to pick three of uppercase, lowercase, digit and non-word
        /// character, so at least three classes must appear somewhere in the string. Example:
        /// "abc123!" passes (lower, digit, symbol) but "abcdef12" fails with only two; an
        /// underscore is a word character, so it does not count as a symbol.
        /// </summary>
        private static bool checkPasswordComplexity(string pwdValueToSet,
            string gettingPasswordComplexityNode,
            string Operand)
        {
            bool passwordcomplexity = false;

            if (string.Compare(gettingPasswordComplexityNode, "true") == 0)
            {
                Log.Debug("Password Complexity enabled on device.");

                if (Regex.IsMatch(pwdValueToSet, @"((?=.*[A-Z])(?=.*[a-z])(?=.*\d)|(?=.*[a-z])(?=.*\d)(?=.*\W)|(?=.*\d)(?=.*\W)(?=.*[A-Z])|(?=.*[A-Z])(?=.*[a-z])(?=.*\W))"))
                {
                    passwordcomplexity = true;
                }
            }
            else
            {
                passwordcomplexity = true;
            }

            return passwordcomplexity;
        }
    }

    #endregion PipelineStepPasswordComplexityCheck

    #region PipelineStepPasswordComplexityCheckLimo

    /// <summary>
    /// Same result contract as the class above, for devices that expose the flag in
    /// /DevMgmt/SecurityDyn.xml, where the value that turns checks on is "enabled". This class
    /// stores no "Complexity" parameter. The device read is not wrapped in a try, so an exception
    /// from GetXmlRestValue leaves Execute.
    /// </summary>
    internal class PipelineStepPasswordComplexityCheckLimo : PipelineStep
    {
        private string xpath;
        /// <summary>
        /// Holds the outcome of the most recent check; each check overwrites it before it is read.
        /// </summary>
        private bool resultVariable = false;

        protected override bool Execute(out object stepResult)
        {
            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                string msg = string.Format("PipelineStep Prepend operand is null.  An operand to compare against must be provided.  Input Validation failed.");
                Log.Error(msg);
                AddResultDetails(msg);
                return false;
            }
            if (Pipeline.LastResult == null)
            {
                stepResult = "ERROR_NULL_INPUT";
                string msg = string.Format("pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.");
                Log.Error(msg);
                AddResultDetails(msg);
                return false;
            }
            string gettingPasswordComplexityNode = null;
            string pwdValueToSet = Pipeline.LastResult.ToString();

            //Admin Authentication Settings
            if (Operand.Contains("admin"))
            {
                xpath = @"/secdyn:SecurityDyn/secdyn:AdminPasswordPolicy/secdyn:ComplexityOption";
            }
            string resource = @"/DevMgmt/SecurityDyn.xml";

            gettingPasswordComplexityNode = NetworkManager.GetXmlRestValue(Pipeline, resource, new XmlSelectionParams { Xpath = xpath }, null, string.Empty);

            // A null flag skips the length check but still reaches the password check, which then
            // passes because null is not "enabled".
            if (gettingPasswordComplexityNode == null)
            {
                Log.Verbose("Complexity Feature Not supported");

            }
            else if (Operand.Equals("adminMinLength"))
            {
                int.TryParse(Pipeline.LastResult.ToString(), out int lastResult);

                resultVariable = MethodForCheckingPasswordMinLength(gettingPasswordComplexityNode, lastResult);

                if (resultVariable == false)
                {
                    stepResult = Operand;
                    return true; // return true to get out of the current PipelineStep chain and move on to the next one.
                }

            }
            if (Operand.Contains("Password"))
            {
                resultVariable = checkPasswordComplexity(pwdValueToSet, gettingPasswordComplexityNode, Operand);

                if (resultVariable == false)
                {
                    stepResult = Operand;
                    return true; // return true to get out of the current PipelineStep chain and move on to the next one.
                }


            }
            stepResult = Pipeline.LastResult;
            return true;

        }

        /// <summary>
        /// The length must be in 0..16, or in 3..16 when the flag is exactly "enabled". Unlike the
        /// class above, this has no version-based maximum.
        /// </summary>
        private static bool MethodForCheckingPasswordMinLength(string gettingPasswordComplexityNode, int lastResult)
        {
            bool passwordLength = false;
            int deviceMinLength = 0;
            int maxLength = 16;

            if (string.Compare(gettingPasswordComplexityNode, "enabled") == 0)
            {
                deviceMinLength = 3;
                Log.Debug("Password Complexity enabled on device.");
            }

            if (lastResult >= deviceMinLength && lastResult <= maxLength)
            {
                passwordLength = true;
            }

            return passwordLength;
        }

        private static bool checkPasswordComplexity(string pwdValueToSet, string gettingPasswordComplexityNode, string Operand)
        {
            bool passwordcomplexity = false;

            if (string.Compare(gettingPasswordComplexityNode, "enabled") == 0)
            {
                Log.Debug("Password Complexity enabled on device.");

                if (Regex.IsMatch(pwdValueToSet, @"((?=.*[A-Z])(?=.*[a-z])(?=.*\d)|(?=.*[a-z])(?=.*\d)(?=.*\W)|(?=.*\d)(?=.*\W)(?=.*[A-Z])|(?=.*[A-Z])(?=.*[a-z])(?=.*\W))"))
                {
                    passwordcomplexity = true;
                }
            }
            else
            {
                passwordcomplexity = true;
            }

            return passwordcomplexity;
        }
    }

    #endregion PipelineStepPasswordComplexityCheckLimo
}
