/*
 * Downloads a firmware image from its source URL into the firmware cache, or serves it from the
 * cache, and gives callers a TaskCompletionSource that finishes with the image info. A static
 * dictionary keyed by image file name, guarded by a static lock, lets concurrent requests for the
 * same image share one pending download. When nothing is cached, a WebClient download starts
 * asynchronously, and DownloadCompletedEventHandler later completes the shared source and removes
 * its dictionary entry. Both the cache path and the completion path run ConvertFirmwareImage,
 * which expands a zip holding a single image. The cache path also parses the file with
 * GetImageInfo.
 */
#pragma warning disable 1591
#pragma warning disable SA1600 // ElementsMustBeDocumented

namespace IXVEVO.Ralvidor.Connector.Ext.Firmware
{
    using Common.Api.Proxy.Firmware;
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;

    using Common.Utility;

    using Common.Diagnostic;
    using Base;
    using System.ComponentModel;
    using System.IO;

    public class FirmwareKickPullDownload : IFirmwareKickPullDownload
    {
        // our tracing object to get trace messages
        private static readonly ITracer Tracer =
            InstrumentationFactory.CreateTracer(typeof(FirmwareDownload));

        /// <summary>
        /// Pending downloads are keyed by ImageFileName and kept static, so every instance shares
        /// them. An entry lives from the moment a download is registered until the completion
        /// handler or the start-failure path removes it.
        /// </summary>
        private static readonly ConcurrentDictionary<string, TaskCompletionSource<FirmwareImageInfo>>
            imageDictionary = new ConcurrentDictionary<string, TaskCompletionSource<FirmwareImageInfo>>();

        /// <summary>
        /// Serializes the in-progress check, the cache checks and the dictionary insert, so two
        /// callers cannot both register the same download.
        /// </summary>
        private static readonly object lockKPObj = new object();

        private readonly IFirmwareCache firmwareCache;

        private readonly IZipFile zipFile;

        private readonly ICloudProxyData cloudProxyData;

        /// <summary>
        /// All three dependencies are required, and Guard rejects nulls before any of them is
        /// stored.
        /// </summary>
        public FirmwareKickPullDownload(IFirmwareCache firmwareCache, ICloudProxyData cloudProxyData, IZipFile zipFile)
        {
            Guard.ArgumentNotNull(firmwareCache, nameof(firmwareCache));
            Guard.ArgumentNotNull(cloudProxyData, nameof(cloudProxyData));
            Guard.ArgumentNotNull(zipFile, nameof(zipFile));

            this.firmwareCache = firmwareCache;
            this.cloudProxyData = cloudProxyData;
            this.zipFile = zipFile;
        }

