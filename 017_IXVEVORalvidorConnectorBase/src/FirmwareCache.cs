namespace IXVEVO.Ralvidor.Connector.Base
{
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Utility;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;

    // This class holds information about firmware update images
    internal class CachedImageInfo
    {
        /// <summary>
        /// ImageFileName is set before Size, so the size passed here wins over an existing file's
        /// length. An existing 3-byte file registered with size 10 starts at Size 10.
        /// </summary>
        public CachedImageInfo(string imageFileName, long size)
        {
            this.ImageFileName = imageFileName;
            this.Size = size;
            this.RefCount = 0;
        }
        // Absolute path to cached image file
        private string imageFileName;
        public string ImageFileName
        {
            get { return imageFileName; }
            // Size follows the file only when the new path exists; otherwise the previous Size
            // stays. Pointing at an existing file therefore changes the cache total.
            set
            {
                this.imageFileName = value;
                if (File.Exists(value))
                {
                    FileInfo fileInfo = new FileInfo(value);
                    this.Size = fileInfo.Length;
                }
            }
        }
        // size of the image in bytes
        public long Size { get; private set; }
        // number of Locks on image - when > 0, image file cannot be deleted
        public int RefCount { get; set; }
    }

    // This is basically a Dictionary
    internal class CachedImageList
    {
        /// <summary>
        /// Keys are stored with underscores removed, so "fw_1" and "fw1" name the same entry.
        /// Lookups by image name go through ParseImageName. GetImageInfo does not, so it needs a
        /// key already taken from Keys.
        /// </summary>
        private readonly ConcurrentDictionary<string, CachedImageInfo> cachedImages;
        public CachedImageList()
        {
            cachedImages = new ConcurrentDictionary<string, CachedImageInfo>();
        }
        // This adds a firmware image to the list
        public bool TryAdd(string imageName, CachedImageInfo imageInfo)
        {
            var key = ParseImageName(imageName);
            return cachedImages.TryAdd(key, imageInfo);
        }
        // This removes a firmware image from the list
        public bool TryRemove(string imageName, out CachedImageInfo imageInfo)
        {
            var key = ParseImageName(imageName);
            return cachedImages.TryRemove(key, out imageInfo);
        }
        // Returns whether or not the list contains a particular key
        public bool ContainsKey(string imageName)
        {
            var key = ParseImageName(imageName);
            return cachedImages.ContainsKey(key);
        }
        // Tries to get the CachedImageInfo for a particular image name
        public bool TryGetValue(string imageName, out CachedImageInfo imageInfo)
        {
            var key = ParseImageName(imageName);
            return cachedImages.TryGetValue(key, out imageInfo);
        }
        // Returns the CachedImageInfo associated with the given key
        public CachedImageInfo GetImageInfo(string key)
        {
            return cachedImages[key];
        }
        // Returns an ICollection of the keys in the list
        public ICollection<string> Keys
        {
            get
            {
                return cachedImages.Keys;
            }
        }
        // Returns an ICollection of the values in the list
        public ICollection<CachedImageInfo> Values
        {
            get
            {
                return cachedImages.Values;
            }
        }
        /// <summary>
        /// Largest first; the order among equal sizes is unspecified.
        /// </summary>
        public IOrderedEnumerable<KeyValuePair<string, CachedImageInfo>> OrderByDescending()
        {
            return cachedImages.OrderByDescending(pair1 => pair1.Value.Size);
        }

        // This ensures we always use a consistent image name - we only need to do this once - since
        // the API calls are all internal
        private static string ParseImageName(string imageName)
        {
            return Regex.Replace(imageName, "_", String.Empty);
        }
    }

    // Manage the cache of firmware upgrade images.
    // 1. LockImage: Prevent the firmware file from being deleted - return whether the image is in the cache
    // 2. UnlockImage: Make the firmware file available to be deleted - return whether the image is in the cache
    public class FirmwareCache : IFirmwareCache
    {
        // Directory where the firmware image is cached
        private readonly string cacheDirectory;

        private const int CACHE_SIZE_GB_DEFAULT = 5;
        /// <summary>
        /// Decimal gigabytes: 1 GB here is 10^9 bytes, not 2^30.
        /// </summary>
        public const long GigabyteMultiplier = 1000000000;

        private static readonly ITracer tracer = InstrumentationFactory.CreateTracer(typeof(FirmwareCache));

        private readonly ICloudProxyData cloudProxyData;
        /// <summary>
        /// This lock is static, so it serialises every FirmwareCache instance, although each
        /// instance has its own cachedImages.
        /// </summary>
        private static readonly object lockObj = new object();
        private readonly CachedImageList cachedImages = new CachedImageList();
        // This is how much to delay when testing in debug environment - or when we have to wait
        // for the cache to remove a file.  Change this during testing to speed things up
        internal TimeSpan retryDelay = TimeSpan.FromSeconds(5);
        public FirmwareCache(ICloudProxyData cloudProxyData)
        {
            Guard.ArgumentNotNull(cloudProxyData, "cloudProxyData");
            this.cloudProxyData = cloudProxyData;

            // Get directory which is configured as a temporary firmware cache
            this.cacheDirectory = DirectoryFinder.GetDynamicFirmwareCacheDirectory(null);
            // The registry lives only in memory and starts empty, so leftover files in the cache
            // directory are deleted. Any file that cannot be deleted stays on disk, untracked and
            // not counted in Size.
            string[] fileNames = Directory.GetFiles(this.cacheDirectory);
            foreach (var fileName in fileNames)
            {
                try
                {
                    File.Delete(fileName);
                }
                catch (Exception e)
                {
                    tracer.InfoMsg("Cannot remove firmware cache file {0}", e, fileName);
                }
            }
        }

        // Return true or false as to whether the image is available
        public bool ImageExists(string imageFileName)
        {
            bool retVal;
            string imageName = ImageNameFromFileName(imageFileName);
            lock (lockObj)
                retVal = cachedImages.ContainsKey(imageName);
            return retVal;
        }

        public bool ImageFileExists(string imageFileName)
        {
            // A registered image whose file is missing on disk returns false.
            string imageName = ImageNameFromFileName(imageFileName);
            lock (lockObj)
                if (cachedImages.ContainsKey(imageName))
                {
                    CachedImageInfo cachedImageInfo;
                    if (cachedImages.TryGetValue(imageName, out cachedImageInfo))
                        return File.Exists(cachedImageInfo.ImageFileName);
                }
            return false;
        }

        public string FileNameForImage(string imageFileName)
        {
            // Append path to firmware cache directory to image file then return the absolute path
            // If the filename given is located elsewhere (smb path, for example, the entire path          
            // will be appended to the firmware cache directory. This results in an invalid filename.
            // instead of simply AppendFileNameToDirectory(imageFileName), strip off the file path before appending.
            if (imageFileName != null)
            {
                string imageName = ImageNameFromFileName(imageFileName);

                lock (lockObj)
                {
                    if (cachedImages.ContainsKey(imageName))
                    {
                        CachedImageInfo cachedImageInfo;
                        if (cachedImages.TryGetValue(imageName, out cachedImageInfo))
                            return cachedImageInfo.ImageFileName;
                    }
                    else
                    {
                        // An unregistered image still gets a path in the cache directory, so a
                        // non-null result does not mean the image is registered.
                        imageName = Path.GetFileName(imageFileName);
                        return AppendFileNameToDirectory(imageName);
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Only the stored path changes. The file is not moved, and the entry keeps its original
        /// image name.
        /// </summary>
        public bool ChangeImageFilename(string imageFileName, string newImageFileName)
        {
            string imageName = ImageNameFromFileName(imageFileName);
            // Any directory in newImageFileName is dropped; the new path is always inside the
            // cache directory.
            string newFileName = AppendFileNameToDirectory(Path.GetFileName(newImageFileName));
            lock (lockObj)
                if (cachedImages.ContainsKey(imageName))
                {
                    CachedImageInfo cachedImageInfo;
                    if (cachedImages.TryGetValue(imageName, out cachedImageInfo))
                    {
                        cachedImageInfo.ImageFileName = newFileName;
                        tracer.InfoMsg("Changed file path for image {0} to {1}", null, imageName, newFileName);
                        return true;
                    }
                }
            return false;
        }
        internal ICollection<CachedImageInfo> RegisteredImages
        {
            get
            {
                return cachedImages.Values;
            }
        }

        public async Task<bool> RegisterImageAsync(string imageFileName, long size, CancellationToken cancelToken)
        {
            string imageName = ImageNameFromFileName(imageFileName);
            // Get the file name path stripped off
            imageFileName = Path.GetFileName(imageFileName);
            // Check if the image is already registered
            lock (lockObj)
            {
                // An image already registered returns true with no size check, whatever size is
                // passed.
                if (cachedImages.ContainsKey(imageName))
                    return true;
            }
            // Check if we can add (or)make space for the new image
            while (Size + size > CacheSizeInBytes)
            {
                tracer.DebugMsg("Cache full.  Cleaning up unused images to make room.");
                if (!RemoveLargestUnusedImage())
                    await Task.Delay(retryDelay, cancelToken);
            }
            bool retVal;
            lock (lockObj)
            {
                // Only records the entry; nothing is written to disk here. For the same name only
                // one TryAdd succeeds, and the other caller gets false.
                retVal = cachedImages.TryAdd(imageName, new CachedImageInfo(AppendFileNameToDirectory(imageFileName), size));
            }
            if (retVal)
                tracer.DebugMsg("Successfully Registered Firmware image: {0}", null, imageName);
            else
                tracer.WarningMsg("Could not Register Firmware image: {0}", null, imageName);
            return retVal;
        }
        // Lock the FW image to keep it from being deleted while it's still in use
        public bool LockImage(string imageFileName)
        {
            string imageName = ImageNameFromFileName(imageFileName);

            lock (lockObj)
            {
                CachedImageInfo cachedImageInfo;
                cachedImages.TryGetValue(imageName, out cachedImageInfo);
                if (cachedImageInfo != null)
                {
                    // While RefCount is above zero, RemoveLargestUnusedImage skips this image, so
                    // each lock needs a matching unlock.
                    cachedImageInfo.RefCount++;
                    tracer.InfoMsg("Locked Firmware image: {0}", null, imageName);
                    return true;
                }
                return false;
            }
        }
        // Unlock the FW image to allow it be deleted later on
        public bool UnlockImage(string imageFileName)
        {
            string imageName = ImageNameFromFileName(imageFileName);

            lock (lockObj)
            {
                CachedImageInfo cachedImageInfo;
                cachedImages.TryGetValue(imageName, out cachedImageInfo);
                if (cachedImageInfo != null)
                {
                    // Extra unlocks floor at zero, so an unmatched unlock cannot drive the count
                    // negative.
                    cachedImageInfo.RefCount--;
                    if (cachedImageInfo.RefCount < 0)
                        cachedImageInfo.RefCount = 0;
                    tracer.InfoMsg("Unlocked Firmware image: {0}", null, imageName);
                    return true;
                }
                return false;
            }
        }
        // Return whether or not one or more images is locked
        public bool IsImageLocked
        {
            get
            {
                lock (lockObj)
                {
                    foreach (var imageName in cachedImages.Keys)
                    {
                        if (cachedImages.GetImageInfo(imageName).RefCount > 0)
                            return true;
                    }
                    return false;
                }
            }
        }
        // Strip the path and extension from the image file name to get a common name for the image
        internal static string ImageNameFromFileName(string imageFileName)
        {
            // "C:\fw\img_1.2.bin" gives "img_1.2", which the list stores as "img1.2".
            return Path.GetFileNameWithoutExtension(imageFileName);
        }
        private string AppendFileNameToDirectory(string fileName)
        {
            Guard.ArgumentNotNullOrEmpty(cacheDirectory, "cacheDirectory");
            // Callers pass bare file names; a rooted fileName would come back from Path.Combine
            // unchanged.
            return Path.Combine(cacheDirectory, fileName);
        }
        /// <summary>
        /// RefCount is not consulted, so a locked image is removed too. The entry goes even when
        /// deleting its file fails, and that file then stays on disk untracked.
        /// </summary>
        public bool RemoveImage(string imageFileName)
        {
            bool success = false;

            string imageName = ImageNameFromFileName(imageFileName);

            lock (lockObj)
            {
                if (cachedImages.ContainsKey(imageName))
                {
                    tracer.DebugMsg("Cleaning up fw image: {0}", null, imageFileName);
                    CachedImageInfo cachedImageInfo;
                    success = cachedImages.TryRemove(imageName, out cachedImageInfo);
                    // Delete the image file
                    if (success)
                        if (File.Exists(cachedImageInfo.ImageFileName))
                        {
                            try
                            {
                                File.Delete(cachedImageInfo.ImageFileName);
                            }
                            catch (Exception e)
                            {
                                tracer.InfoMsg("Exception while removing cached image: {0}", e, cachedImageInfo.ImageFileName);
                            }
                        }
                }
            }
            return success;
        }
        internal bool RemoveLargestUnusedImage()
        {
            bool success;
            try
            {
                lock (lockObj)
                {
                    // First throws InvalidOperationException when the list is empty or every image
                    // is locked, which leads to the false return.
                    var item = cachedImages.OrderByDescending().First(pair2 => pair2.Value.RefCount == 0);
                    tracer.DebugMsg("Cleaning up fw image: {0}", null, item.Key);
                    CachedImageInfo cachedImageInfo;
                    success = cachedImages.TryRemove(item.Key, out cachedImageInfo);
                    // A failed delete still returns true, because the entry is already gone.
                    if (success && File.Exists(cachedImageInfo.ImageFileName))
                    {
                        try
                        {
                            File.Delete(cachedImageInfo.ImageFileName);
                        }
                        catch (Exception e)
                        {
                            tracer.InfoMsg("Exception while removing cached image: {0}", e, cachedImageInfo.ImageFileName);
                        }
                    }
                }
            }
            catch (InvalidOperationException)
            {
                tracer.InfoMsg("No unlocked images to remove.");
                success = false;
            }
            return success;
        }
        // Return the maximum cache size in bytes
        private long CacheSizeInBytes
        {
            get
            {
                long cacheSize;

                // A null setting uses 5. An unparsable value, zero or a negative value also
                // becomes 5. The setting is read on every access, so "12" gives 12,000,000,000
                // bytes from the next check on.
                if (!long.TryParse(this.cloudProxyData.FirmwareImageCacheSizeInGB ?? CACHE_SIZE_GB_DEFAULT.ToString(CultureInfo.CurrentCulture), out cacheSize))
                {
                    // Invalid INI file setting, default to 5GB
                    cacheSize = CACHE_SIZE_GB_DEFAULT;
                }

                if (cacheSize < CACHE_SIZE_GB_DEFAULT)
                {
                    cacheSize = CACHE_SIZE_GB_DEFAULT;
                }

                cacheSize = cacheSize * GigabyteMultiplier;
                return cacheSize;
            }
        }
        private long Size
        {
            get
            {
                lock (lockObj)
                {
                    // Sum of the registered sizes, not bytes on disk.
                    return cachedImages.Values.Sum(image => image.Size);
                }
            }
        }
    }
}
