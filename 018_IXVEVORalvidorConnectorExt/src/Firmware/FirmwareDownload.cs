using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy.Firmware;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;

namespace IXVEVO.Ralvidor.Connector.Ext.Firmware
{
    /// <summary>
    /// Starts at most one download per ImageFileName at a time. Concurrent callers for the same
    /// name share one TaskCompletionSource from the static imageDictionary until the completion
    /// handler removes it.
    /// </summary>
    public class FirmwareDownload : IFirmwareDownload
    {
        public FirmwareDownload(IFirmwareCache firmwareCache, ICloudProxyData cloudProxyData, IZipFile zipFile)
        {
            Guard.ArgumentNotNull(firmwareCache, "firmwareCache");
            Guard.ArgumentNotNull(cloudProxyData, "cloudProxyData");
            Guard.ArgumentNotNull(zipFile, "zipFile");

            this.firmwareCache = firmwareCache;
			this.cloudProxyData = cloudProxyData;
            this.zipFile = zipFile;
        }

		public TaskCompletionSource<FirmwareImageInfo> DownloadFirmwareImageAsync(FirmwareImageInfo firmwareImageInfo, CancellationToken cancelToken)
		{
			Guard.ArgumentNotNull(firmwareImageInfo, "firmwareImageInfo");
			Tracer.InfoMsg("Downloading firmware image.");

            TaskCompletionSource<FirmwareImageInfo> downloadTaskCompletion;
		    bool imageInDictionary;

			// The check for an in-progress entry and the TryAdd happen under one static lock, so
			// two callers in any instances cannot both start a download for the same name.
			lock (lockObj)
			{
				imageInDictionary = imageDictionary.ContainsKey(firmwareImageInfo.ImageFileName);
				if (imageInDictionary)
				{
					Tracer.DebugMsg("In progress {0}.", null, firmwareImageInfo.ImageFileName);
					downloadTaskCompletion = imageDictionary[firmwareImageInfo.ImageFileName];
				}
				else
				{
                    string originalCacheFilename = firmwareImageInfo.ImageFileName;

                    // If the image is already located in the firmware cache then don't try to download it again.
                    if (firmwareCache.ImageFileExists(originalCacheFilename))
                    {
                        string fileName = firmwareCache.FileNameForImage(originalCacheFilename);
                        Tracer.InfoMsg("Image file exists in cache {0}.", null, fileName);
                        fileName = ConvertFirmwareImage(fileName, firmwareImageInfo);

                        // A cache hit returns a source that is already completed. Its result is
                        // null when the cached file could not be parsed, and in that case the file
                        // has been removed from the cache.
                        downloadTaskCompletion = new TaskCompletionSource<FirmwareImageInfo>();

                        var imageInfo = GetImageInfo(fileName, new Uri(fileName));
                        if (imageInfo == null)
                        {
                            DeleteFirmwareFileFromCache(fileName);
                        }

                        downloadTaskCompletion.SetResult(imageInfo);

                        return downloadTaskCompletion;
                    }

                    // Check to see if the image is located in the dynamic firmware cache directory.
                    string filePath = Path.Combine(DirectoryFinder.GetDynamicFirmwareCacheDirectory(), Path.GetFileName(originalCacheFilename));
					// An image known to the cache, with a file under its original name in the
					// dynamic cache directory, is an older entry. It is renamed to that name and
					// reused instead of downloaded again.
					if (firmwareCache.ImageExists(originalCacheFilename))
					{
						if (File.Exists(filePath))
						{
							string orgImageFile = firmwareCache.FileNameForImage(originalCacheFilename);
							firmwareCache.ChangeImageFilename(orgImageFile, originalCacheFilename); // backwards compatibility: originally images were saved to cache with original name not a guid.
							string cacheFile = firmwareCache.FileNameForImage(originalCacheFilename);
							cacheFile = ConvertFirmwareImage(cacheFile, firmwareImageInfo);

							downloadTaskCompletion = new TaskCompletionSource<FirmwareImageInfo>();

						    var imageInfo = GetImageInfo(cacheFile, new Uri(cacheFile));
						    if (imageInfo == null)
						    {
						        DeleteFirmwareFileFromCache(cacheFile);
						    }

						    downloadTaskCompletion.SetResult(imageInfo);
                            
							return downloadTaskCompletion;
						}
					}

					// Start a new download for the requested firmware
					Tracer.DebugMsg("Image file does not exist and not in progress {0}.", null, originalCacheFilename);
					downloadTaskCompletion = new TaskCompletionSource<FirmwareImageInfo>();
					// The entry is added under the lock, but the download starts only after the
					// lock is released. Later callers see the entry and wait on the same source.
					imageDictionary.TryAdd(originalCacheFilename, downloadTaskCompletion);
				}
			}

	
			// Callers that found an entry return the shared source without starting a second
			// download.
			if (imageInDictionary)
			{
				Tracer.DebugMsg("DownloadFirmwareImage - Returning value from ImageDictionary");
				return downloadTaskCompletion;
			}

			using (WebClient client = new WebClient())
			{
				client.Proxy = cloudProxyData.WebProxy;

			    Tracer.InfoMsg("Attempting to download FW from downloadSourceUrl={0}", null, firmwareImageInfo.SourceUrl);

                // Cancelling the token calls CancelAsync on the client, which ends the download
                // through DownloadFileCompleted with Cancelled set.
                CancellationTokenRegistration subscription = cancelToken.Register(() => client?.CancelAsync());
                {
                    try
                    {
                        client.DownloadFileCompleted += DownloadCompletedEventHandler;
                        // Disposing the registration on completion removes the token callback that
                        // refers to this client.
                        client.DownloadFileCompleted += (sender, args) => subscription.Dispose();

                        Tracer.InfoMsg("DownloadFirmwareImage - Starting Download, SourceUrlString=" + firmwareImageInfo?.SourceUrl + ", cacheFilename="
                                        + firmwareImageInfo?.ImageFileName);

                        string tmpFile = firmwareCache.FileNameForImage(firmwareImageInfo.ImageFileName);
                        // When the cache's file name for the image does not contain ImageFileName,
                        // the cache entry is renamed. The file is then written to the dynamic
                        // cache directory under the original file name.
                        if (!tmpFile.Contains(firmwareImageInfo.ImageFileName))
                        {
                            // backward compatibility: Cache files used to be saved with original name.
                            string inImageFilename = Path.GetFileName(firmwareImageInfo.ImageFileName);
                            string cacheFilename = Path.Combine(DirectoryFinder.GetDynamicFirmwareCacheDirectory(), inImageFilename);
                            Tracer.InfoMsg("DownloadFirmwareImage: changing name from {0} to {1}", null, tmpFile, firmwareImageInfo.ImageFileName);
                            firmwareCache.ChangeImageFilename(tmpFile, firmwareImageInfo.ImageFileName);
                            // firmwareImageInfo is passed as user state because the completion
                            // handler uses its ImageFileName to find the dictionary entry.
                            client.DownloadFileAsync(new Uri(firmwareImageInfo.SourceUrl), cacheFilename, firmwareImageInfo);
                        }
                        else
                            client.DownloadFileAsync(new Uri(firmwareImageInfo.SourceUrl), tmpFile, firmwareImageInfo);


                        Tracer.InfoMsg("Firmware image download started from downloadSourceUrl={0} for imageFileName={1}", null, firmwareImageInfo.SourceUrl, firmwareImageInfo.ImageFileName);
                    }
                    catch (Exception ex)
                    {
                        Tracer.InfoMsg("Firmware image download exceptioned from downloadSourceUrl={0}", ex, firmwareImageInfo.SourceUrl);

                        // No completion event handler will be triggered, cleanup slot in the shared dictionary.
                        client.DownloadFileCompleted -= DownloadCompletedEventHandler;
                        subscription.Dispose();
                        // The out argument replaces downloadTaskCompletion with the removed entry,
                        // which is the one added above for this name.
                        imageDictionary.TryRemove(firmwareImageInfo.ImageFileName, out downloadTaskCompletion);
                        downloadTaskCompletion.TrySetException(ex);
                    }
                }
			}

			return downloadTaskCompletion;
		}