        /// <summary>
        /// The source comes back already completed when the image is cached, and its result may
        /// then be null if the file cannot be parsed. It is the existing shared source when the
        /// same ImageFileName is already downloading. Otherwise it stays pending until the
        /// completion handler runs, or it is faulted if starting the download throws.
        /// </summary>
        public TaskCompletionSource<FirmwareImageInfo> DownloadFirmwareKickPullImageAsync(
                 FirmwareImageInfo firmwareImageInfo,
                 CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(firmwareImageInfo, nameof(firmwareImageInfo));

            Tracer.InfoMsg("FWUDL1 Downloading firmware image={0}", null, firmwareImageInfo.ImageFileName);
            TaskCompletionSource<FirmwareImageInfo> tcs;
            bool inProgress;
            lock (lockKPObj)
            {
                // A pending entry means another caller already started this download, so its
                // source is shared and no second download begins.
                inProgress = imageDictionary.ContainsKey(firmwareImageInfo.ImageFileName);
                if (inProgress)
                {
                    Tracer.DebugMsg("FWUDL2 In progress {0}.", null, firmwareImageInfo.ImageFileName);
                    tcs = imageDictionary[firmwareImageInfo.ImageFileName];
                }
                else
                {


                    var cacheFileName = firmwareImageInfo.ImageFileName;
                    // First cache case: the cache knows an image file under this name. The file is
                    // expanded if it is a zip and then parsed. The result is returned in an
                    // already-completed source, and the dictionary is not touched.
                    if (this.firmwareCache.ImageFileExists(cacheFileName))
                    {
                        
                        var cacheFilename = this.firmwareCache.FileNameForImage(cacheFileName);
                        Tracer.InfoMsg("FWUDL3 Image file exists in cache {0}.", null, cacheFilename);
                        cacheFilename = this.ConvertFirmwareImage(cacheFilename, firmwareImageInfo);

                        tcs = new TaskCompletionSource<FirmwareImageInfo>();
                        // The local path also serves as the image URI, so the parsed info's
                        // SourceUrl becomes that local path rather than the remote URL.
                        var imageInfo = this.GetImageInfo(cacheFilename, new Uri(cacheFilename));
                        // GetImageInfo returns null when parsing fails. The file is then dropped
                        // from the cache and the disk, and the null is still set as the result, so
                        // callers must check for it.
                        if (imageInfo == null)
                        {
                            Tracer.DebugMsg("FWUDL4 deleting file from cache={0}", null, cacheFilename);
                            this.DeleteFirmwareFileFromCache(cacheFilename);
                        }

                        tcs.SetResult(imageInfo);
                        return tcs;
                    }

                    // This is the expected location on disk: the dynamic firmware cache directory
                    // joined with only the file-name part of ImageFileName, so "images/fw.zip"
                    // maps to fw.zip in that directory.
                    var destinationFile = Path.Combine(
                        DirectoryFinder.GetDynamicFirmwareCacheDirectory(),
                        Path.GetFileName(cacheFileName));

                    // Second cache case: the cache has an entry for the image and the file is
                    // already on disk at that location. The entry is renamed to ImageFileName,
                    // then converted, parsed and returned like the first case.
                    if (this.firmwareCache.ImageExists(cacheFileName) && File.Exists(destinationFile))
                    {
                        Tracer.DebugMsg("FWUDL5 ImageExists={0}, FileExists={1}", null, cacheFileName, destinationFile);

                        var cacheFilenameOriginal = this.firmwareCache.FileNameForImage(cacheFileName);

                        Tracer.DebugMsg(
                            "FWUDL6 change name from={0}, to={0}",
                            null,
                            cacheFilenameOriginal,
                            cacheFileName);
                        // Renames the cache entry so that the FileNameForImage lookup below, made
                        // by ImageFileName, finds it.
                        this.firmwareCache.ChangeImageFilename(cacheFilenameOriginal, cacheFileName);

                        var cacheFilenameConverted = this.firmwareCache.FileNameForImage(cacheFileName);

                        Tracer.DebugMsg(
                            "FWUDL7 ConvertingFirmwareImage, cacheFilenameOriginal={0}",
                            null,
                            cacheFilenameConverted);
                        cacheFilenameConverted = this.ConvertFirmwareImage(cacheFilenameConverted, firmwareImageInfo);

                        Tracer.DebugMsg(
                            "FWUDL8 ConvertingFirmwareImage, cacheFilenameConverted={0}",
                            null,
                            cacheFilenameConverted);
                        tcs = new TaskCompletionSource<FirmwareImageInfo>();
                        var imageInfo = this.GetImageInfo(cacheFilenameConverted, new Uri(cacheFilenameConverted));
                        if (imageInfo == null)
                        {
                            Tracer.DebugMsg("FWUDL9 Deleting file={0}", null, cacheFilenameConverted);
                            this.DeleteFirmwareFileFromCache(cacheFilenameConverted);
                        }

                        tcs.SetResult(imageInfo);
                        return tcs;
                    }

                    Tracer.DebugMsg(
                        "FWUDL10 Image file does not exist and not in progress {0}.",
                        null,
                        cacheFileName);
                    // There is no cached copy and nothing is pending, so a new pending source is
                    // registered while the lock is still held. Later callers for the same name
                    // then take the in-progress branch.
                    tcs = new TaskCompletionSource<FirmwareImageInfo>();
                    imageDictionary.TryAdd(cacheFileName, tcs);
                }
            }

            // Only the caller that registered the source goes on to start the download. Others
            // return the shared source outside the lock.
            if (inProgress)
            {
                Tracer.DebugMsg("FWUDL11 inProgress=true, DownloadFirmwareImage - Returning downloadCompletionSource");
                return tcs;
            }

            using (WebClient client = new WebClient())
            {
                // The request goes through the proxy taken from the cloud proxy settings.
                client.Proxy = this.cloudProxyData.WebProxy;
                Tracer.InfoMsg(  "FWUDL11 Attempting to download FW from downloadSourceUrl={0}", null, firmwareImageInfo.SourceUrl);
                // Cancelling the token asks the client to abort, and the completion handler then
                // sees Cancelled set. The registration is disposed when the download completes or
                // fails to start.
                CancellationTokenRegistration reg = cancelToken.Register(() => { client?.CancelAsync(); });
                {
                    try
                    {
                        // The first handler resolves the pending source, and the second releases
                        // the cancellation registration once the download ends.
                        client.DownloadFileCompleted += this.DownloadCompletedEventHandler;
                        client.DownloadFileCompleted += (completedSender, completedArgs) => reg.Dispose();

                        Tracer.DebugMsg("FWUDL12 firmwareImageInfo = " + firmwareImageInfo);
                        Tracer.DebugMsg("FWUDL12 firmwareImageInfo.SourceUrlString = " + firmwareImageInfo.SourceUrl);
                        Tracer.DebugMsg("FWUDL12 cacheFilename = " + firmwareImageInfo.ImageFileName);

                        // Asks the cache where the image belongs, and its answer decides the
                        // download target below.
                        var cachedFilename = this.firmwareCache.FileNameForImage(firmwareImageInfo.ImageFileName);

                        Tracer.DebugMsg("FWUDL12 CachedFilename={0}", null, cachedFilename);

                        // When the cache path does not contain ImageFileName, the cache entry is
                        // renamed to ImageFileName and the file goes to the dynamic cache
                        // directory under the bare file name. Otherwise the file is written
                        // straight to the cache path.
                        if (!cachedFilename.Contains(firmwareImageInfo.ImageFileName))
                        {
                            var fileName = Path.GetFileName(firmwareImageInfo.ImageFileName);
                            var destinationFile = Path.Combine(
                                DirectoryFinder.GetDynamicFirmwareCacheDirectory(),
                                fileName);

                            Tracer.DebugMsg(
                                "FWUDL13 Changing filename from={0}, to={0}",
                                null,
                                cachedFilename,
                                firmwareImageInfo.ImageFileName);
                            this.firmwareCache.ChangeImageFilename(cachedFilename, firmwareImageInfo.ImageFileName);

                            Tracer.DebugMsg(
                                "FWUDL14 DownloadFirmwareImage - Start Download, url={0}, to={1}, from={2}",
                                null,
                                firmwareImageInfo.SourceUrl,
                                destinationFile,
                                firmwareImageInfo.ImageFileName);
                            // The image info is passed as user state so the completion handler can
                            // find the pending source by its ImageFileName.
                            client.DownloadFileAsync(new Uri(firmwareImageInfo.SourceUrl), destinationFile, firmwareImageInfo);
                        }
                        else
                        {
                            Tracer.DebugMsg(
                                "FWUDL14 DownloadFirmwareImage - Start Download, from={0}, to={1}, from={2}",
                                null,
                                firmwareImageInfo.SourceUrl,
                                cachedFilename,
                                firmwareImageInfo.ImageFileName);
                            client.DownloadFileAsync(new Uri(firmwareImageInfo.SourceUrl), cachedFilename, firmwareImageInfo);
                        }
                        Tracer.InfoMsg(
                            "FWUDL15 Firmware image download started from downloadSourceUrl={0} for imageFileName={1}",
                            null,
                            firmwareImageInfo.SourceUrl,
                            firmwareImageInfo.ImageFileName);

                    }
                    catch (Exception ex)
                    {
                        // Starting the download failed synchronously. The handler and the
                        // registration are undone, the pending entry is dropped, and the removed
                        // source is faulted so callers waiting on it see the exception.
                        Tracer.ErrorMsg(
                            "FWUDL16 Firmware image download failed from downloadSourceUrl={0}, exception={1}",
                            ex,
                            firmwareImageInfo.SourceUrl,
                            ex.Message);
                        client.DownloadFileCompleted -= this.DownloadCompletedEventHandler;
                        reg.Dispose();
                        imageDictionary.TryRemove(firmwareImageInfo.ImageFileName, out tcs);
                        tcs.TrySetException(ex);
                    }
                }
            }

            return tcs;
        }

