/*
 * Reads storage inventory XML from the previous step's result and turns one disk's
 * StorageDeviceStatus flags into an encryption state. The disks are scanned in document order, and
 * the first DigitalStorageDevice that reports at least one of the six flags in diskXPaths is the
 * one judged. If every flag found is true, the state is "Active". If exactly Locked, KeyAvailable
 * and KeyCorrect are false, the state is "Inactive". Any other mix of false flags throws
 * EapItemNotSupportedException. Null or empty input returns false with an error message as the
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Instrumentation;
using System.Xml.Linq;
using System.Xml.XPath;
using MelteRo.Metadata;
using MelteRo.Binding;
using MelteRo.Pipes;
using EapNetworkLib;

namespace MelteRo.Steps
{
    /// <summary>
    /// This pipeline step determines the disk encryption state from the device's storage inventory xml
    /// </summary>
    internal class PipelineStepGetDiskEncryptionJedi : PipelineStep
    {
        // Dictionary of xpaths to values in the xml that identify each boolean feature contributing to jedi locking.
        private Dictionary<string, string> diskXPaths = new Dictionary<string, string>()
        {
            {"Encrypted", "./*[local-name()='StorageDeviceStatus']/*[local-name()='Encrypted']"},
            {"Lockable", "./*[local-name()='StorageDeviceStatus']/*[local-name()='Lockable']"},
            {"Locked", "./*[local-name()='StorageDeviceStatus']/*[local-name()='Locked']"},
            {"KeyAvailable", "./*[local-name()='StorageDeviceStatus']/*[local-name()='KeyAvailable']"},
            {"KeyCorrect", "./*[local-name()='StorageDeviceStatus']/*[local-name()='KeyCorrect']"},
            {"Functional", "./*[local-name()='StorageDeviceStatus']/*[local-name()='Functional']"}
        };

        /// <summary>
        /// Returns true with "Active" or "Inactive" as the result, returns false only for null or
        /// empty input, and throws for unsupported flag combinations.
        /// </summary>
        protected override bool Execute(out object stepResult)
        {
            // get the input sequence
            var xmlInput = (string)Pipeline.LastResult;
            // Checks for empty strings
            if (xmlInput == null || xmlInput == String.Empty)
            {
                stepResult = "GetDiskEncryption xml input is null or empty";
                Log.Error(stepResult.ToString());
                AddResultDetails((string)stepResult);
                return false;
            }

            // The local-name() test matches the elements whatever their namespace prefix;
            // malformed XML makes Parse throw.
            var diskInventoryList = XElement.Parse(xmlInput).XPathSelectElements("//*[local-name()='DigitalStorageDevice']");
            // Several disks only add a note to the result details; the loop below still judges a
            // single disk.
            if (diskInventoryList.Count() > 1)
            {
                var disk_count = "Multiple disks are available in the device.";
                Log.DebugFormat(disk_count);
                AddResultDetails(disk_count);
            }

            // xpaths to true/false values in returned xml identifying state of each 'deciding' feature

            // clean output
            List<string> featureFailures = new List<string>();
            // Maps flag name to the flag's raw text for one disk; the break below stops a second
            // disk's flags from being added under the same keys, which would make Add throw.
            Dictionary<string, string> allFeatures = new Dictionary<string, string>();

            foreach(var disk in diskInventoryList)
            {
                // Each disk element must contain DiskNumber and DiskName, because
                // XPathSelectElement returns null when they are absent and reading .Value on that
                // null throws.
                Log.DebugFormat("  PipelineStep #{0} Disk {1} = {2}", Pipeline.ExecuteNextOrderNumber, disk.XPathSelectElement("./*[local-name()='DiskNumber']").Value, disk.XPathSelectElement("./*[local-name()='DiskName']").Value);
                foreach (KeyValuePair<string, string> valueEntry in diskXPaths)
                {
                    var key = valueEntry.Key;
                    // A flag missing from the disk is skipped, so it counts as neither passing nor
                    // failing.
                    var value = disk.XPathSelectElement(valueEntry.Value);
                    if (value != null)
                    {
                        Log.DebugFormat("    PipelineStep #{0} GetDiskEncryption {1} = {2}", Pipeline.ExecuteNextOrderNumber, key, value.Value);
                        allFeatures.Add(key, value.Value); // vital step
                    }
                }
                // Stops at the first disk that produced any flag; later disks are not examined.
                if (allFeatures.Count > 0)
                {
                    break;
                }
                
            }
            // A case-sensitive substring test: "false" fails, but "False" or any other text
            // passes. Example: Encrypted=true, Lockable=true, Locked=false, KeyAvailable=false,
            // KeyCorrect=false, Functional=true gives [Locked, KeyAvailable, KeyCorrect].
            featureFailures = allFeatures.Where(x => x.Value.Contains("false")).Select(x => x.Key).ToList(); // allFeatures is a subset of disks-inventory list 

            // Check for required boolean states
            if (featureFailures.Count > 0) // Some false states
            {
                // The count of 3 requires these three to be the only failures: the example above
                // yields "Inactive", and adding Encrypted=false makes four failures, which throws.
                if (featureFailures.Contains("Locked")
                    && featureFailures.Contains("KeyAvailable")
                    && featureFailures.Contains("KeyCorrect")
                    && featureFailures.Count(x => x != null) == 3)
                {
                    stepResult = "Inactive";
                }
                else
                {
                    Log.Debug("Encryption not possible with the current node value combination");
                    throw new EapItemNotSupportedException();
                }
            }
            else // All true states
            {
                // Also reached when there are no disks or no flags, because featureFailures is
                // then empty.
                stepResult = "Active";
                Log.Debug("Encryption is possible with current combination");
            }
            Log.DebugFormat("  PipelineStep #{0} GetDiskEncryption returned {1}", Pipeline.ExecuteNextOrderNumber, stepResult);
            return true;
        }
    }
}