        /// <summary>
        /// Completes the shared source for a finished download and removes its dictionary entry, so
        /// later requests check the cache again. TrySet calls leave an already completed source
        /// unchanged.
        /// </summary>
        private void DownloadCompletedEventHandler(object s, AsyncCompletedEventArgs e)
        {
            Tracer.DebugMsg("FirmwareDownload - DownloadCompletedEvent for FW Upgrade triggered...");
            Guard.ArgumentNotNull(s, "s");
            Guard.ArgumentNotNull(e, "e");
            Guard.ArgumentNotNull(e.UserState, "e.UserState");

            // Remove the event handler to ensure single use of this handler.
            WebClient client = s as WebClient;
            client.DownloadFileCompleted -= DownloadCompletedEventHandler;

            // Make sure we can get data back from completion event.
            FirmwareImageInfo firmwareImageInfo = e.UserState as FirmwareImageInfo;
            if (firmwareImageInfo != null)
            {
                TaskCompletionSource<FirmwareImageInfo> downloadTaskCompletion;
                if (imageDictionary.TryGetValue(firmwareImageInfo.ImageFileName, out downloadTaskCompletion))
                {
                    if (e.Cancelled)
                    {
                        downloadTaskCompletion.TrySetCanceled();
                    }

                    if (e.Error != null)
                    {
                        downloadTaskCompletion.TrySetException(e.Error);
                    }
                    else
                    {
                        // Data was correctly returned, set expected values for the downloadTaskCompletion
                        // to release all the threads waiting on the result of the domain.
                        string cacheFilename = firmwareCache.FileNameForImage(firmwareImageInfo.ImageFileName);
                        // A blank cache name fails every waiter and removes the entry before
                        // returning.
                        if (string.IsNullOrWhiteSpace(cacheFilename))
                        {
                            downloadTaskCompletion.TrySetException(new ArgumentException("Invalid cacheFilename", firmwareImageInfo.ImageFileName));
                            imageDictionary.TryRemove(firmwareImageInfo.ImageFileName, out downloadTaskCompletion);
                            return;
                        }
                        else
                        {
                            string originalCacheFilename = firmwareImageInfo.ImageFileName;
                            cacheFilename = ConvertFirmwareImage(cacheFilename, firmwareImageInfo);

                            var imageInfo = GetImageInfo(cacheFilename, new Uri(cacheFilename));
                            // When parsing fails, both the converted file and the original name
                            // are deleted from the cache. Waiters then get a null result, not an
                            // exception.
                            if (imageInfo == null)
                            {
                                DeleteFirmwareFileFromCache(cacheFilename);
                                DeleteFirmwareFileFromCache(originalCacheFilename);
                            }

                            Tracer.InfoMsg("Setting results for downloadTaskCompletion, cacheFileName={0}, originalCacheName={1}.", null, cacheFilename, originalCacheFilename);
                            downloadTaskCompletion.SetResult(imageInfo);
                        }
                    }

                    Tracer.DebugMsg("Removing {0} from imageDictionary.", null, firmwareImageInfo.ImageFileName);
                    imageDictionary.TryRemove(firmwareImageInfo.ImageFileName, out downloadTaskCompletion);
                }
            }
        }