        /// <summary>
        /// On download completed, unzip any zip file.
        /// </summary>
        /// <param name="sender">Event Sender.</param>
        /// <param name="e">The download completed arguments.</param>
        private void DownloadCompletedEventHandler(object sender, AsyncCompletedEventArgs e)
        {
            Tracer.DebugMsg("FirmwareDownload - DownloadCompletedEvent for FW Upgrade triggered...");
            // Requires a sender and a user state. The user state is the FirmwareImageInfo passed
            // to DownloadFileAsync.
            Guard.ArgumentNotNull(sender, nameof(sender));
            Guard.ArgumentNotNull(e, nameof(e));
            Guard.ArgumentNotNull(
                e.UserState,
                "e.UserState");

            var webClient = (WebClient)sender;
            // Unsubscribes so the client keeps no reference to this handler after this one
            // completion.
            webClient.DownloadFileCompleted -= this.DownloadCompletedEventHandler;

            // Here we get the file specific data and the Ordinal for the TaskCompletionData
            var imageInfo = e.UserState as FirmwareImageInfo;
            TaskCompletionSource<FirmwareImageInfo> tcs;
            // Nothing happens if the user state is not image info or no pending source exists for
            // its name.
            if ((imageInfo != null) && imageDictionary.TryGetValue(imageInfo.ImageFileName, out tcs))
            {
                // A cancelled download cancels the source. TrySetCanceled and TrySetException
                // leave a source that has already finished unchanged.
                if (e.Cancelled)
                {
                    Tracer.DebugMsg("DownloadCompletedEH: cancelled");
                    tcs.TrySetCanceled();
                }

                if (e.Error != null)
                {
                    Tracer.DebugMsg("DownloadCompletedEH: e.Message={0}", e.Error, e.Error.Message);
                    tcs.TrySetException(e.Error);
                }
                else
                {
                    // On success the cache is asked again for the image's file path. That path can
                    // differ from the download target because of the rename made before the
                    // download.
                    var cacheFilename = this.firmwareCache.FileNameForImage(imageInfo.ImageFileName);

                    // An empty or blank path faults the source, removes the entry and returns
                    // early.
                    if (string.IsNullOrWhiteSpace(cacheFilename))
                    {
                        Tracer.DebugMsg("DownloadCompletedEH: Invalid cacheFileName={0}", null, cacheFilename);
                        tcs.TrySetException(new ArgumentException("Invalid cacheFilename", imageInfo.ImageFileName));
                        imageDictionary.TryRemove(imageInfo.ImageFileName, out tcs);
                        return;
                    }

                    Tracer.DebugMsg("DownloadCompletedEH: ConvertFirmwareImage from={0}", null, cacheFilename);
                    try
                    {
                        // Expands a zip download. On failure ConvertFirmwareImage has already
                        // dropped the cache entry and the zip, and here the source is faulted and
                        // the entry removed.
                        cacheFilename = this.ConvertFirmwareImage(cacheFilename, imageInfo);
                    }
                    catch (Exception ex)
                    {
                        tcs.TrySetException(ex);
                        imageDictionary.TryRemove(imageInfo.ImageFileName, out tcs);
                        return;
                    }

                    Tracer.DebugMsg("DownloadCompletedEH: ConvertFirmwareImage to={0}", null, cacheFilename);

                    Tracer.DebugMsg("DownloadCompletedEH: Setting results for downloadTaskCompletion.");
                    // Completes with the caller's own image info, not with a parsed one; the
                    // converted filename is only traced.
                    tcs.SetResult(imageInfo);
                }

                Tracer.DebugMsg("Removing {0} from imageDictionary.", null, imageInfo.ImageFileName);
                // The entry is removed only after the source is completed, so a caller arriving in
                // between gets the finished source.
                imageDictionary.TryRemove(imageInfo.ImageFileName, out tcs);
            }
        }

