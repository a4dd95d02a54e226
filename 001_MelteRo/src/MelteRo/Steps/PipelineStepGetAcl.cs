/*
 * Reads and writes a device access list of IP address and mask pairs over SNMP. The get step reads
 * an entry count from the OID named by the CountControl parameter, fetches that many IpAddress-n
 * and Mask-n values from their OIDs, and pads the dictionary with empty strings up to ten pairs.
 * The set step takes such a dictionary from the previous step, blanks the IP and mask control
 * OIDs, writes each non-empty pair through those same two control OIDs with a cache write-back
 * after each pair, then runs a new get step and compares the read-back with what it wrote.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MelteRo;
using MelteRo.Pipes;
using EapNetworkLib;
using McoTranslation.Message;

namespace MelteRo.Steps
{
    /// <summary>
    /// This PipelineStep gets all the IP addresses and masks in the ACL.  
    /// </summary>
    internal class PipelineStepGetAcl : PipelineStep
    {
        /// <summary>
        /// Padding limit: with a count of 3, indexes 4 to 10 get empty strings, giving twenty keys
        /// in all; a count above 10 adds no padding.
        /// </summary>
        private int maxEntries = 10;
        private string keyCountControl = @"CountControl";
        private string keyPrefixIpAddress = "IpAddress-";
        private string keyPrefixMask = "Mask-";
        /// <summary>
        /// Filled with Add and never cleared, so a second Execute on the same instance throws
        /// ArgumentException on the first repeated key; the set step creates a new get step for
        /// each verification.
        /// </summary>
        private Dictionary<string, string> currentValues = new Dictionary<string, string>();

        protected override bool Execute(out object stepResult)
        {
            try
            {
                string countControl = (string)Pipeline.Parameters[keyCountControl];
                // The count arrives as text and must parse as an integer; a FormatException is not
                // caught here and reaches ExecuteStep.
                int count = int.Parse(NetworkManager.GetSnmpValue(Pipeline, countControl, "OctetString"),
                    CultureInfo.InvariantCulture);
                Log.DebugFormat("  PipelineStep #{0} GetAcl count: {1}",
                    Pipeline.ExecuteNextOrderNumber, count);

                // Each index n needs both an IpAddress-n and a Mask-n parameter holding an OID;
                // the IP is read before the mask.
                for (int index = 1; index <= count; index ++)
                {
                    string keyIpItem = keyPrefixIpAddress + index.ToString(CultureInfo.InvariantCulture);
                    string oidIpItem = (string)Pipeline.Parameters[keyIpItem];
                    string maskIndex = keyPrefixMask + index.ToString(CultureInfo.InvariantCulture);
                    string oidMaskItem = (string)Pipeline.Parameters[maskIndex];

                    string oidType = "OctetString";
                    GetAclEntry(keyIpItem, oidIpItem, oidType);
                    GetAclEntry(maskIndex, oidMaskItem, oidType);
                }

                for (int index = count+1; index <= maxEntries; index++)
                {
                    string keyIpItem = keyPrefixIpAddress + index.ToString(CultureInfo.InvariantCulture);
                    string maskIndex = keyPrefixMask + index.ToString(CultureInfo.InvariantCulture);

                    currentValues.Add(keyIpItem, string.Empty);
                    currentValues.Add(maskIndex, string.Empty);
                }

            }
            catch (SnmpSettingException ex)
            {
                // NoSuchName from the device becomes EapItemNotSupportedException; any other SNMP
                // error returns false, with the inner exception's message preferred.
                if (ex.NoSuchNameToItemNotSupported())
                {
                    Log.Debug(string.Format("Converted NoSuch to ItemNotSupported for OID {0}", Pipeline.Parameters[keyCountControl]));
                    stepResult = string.Empty;                
                    throw new EapItemNotSupportedException();
                }

                string message = string.Format("PipelineStepGetAcl failed: {0}",
                    ex.InnerException != null ? ex.InnerException.Message : ex.Message);

                stepResult = string.Empty;
                Log.Warn(message);
                AddResultDetails(message);
                return false;
            }           

            // The result is the field dictionary itself, not a copy.
            stepResult = currentValues;
            return true;
        }

        /// <summary>
        /// Stores the read value under the parameter key (IpAddress-n or Mask-n), the same key the
        /// set step writes from and verifies against.
        /// </summary>
        private void GetAclEntry(string key, string oid, string oidType)
        {
            string ipAddr;
            ipAddr = NetworkManager.GetSnmpValue(Pipeline, oid, oidType);
            currentValues.Add(key, ipAddr);

            Log.DebugFormat("  PipelineStep #{0} GetAcl raw: {1} ({2}) = {3}",
                Pipeline.ExecuteNextOrderNumber, key, oid, ipAddr);
        }
    }

    /// <summary>
    /// This PipelineStep sets all the IP addresses and masks in the ACL.  
    /// </summary>
    internal class PipelineStepSetAcl : PipelineStep
    {
        /// <summary>
        /// Parameters naming the two control OIDs; every entry is written through these two OIDs
        /// rather than through an OID per entry.
        /// </summary>
        private string keyIpControl = "IpAddressControl";
        private string keyMaskControl = "MaskControl";
        private string oidtype = "IPAddress";
        private Dictionary<string, string> currentValues = new Dictionary<string, string>();
        
        protected override bool Execute(out object stepResult)
        {
            try
            {
                // Needed because this field survives between Execute calls on the same instance.
                currentValues.Clear();
                // LastResult must be a Dictionary<string, string>; any other type throws
                // InvalidCastException, handled by the first catch below.
                foreach (KeyValuePair<string, string> entry in (Dictionary<string, string>)Pipeline.LastResult)
                {
                    currentValues.Add(entry.Key, entry.Value);

                    Log.DebugFormat("  PipelineStep #{0} SetAcl input: {1} = {2}",
                        Pipeline.ExecuteNextOrderNumber, entry.Key, entry.Value);
                }

                // blank out all IP address 1 so the destructive Set operation will be forced
                NetworkManager.SetSnmpValue(Pipeline, (string)Pipeline.Parameters[keyIpControl],
                    oidtype, "0.0.0.0", false, false);
                // The mask control is blanked the same way, and one write-back for the device's
                // host address runs before any entry is written.
                NetworkManager.SetSnmpValue(Pipeline, (string)Pipeline.Parameters[keyMaskControl],
                    oidtype, "0.0.0.0", false, false);

                var device = new DeviceAddress {HostAddress = Pipeline.Access.Address};
                NetworkManager.SnmpWriteBackCache(device);

                // Count/2 relies on keys coming in IpAddress-n/Mask-n pairs numbered from 1; a
                // padded get result of twenty keys gives indexes 1 to 10. A missing key makes
                // SetAclEntry log and rethrow KeyNotFoundException.
                for (int index = 1; index <= currentValues.Count/2; index++)
                {
                    string keyIpItem = "IpAddress-" + index.ToString(CultureInfo.InvariantCulture);
                    string maskIndex = "Mask-" + index.ToString(CultureInfo.InvariantCulture);

                    // it isn't necessary to set empty strings
                    if (!currentValues[keyIpItem].Equals(string.Empty))
                    {
                        // IP before mask, then a write-back, all before the next pair overwrites
                        // the same two control OIDs.
                        SetAclEntry(keyIpControl, keyIpItem);
                        SetAclEntry(keyMaskControl, maskIndex);

                        NetworkManager.SnmpWriteBackCache(device);
                    }
                }

                // Verify the value was set
                PipelineStepGetAcl pipelineStep = new PipelineStepGetAcl() {Pipeline = Pipeline};
                object resultObject;
                // Uses the same Pipeline; if the read fails, its result is an empty string and the
                // cast below throws InvalidCastException, which the first handler reports.
                pipelineStep.ExecuteStep(out resultObject);
                var originalValues = (Dictionary<string, string>)resultObject;
                // Every written key, empty ones included, must appear in the read-back with
                // identical text; the first difference throws EapSettingVerifyException carrying
                // one SnmpSetting for this config item.
                foreach (KeyValuePair<string, string> entry in currentValues)
                {
                    string newValue = originalValues[entry.Key];
                    if (!entry.Value.Equals(newValue))
                    {
                        var settingList = new List<Setting>();
                        // TotalAttempts counts the first try, so a RetryLimit of 2 gives 3
                        // attempts.
                        Setting newSetting = new SnmpSetting(Pipeline.ConfigItemResponse.ConfigItemId)
                        {
                            DeviceCredentials = Pipeline.Access.Credentials.NetworkLibraryCredentials,
                            Timeout = Pipeline.Options.SnmpTimeout,
                            TotalAttempts = Pipeline.Options.RetryLimit + 1
                        };

                        newSetting.Cookie = Pipeline.ConfigItemResponse;
                        settingList.Add(newSetting);

                        throw new EapSettingVerifyException("Acl Verification failed", settingList);
                    }
                }
            }
            catch (InvalidCastException ex)
            {
                string message = string.Format("Set value type is invalid.  Required type is Dictionary<string, string>: {0}",
                    ex.InnerException != null ? ex.InnerException.Message : ex.Message);

                stepResult = message;
                Log.Error(message);
                AddResultDetails(message);
                return false;
            }
            catch (SnmpSettingException ex)
            {
                string message = string.Format("PipelineStepSetAcl failed: {0}",
                    ex.InnerException != null ? ex.InnerException.Message : ex.Message);

                stepResult = message;
                Log.Warn(message);
                AddResultDetails(message);
                return false;
            }
            catch (EapSettingVerifyException ex)
            {
                // A setting whose status message mentions NoSuch turns the verification failure
                // into EapItemNotSupportedException; otherwise the step returns false with the
                // message.
                foreach (Setting setting in ex.SettingsErrorList)
                {
                    if (setting.Status.Message.Contains("NoSuch"))
                    {
                        Log.Debug("Converted NoSuch to ItemNotSupported");
                        stepResult = string.Empty;
                        throw new EapItemNotSupportedException();
                    }
                }

                string message = string.Format("PipelineStepSetAcl failed: {0}",
                    ex.InnerException != null ? ex.InnerException.Message : ex.Message);

                stepResult = message;
                Log.Warn(message);
                AddResultDetails(message);
                return false;
            }
            catch (EapSnmpTimeoutException ex)
            {
                string message = string.Format("PipelineStepSetAcl failed: {0}",
                    ex.InnerException != null ? ex.InnerException.Message : ex.Message);

                stepResult = message;
                Log.Warn(message);
                AddResultDetails(message);
                return false;
            }

            stepResult = currentValues;
            return true;
        }

        /// <summary>
        /// Writes the value stored under oidItem to the OID held in the oidControl parameter; a
        /// missing key on either side is logged and rethrown as KeyNotFoundException.
        /// </summary>
        private void SetAclEntry(string oidControl, string oidItem)
        {
            string ipAddr;
            try
            {
                ipAddr = currentValues[oidItem];
            }
            catch (KeyNotFoundException)
            {
                Log.Error("oidItem Key not found: " + oidItem);
                throw;
            }

            try
            {
                string oidAddress = (string) Pipeline.Parameters[oidControl];
                NetworkManager.SetSnmpValue(Pipeline, oidAddress,
                            oidtype, ipAddr, false, false);
                Log.DebugFormat("  PipelineStep #{0} SetAcl set raw: {1} ({2}) = {3}",
                    Pipeline.ExecuteNextOrderNumber, oidItem, oidAddress, ipAddr);
            }
            catch (KeyNotFoundException)
            {
                Log.Error("oidControl Key not found: " + oidControl);
                throw;
            }            
        }
    }
}