		/// <summary>
		/// A .zip with exactly one non-.txt entry is extracted into the dynamic cache directory.
		/// The zip and its .txt files are then deleted. A .bdl file is then wrapped as PJL. Any
		/// other file, or a zip with zero or several images, is returned unchanged.
		/// </summary>
		private string ConvertFirmwareImage(string cachedFile, FirmwareImageInfo fwInfo)
		{
			string workingFilename = cachedFile;
            string orgFilename = fwInfo.ImageFileName;

            // Lower-casing before the ordinal comparison makes the suffix test case-insensitive,
            // so ".ZIP" also matches.
            if (workingFilename.ToLowerInvariant().EndsWith(".zip", StringComparison.Ordinal))
            {
                string zipFilename = workingFilename;

                try
                {
                    string unzippingPath = DirectoryFinder.GetDynamicFirmwareCacheDirectory();
                    ICollection<string> zipFileImages = zipFile.Contents(workingFilename);

                    //only 1 file per zip is expected
                    //but we can't support the legacy PJL format, so ignore
                    //obviously, we will exclude the txt file
                    IEnumerable<string> zipFileContents = zipFileImages.Where(x => !x.EndsWith(".txt", StringComparison.OrdinalIgnoreCase));
                    if (zipFileContents.Count() == 1)
                    {
                        zipFile.ExtractToDirectory(workingFilename, unzippingPath);

                        firmwareCache.ChangeImageFilename(orgFilename, zipFileContents.First());
                        workingFilename = firmwareCache.FileNameForImage(workingFilename);

                        if (File.Exists(zipFilename))
                        {
                            File.Delete(zipFilename);
                        }

                        // delete txt file from the cache
                        zipFileContents = zipFileImages.Where(x => x.EndsWith(".txt", StringComparison.OrdinalIgnoreCase));
                        foreach (var txtFilePath in zipFileContents)
                        {
                            var txtFileCachedPath = Path.Combine(unzippingPath, txtFilePath);
                            if (File.Exists(txtFileCachedPath))
                            {
                                File.Delete(txtFileCachedPath);
                                Tracer.DebugMsg("ConvertFirmwareImage deleted file={0}", null, txtFilePath);

                            }		
                        }

                    }
                }
                catch (IOException ioEx)
                {
                    // On failure the cache entry and the zip are removed, but the returned name is
                    // still the zip path.
                    Tracer.WarningMsg("Unzipping image exception, file={0}, exception={1}.", ioEx, workingFilename, ioEx.Message);
                    firmwareCache.RemoveImage(workingFilename);

                    if (File.Exists(zipFilename))
                    {
                        File.Delete(zipFilename);
                    }
                }
                catch (Exception ex)
                {
                    Tracer.WarningMsg("Unzipping of image={0} encountered an exception={1}.", ex, workingFilename, ex.Message);
                    firmwareCache.RemoveImage(workingFilename);

                    if (File.Exists(zipFilename))
                    {
                        File.Delete(zipFilename);
                    }
                }
            }

			// An image extracted from a zip is also checked here, because workingFilename has
			// already been replaced.
			if (workingFilename.ToLowerInvariant().EndsWith(".bdl", StringComparison.Ordinal))
			{
                Tracer.DebugMsg("Creating PJL Wrapper for {0}.", null, workingFilename);
				workingFilename = PJLWrapper.CreatePJLWrapper(workingFilename, fwInfo);
                firmwareCache.ChangeImageFilename(orgFilename, workingFilename);
			}

			return workingFilename;
		}