        /// <summary>
        /// Unzip the firmware file if it's a zip file.
        /// </summary>
        /// <param name="cachedFile">
        /// The cached downloaded file.
        /// </param>
        /// <param name="fwInfo">
        /// The firmware Info.
        /// </param>
        /// <returns>
        /// The converted filename otherwise the cachedFile name.
        /// </returns>
        private string ConvertFirmwareImage(string cachedFile, FirmwareImageInfo fwInfo)
        {
            string cacheFilename = cachedFile;
            var originalFile = fwInfo.ImageFileName;

            // Only names ending in .zip, in any letter case, are treated as archives. Any other
            // file is returned unchanged.
            if (cacheFilename.ToLowerInvariant().EndsWith(".zip", StringComparison.Ordinal))
            {
                // Hold on to the original filename and expand directory for deleting later.
                // (after expanding only one file)
                var zipFilename = cacheFilename;

                try
                {
                    var destinationDirectory =
                        DirectoryFinder.GetDynamicFirmwareCacheDirectory();
                    // Lists the archive entries by name without extracting them.
                    var fileNames = zipFile.Contents(cacheFilename);

                    // Based upon the hardware team using this for Embedded devices,
                    // we are making an assumption here that...
                    // 1. WINCE currently hosted from Cloud Native IXVEVO
                    // 2. WINCE 3rd quarter of 2016 from Platform will contain
                    // 3. Not contain firmware kick as the zip file is large, and they are already communicating
                    //     with the device. The MetaData file will still tell us a more accurate assumption.
                    // Assuming that if there is a zip we can just unzip it. If more than one firmware image is found.
                    // We'll use the other message path reference for second image as a delta file.
                    // If we unzip that file as well AND convert that to the firmware (as designed) we will write it out
                    // twice.
                    var fileNamesEnumerable =
                        fileNames.Where(x => !x.EndsWith(".txt", StringComparison.OrdinalIgnoreCase));

                    // Extraction happens only when exactly one entry does not end in .txt. For
                    // example, fw.bin plus notes.txt counts one, so the archive is expanded. Two
                    // .bin entries count two, so nothing is extracted and the zip path is returned
                    // unchanged.
                    if (fileNamesEnumerable.Count() == 1)
                    {
                        // Extracts every entry, text files included, into the dynamic cache
                        // directory.
                        zipFile.ExtractToDirectory(cacheFilename, destinationDirectory);

                        //// We have to remember the new file location so that:
                        //// 1) FWVersion can be read from it, and
                        //// 2) So that the FW Update process can find it and update with it.
                        this.firmwareCache.ChangeImageFilename(originalFile, fileNamesEnumerable.First());
                        // The returned path is looked up through the cache again, using the zip
                        // path as the key.
                        cacheFilename = this.firmwareCache.FileNameForImage(cacheFilename);

                        //// Because we have already expanded it, we can delete the original file.
                        if (File.Exists(zipFilename))
                        {
                            File.Delete(zipFilename);
                        }

                        //// Remove TXT file as well. Assuming there is one.
                        var fileNamesTextEnumerable =
                            fileNames.Where(
                                x => x.EndsWith(".txt", StringComparison.OrdinalIgnoreCase));

                        // A text entry is removed only when there is exactly one. With two or more
                        // text entries, all of them stay on disk.
                        if (fileNamesTextEnumerable.Count() == 1)
                        {
                            var textFile =
                                Path.Combine(destinationDirectory, fileNamesTextEnumerable.First());
                            if (File.Exists(textFile))
                            {
                                File.Delete(textFile);
                                Tracer.DebugMsg(
                                    "ConvertFirmwareImage deleted file={0}",
                                    null,
                                    fileNamesTextEnumerable.First());
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Tracer.WarningMsg("Unzipping of image encountered an exception.", ex);
                    // Any failure removes the cache entry for the zip path and the zip file
                    // itself, then rethrows. On the cache paths of
                    // DownloadFirmwareKickPullImageAsync, that exception leaves the method to its
                    // caller.
                    this.firmwareCache.RemoveImage(cacheFilename);

                    if (File.Exists(zipFilename))
                    {
                        File.Delete(zipFilename);
                    }

                    throw;
                }
            }

            return cacheFilename;
        }

        /// <summary>
        /// Create an image info from the filename.
        /// </summary>
        /// <param name="originalFileName">The original filename.</param>
        /// <param name="imageUri">The image location uri.</param>
        /// <returns>A <see cref="FirmwareImageInfo"/>.</returns>
        private FirmwareImageInfo GetImageInfo(string originalFileName, Uri imageUri)
        {
            Tracer.DebugMsg("Entering GetImageInfo with originalFileName={0}, imageUri={1}", null, originalFileName, imageUri);
            FirmwareImageInfo retValue = null;

            try
            {
                // Parses the file at the URI's local path.
                retValue = FirmwareImageInfoFromFilename(imageUri.LocalPath);
                if (retValue != null)
                {
                    // SourceUrl becomes the URI's original string and ImageFileName is replaced by
                    // the given name, so the returned info points at the local file.
                    retValue.SourceUrl = imageUri.OriginalString;
                    //// Here's our only change, we retain the original filename locator for the firmware to be downloaded.
                    retValue.ImageFileName = originalFileName;
                    return retValue;
                }

                // A null parse result and any exception both remove the file from the cache and
                // the disk, and the method returns null.
                Tracer.WarningMsg("Cannot create firmware image info for file: {0}", null, imageUri);

                // Clean up the downloaded file since we can't do anything with it.
                this.DeleteFirmwareFileFromCache(originalFileName);
            }
            catch (Exception ex)
            {
                Tracer.ErrorMsg("Error when creating FW Image Info: {0}", ex);

                // Clean up the downloaded file since we can't do anything with it.
                this.DeleteFirmwareFileFromCache(originalFileName);
            }

            Tracer.DebugMsg("Exiting GetImageInfo, ret={0}", null, retValue == null ? "null" : "HasValue");
            return retValue;
        }

        /// <summary>
        ///     Obtain <see cref="FirmwareImageInfo" /> from filename
        /// </summary>
        /// <param name="filename">Name of firmware image file</param>
        /// <returns>Firmware image info found in image file or null if no data found.</returns>
        private static FirmwareImageInfo FirmwareImageInfoFromFilename(string filename)
        {
            FirmwareImageInfo retValue;
            try
            {

                using (FileStream fs = File.OpenRead(filename))
                {
                    // The out value is returned even when TryParseImage reports failure, so the
                    // result then depends on what the parser leaves in it.
                    var status = PJLFirmwareParser.TryParseImage(fs, out retValue);

                    if (!status)
                    {
                        Tracer.ErrorMsg("Could not parse image from file: {0}", null, filename);
                    }
                }
            }
            catch (ArgumentException ex)
            {
                // Argument and IO errors, including a missing file, give null. Other exceptions
                // propagate to GetImageInfo, which cleans up in the same way.
                Tracer.ErrorMsg("FirmwareImageInfoFromFilename Error", ex);
                return null;
            }
            catch( IOException ex)
            {
                Tracer.ErrorMsg("FirmwareImageInfoFromFilename Error", ex);
                return null;
            }

            return retValue;
        }

        /// <summary>
        /// Removes the cache entry first, then deletes the file on disk if it is present. A missing
        /// file is not an error.
        /// </summary>
        private void DeleteFirmwareFileFromCache(string fileName)
        {
            this.firmwareCache.RemoveImage(fileName);

            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }
    }
}
