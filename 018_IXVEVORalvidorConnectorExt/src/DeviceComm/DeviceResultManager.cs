using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using Newtonsoft.Json;

using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Plugins;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Ext.Discovery;
using Path = System.IO.Path;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// Service wrapper for explicit DI pattern.
    /// </summary>
    /// <remarks>
    /// This object is provided to the IoC factory method.
    /// All DI dependencies for the associated implementation are specified
    /// here, where IoC container clients can use the interface without
    /// direct awareness of implementation.
    /// </remarks>
    public class DeviceResultManager : IDeviceResultManager
    {
        /// <summary>
        /// This object provides tracing services for this class.
        /// </summary>
        private static readonly ITracer tracer =
            InstrumentationFactory.CreateTracer("DeviceResultManager", typeof(DeviceResultManager));

        /// <summary>
        /// Default JSON serializer
        /// </summary>
        private readonly IJsonConvert jsonConvert = new JsonConvertWrapper();

        /// <summary>
        /// Device cache object reference.
        /// </summary>
        private readonly IDeviceCache deviceCache;

        /// <summary>
        /// File object reference.
        /// </summary>
        private readonly IFile file;

        /// <summary>
        /// Cloud proxy data reference.
        /// </summary>
        private readonly ICloudProxyData cloudProxyData;

        /// <summary>
        /// Device List Device Manager reference.
        /// </summary>
        private readonly IDeviceListDeviceManager deviceListDevMgr;

        /// <summary>
        /// This object synchronizes writing of the results file.
        /// </summary>
        private readonly object fileLock = new object();

        /// <summary>
        /// Provides a new instance of the DeviceResultManager class.
        /// </summary>
        public DeviceResultManager(
            IDeviceCache deviceCache,
            ICloudProxyData cloudProxyData,
            IFile file,
            IDeviceListDeviceManager deviceListDevMgr)
        {
            Guard.ArgumentNotNull(deviceCache, "deviceCache");
            Guard.ArgumentNotNull(cloudProxyData, "cloudProxyData");
            Guard.ArgumentNotNull(file, "file");
            Guard.ArgumentNotNull(deviceListDevMgr, "deviceListDevMgr");

            this.deviceCache = deviceCache;
            this.cloudProxyData = cloudProxyData;
            this.file = file;
            this.deviceListDevMgr = deviceListDevMgr;
        }

        /// <summary>
        /// Writes Jamc's troubleshooting device results file as defined in the
        /// config file.
        /// </summary>
        /// <returns>results written to file</returns>
        /// <exception cref="DeviceResultManagerException">
        /// When we encounter expected and unexpected exceptions.
        /// </exception>
        public IEnumerable<DeviceResult> WriteResultsToFileFromConfigFile()
        {
            // Default device result file name to add or append if needed to the path.
            var filename = "JAMC_Troubleshooting.json";

            // Get deviceResultsUri, which specifies and output path if not default output path /data
            var deviceResultsUri = cloudProxyData.DeviceResultsUri;
            // When no results URI is configured, nothing is written and null is returned, which is
            // different from the empty list returned when there are no devices.
            if (deviceResultsUri == null)
            {
                tracer.InfoMsg("WriteResultsToFileFromConfigFile() null Device Results URI.");
                return null;
            }

            tracer.DebugMsg("DeviceResultsUri read from config file = " + deviceResultsUri);

            // Get the path from the file: protocol
            try
            {
                deviceResultsUri = new Uri(deviceResultsUri).LocalPath;
            }
            catch (UriFormatException)
            {
                tracer.ErrorMsg("Invalid URI path. {0}", null, deviceResultsUri);
                throw new DeviceResultManagerException();
            }

            tracer.DebugMsg("DeviceResultsUri modified path = " + deviceResultsUri);

            // Determine if this is a file or a path, if there is an extension its a filename.  The /jamc-data/ folder
            // must already be accessible from within the container otherwise we will not have write permission to the
            // folder unless running jamc as root and then it will no longer be accessible on the host.
            if (!string.IsNullOrEmpty(file.GetExtension(deviceResultsUri)))
            {
                filename = file.GetFileName(deviceResultsUri);
                deviceResultsUri = file.GetDirectoryName(deviceResultsUri);
                tracer.DebugMsg("Filename detected. File: {0} Path: {1}.", null, filename, deviceResultsUri);
            }

            // get the cache from the device cache service
            IEnumerable<DeviceResult> deviceResults =
                deviceCache.GetDevices()?.Select(x => new DeviceResult(x)) ??
                new List<DeviceResult>();

            // Count() runs the Select over the cache, and the helpers below enumerate it again
            // with ToList, so each enumeration builds new DeviceResult objects.
            tracer.DebugMsg("Retrieved {0} devices from the cache.", null, deviceResults.Count());

            // Missing devices are merged first, so the found-not-supported step also skips
            // addresses just added as NotFound.
            deviceResults = SetMissingDeviceResults(deviceResults);
            deviceResults = SetFoundNotSupportedDeviceResults(deviceResults);

            // An empty result set returns before serialization, so no file is written and an
            // existing file keeps its old contents.
            if (!deviceResults.Any())
            {
                tracer.InfoMsg("DeviceResultsUri there are no results to write.");
                return deviceResults;
            }

            // -- build CloudStat JSON result string
            string jsonResults;
            try
            {
                jsonResults = jsonConvert.SerializeObjectIndentedFormatting(deviceResults);
            }
            catch (JsonSerializationException ex)
            {
                tracer.ErrorMsg("Error in serialization of device results.", ex);
                // A serialization failure returns null rather than throwing, unlike the URI and
                // file write failures, which throw DeviceResultManagerException.
                return null;
            }

            // -- concurrent write to file system transaction
            lock (fileLock)
            {
                // The lock keeps concurrent callers from writing the same file at once.
                CreateDirAndWriteFile(deviceResultsUri, filename, jsonResults);
            }

            return deviceResults;
        }

        /// <summary>
        /// Checks the provided filepath for a valid directory path at the top level and attempts to create any
        /// needed directory structure below it. Then will attempt to write the supplied json-formatted results
        /// to a file in the directory structure provided.
        /// </summary>
        /// <param name="path">Where to serve the file from</param>
        /// <param name="resultsFilename">Filename to server from that directory</param>
        /// <param name="jsonResults">Json formatted results data</param>
        private void CreateDirAndWriteFile(string path,
            string resultsFilename,
            string jsonResults)
        {
            try
            {
                // Create the path if it does not exist
                if (!file.DirectoryExists(path))
                {
                    tracer.InfoMsg("Directory: {0} does not exist. Creating path.", null, path);
                    // CreateDirectory also creates any missing parent directories. Permission and
                    // IO failures are turned into DeviceResultManagerException below.
                    file.CreateDirectory(path);
                }

                // Write the device results file
                tracer.DebugMsg("Writing device results to " + Path.Combine(path, resultsFilename));
                file.WriteAllText(Path.Combine(path, resultsFilename), jsonResults);
            }
            catch (UnauthorizedAccessException)
            {
                tracer.ErrorMsg("No permissions for path: {0}.", null, Path.Combine(path, resultsFilename));
                // Throw: DeviceResultManagerException due to lack of permissions
                throw new DeviceResultManagerException();
            }
            catch (SecurityException)
            {
                tracer.ErrorMsg("No permissions for path: {0}.", null, Path.Combine(path, resultsFilename));
                // Throw: DeviceResultManagerException due to lack of permissions
                throw new DeviceResultManagerException();
            }
            catch (IOException)
            {
                tracer.ErrorMsg("Failed to write to file or create directory {0}.", null, Path.Combine(path, resultsFilename));
                // Throw: DeviceResultManagerException due to failed file write
                throw new DeviceResultManagerException();
            }
        }

        /// <summary>
        /// Adds missing devices with no attributes other than the IP Address and discovery result into the
        /// final results.
        /// </summary>
        /// <param name="results">List of last discovered devices</param>
        /// <returns>List of last discovered devices with missing devices added</returns>
        private IEnumerable<DeviceResult> SetMissingDeviceResults(IEnumerable<DeviceResult> results)
        {
            // Null input passes through unchanged, so the caller sees null only if it supplied
            // null.
            if (results == null)
            {
                return null;
            }

            var missing = deviceListDevMgr.GetMissing;

            if (missing == null || missing.Count == 0)
            {
                tracer.DebugMsg("No Missing Device Results Found.");
                return results;
            }

            // log and add
            tracer.InfoMsg("Found {0} Missing Devices.", null, missing.Count);
            // The missing list is copied so that removing addresses does not change the collection
            // held by the device list manager.
            var missingList = missing.ToList();

            // clean out discovered
            foreach (var res in results)
            {
                // An address is dropped if it matches either the IPv4 or the IPv6 field of a
                // cached device, so a device is never listed both as found and as missing.
                if (missingList.Contains(res.IPAddress))
                {
                    missingList.Remove(res.IPAddress);
                }

                if (missingList.Contains(res.IPv6Address))
                {
                    missingList.Remove(res.IPv6Address);
                }
            }

            var combined = results.ToList();

            // add missing devices to results
            foreach (var ip in missingList)
            {
                var res = new DeviceResult
                {
                    DiscoveryResult = DeviceDiscoveryResult.NotFound.ToString()
                };
                IPAddress deviceIpAddress;

                // Only text that parses as an IPv6 address goes into IPv6Address. Anything else,
                // including unparsable text, is stored as IPAddress.
                if (IPAddress.TryParse(ip, out deviceIpAddress) &&
                    (deviceIpAddress.AddressFamily == AddressFamily.InterNetworkV6))
                {
                    res.IPv6Address = ip;
                }
                else
                {
                    res.IPAddress = ip;
                }

                combined.Add(res);
            }

            return combined;
        }

        /// <summary>
        /// Adds found devices with no attributes other than the IP Address and discovery result into the
        /// final results. Found not supported means, that the device was found, but does not implement Walkup interface.
        /// </summary>
        /// <param name="results">List of last discovered devices</param>
        /// <returns>List of last discovered devices with found not supported devices added</returns>
        private IEnumerable<DeviceResult> SetFoundNotSupportedDeviceResults(IEnumerable<DeviceResult> results)
        {
            if (results == null)
            {
                return null;
            }

            var found = deviceListDevMgr.GetFound;

            if (found == null || found.Count == 0)
            {
                tracer.DebugMsg("No Found Devices.");
                return results;
            }

            // log and add
            tracer.InfoMsg("{0} Found Devices.", null, found.Count);

            var res = results.ToList();

            foreach (var ipAddress in found)
            {
                // if found ip address already in results, then ignore
                var foundInDeviceCache = res.Any(result =>
                    result.IPAddress == ipAddress ||
                    result.IPv6Address == ipAddress);

                // Addresses already present, whether cached or added as missing, are skipped so
                // each address appears only once.
                if (foundInDeviceCache) continue;

                // add new device from found, which is not in cloudstats json yet
                var device = new DeviceResult
                {
                    DiscoveryResult = DeviceDiscoveryResult.FoundNotSupported.ToString()
                };
                IPAddress deviceIpAddress;

                // This uses the same IPv4/IPv6 split as the missing devices: unparsable values
                // fall back to IPAddress.
                if (IPAddress.TryParse(ipAddress, out deviceIpAddress) &&
                    (deviceIpAddress.AddressFamily == AddressFamily.InterNetworkV6))
                {
                    device.IPv6Address = ipAddress;
                }
                else
                {
                    device.IPAddress = ipAddress;
                }

                res.Add(device);
            }

            return res;
        }
    }
}
