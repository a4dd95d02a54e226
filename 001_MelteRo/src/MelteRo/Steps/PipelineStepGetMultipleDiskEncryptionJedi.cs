/*
 * Reads storage inventory XML from the previous step's result and classifies every
 * DigitalStorageDevice whose Description is exactly "Internal Disk". Each such disk's six status
 * flags are read and judged by the same rule as the single-disk step: all true gives "Active",
 * exactly Locked, KeyAvailable and KeyCorrect false gives "Inactive", and any other mix gives
 * "NotSupported" instead of an exception. The states are keyed by description and serial number
 * and returned as a string dictionary. If no internal disk is found, the pipeline is marked failed
 * with ValueNotPresent.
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
using McoTranslation.Message;
using Newtonsoft.Json;

namespace MelteRo.Steps
{
    /// <summary>
    /// This pipeline step determines the encryption state of each internal disk from the device's storage inventory xml
    /// </summary>
    internal class PipelineStepGetMultipleDiskEncryptionJedi : PipelineStep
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
        /// Returns false for null or empty input or when no internal disk exists; otherwise returns
        /// true with the per-disk dictionary.
        /// </summary>
        protected override bool Execute(out object stepResult)
        {
            // get the input sequence
            var xmlInput = (string)Pipeline.LastResult;

            // Checks for empty strings
            if (xmlInput == null || xmlInput == String.Empty)
            {
                stepResult = "GetMultipleDiskEncryption xml input is null or empty";
                Log.Error(stepResult.ToString());
                AddResultDetails((string)stepResult);
                return false;
            }

            var diskInventoryList =
                XElement.Parse(xmlInput).XPathSelectElements("//*[local-name()='DigitalStorageDevice']");

            // xpaths to true/false values in returned xml identifying state of each 'deciding' feature

            // clean output
            List<string> featureFailures = new List<string>();
            // Set once any disk matches the internal description, even if every matched disk is
            // "NotSupported"; only its absence fails the step.
            var IsArrayOfStorageDevicePresent = false;
            // Keys must be unique, so two internal disks with the same serial number would make
            // Add throw.
            Dictionary<string, object> allFeatures = new Dictionary<string, object>();

            foreach (var disk in diskInventoryList)
            {
                // DiskNumber, DiskName, DiskSerialNumber and Description must exist on every disk,
                // internal or not, because their .Value is read before the description filter.
                Log.DebugFormat("  PipelineStep #{0} Disk {1} = {2}", Pipeline.ExecuteNextOrderNumber,
                    disk.XPathSelectElement("./*[local-name()='DiskNumber']").Value, disk.XPathSelectElement("./*[local-name()='DiskName']").Value);

                var currentDiskSerialNumber = disk.XPathSelectElement("./*[local-name()='DiskSerialNumber']").Value;
                var description = disk.XPathSelectElement("./*[local-name()='Description']").Value;
                // The comparison is exact and case-sensitive, so "internal disk" is skipped.
                if (description == "Internal Disk")
                {
                    IsArrayOfStorageDevicePresent = true;
                    // Example: serial "ABC123" gives the key "Internal Disk,ABC123".
                    var key = description + "," + currentDiskSerialNumber;

                    // Created fresh for each disk so that flags from different disks never mix.
                    Dictionary<string, string> storageDeviceProperties = new Dictionary<string, string>();
                    foreach (KeyValuePair<string, string> valueEntry in diskXPaths)
                    {
                        var value = disk.XPathSelectElement(valueEntry.Value);
                        if (value != null)
                        {
                            Log.DebugFormat("    PipelineStep #{0} GetMultipleDiskEncryption {1} = {2}",
                                Pipeline.ExecuteNextOrderNumber, valueEntry.Key, value.Value);
                            storageDeviceProperties.Add(valueEntry.Key, value.Value); // vital step
                        }
                    }

                    // Overwritten for each disk; "false" is a case-sensitive substring test and
                    // any other text passes.
                    featureFailures = storageDeviceProperties.Where(x => x.Value.Contains("false"))
                        .Select(x => x.Key)
                        .ToList();

                    // Check for required boolean states
                    if (featureFailures.Count > 0) // Some false states
                    {
                        // Requires exactly these three failures; a fourth false flag moves the
                        // disk to "NotSupported".
                        if (featureFailures.Contains("Locked")
                            && featureFailures.Contains("KeyAvailable")
                            && featureFailures.Contains("KeyCorrect")
                            && featureFailures.Count(x => x != null) == 3)
                        {
                            allFeatures.Add(key, "Inactive");
                        }
                        else
                        {
                            Log.Debug("Encryption not possible with the current node value combination");
                            allFeatures.Add(key, "NotSupported");
                        }
                    }
                    else // All true states
                    {
                        // A disk with none of the flags present also lands here, as "Active".
                        allFeatures.Add(key, "Active");
                        Log.Debug("Encryption is possible with current combination");
                    }
                }
            }

            if (!IsArrayOfStorageDevicePresent)
            {
                // The failure is written straight onto the pipeline rather than through
                // AddResultDetails.
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.ValueNotPresent;
                stepResult = string.Empty;
                return false;
            }

            // Each value is already a string, and the conversion yields a string-to-string
            // dictionary.
            stepResult = TypeConverter.TypedDictionaryToStringDictionary(allFeatures, ValueTypeType.String);

            return true;
        }
    }
}