		/// <summary>
		/// Parses the file at imageUri.LocalPath. On success, SourceUrl is replaced with that local
		/// URI and ImageFileName with the given name. On any failure the file is deleted and null
		/// is returned.
		/// </summary>
		private FirmwareImageInfo GetImageInfo(string originalFileName, Uri imageUri)
        {
			Tracer.DebugMsg("Entering GetImageInfo with filename: " + imageUri);
			FirmwareImageInfo result = null;
            try
            {
                result = FirmwareImageInfoFromFilename(imageUri.LocalPath);

                if (result != null)
                {
                    result.SourceUrl = imageUri.OriginalString;
                    result.ImageFileName = originalFileName;

                    return result;
                }

                Tracer.WarningMsg("Cannot create firmware image info for file: {0}", null, imageUri);
                DeleteFirmwareFileFromCache(originalFileName);
            }
            catch (Exception ex)
            {
                Tracer.ErrorMsg("Error when creating FW Image Info: {0}", ex);
                DeleteFirmwareFileFromCache(originalFileName);
            }
            Tracer.DebugMsg("Exiting GetImageInfo...");
            return result;
        }

		/// <summary>
		/// Returns null on ArgumentException or IOException. When TryParseImage returns false, its
		/// out value is still returned.
		/// </summary>
		private static FirmwareImageInfo FirmwareImageInfoFromFilename(string filename)
		{
            FirmwareImageInfo firmwareImageInfo;
		    try
		    {
		        using (FileStream fs = File.OpenRead(filename))
		        {
		            bool isParsed = PJLFirmwareParser.TryParseImage(fs, out firmwareImageInfo);

		            if (!isParsed)
		            {
		                Tracer.ErrorMsg("Could not parse image from file: {0}", null, filename);
		            }
		        }
		    }
		    catch (ArgumentException ex)
		    {
		        Tracer.ErrorMsg("FirmwareImageInfoFromFilename Error", ex);
		        return null;
		    }
		    catch (IOException ex)
		    {
		        Tracer.ErrorMsg("FirmwareImageInfoFromFilename Error", ex);
		        return null;
		    }

			return firmwareImageInfo;
		}

		/// <summary>
		/// Removes the cache entry first, then deletes the file if it exists. A missing file is not
		/// an error.
		/// </summary>
		private void DeleteFirmwareFileFromCache(string fileName)
		{
            firmwareCache.RemoveImage(fileName);

			if (File.Exists(fileName))
			{
				File.Delete(fileName);
			}
		}

		private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(FirmwareDownload));

        /// <summary>
        /// Static, so in-progress downloads are shared by all FirmwareDownload instances, keyed by
        /// ImageFileName.
        /// </summary>
        private static readonly ConcurrentDictionary<string, TaskCompletionSource<FirmwareImageInfo>> imageDictionary = new ConcurrentDictionary<string, TaskCompletionSource<FirmwareImageInfo>>();

		private static readonly object lockObj = new object();
        private readonly IFirmwareCache firmwareCache;
	    private readonly IZipFile zipFile;
	    private readonly ICloudProxyData cloudProxyData;
	}
}
