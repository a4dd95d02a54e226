namespace IXVEVO.Ralvidor.Connector.Base
{
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Interface that is implemented by the FirmwareCache class.
    /// </summary>
    public interface IFirmwareCache
    {
        /// <summary>
        /// Gets a value indicating whether the cache is in the middle of removing images because
        /// we started having a hard time locking and also having a hard time registering new images.
        /// So when this is true, we don't allow new registration.
        /// </summary>
        bool IsImageLocked { get; }

        /// <summary>
        /// Does the alledged existance check on the image by checking to see if the image
        /// is in the image map.
        /// </summary>
        /// <param name="imageFileName">the image file name we think exists</param>
        /// <returns>boolean value to show _TRUE_ == Alledgedly Exists</returns>
        bool ImageExists(string imageFileName);

        /// <summary>
        /// Does the actual check of the cache directory to see the images file exists.
        /// i.e. FirmwareCache.ImageExists says yes, but ImageFileExists says no.
        /// </summary>
        /// <param name="imageFileName">the image to check</param>
        /// <returns>_TRUE_ if the image is really valid and exists in the firmware cache.</returns>
        bool ImageFileExists(string imageFileName);

        /// <summary>
        /// Allows you to change the imageFile name so that two connectors can cache the same image with different names.
        /// </summary>
        /// <param name="imageFileName">old file name</param>
        /// <param name="newImageFileName">new file name</param>
        /// <returns>_TRUE_ if you were able to do the name change.</returns>
        bool ChangeImageFilename(string imageFileName, string newImageFileName);

        /// <summary>
        /// Allows a client to register an image file to cache.
        /// That means that if you want the image in the client you
        /// can call this <see cref="IFirmwareCache.RegisterImageAsync"/>
        /// method.  You expect the image file name to _already_ be
        /// in the cache.  This is just an alert that says - send this image
        /// to devices.  It also manages _when_ it's deleted... (no more clients
        /// wanting the cached copy).Once registered, wait for the image to fully
        /// download and then return to caller.
        /// </summary>
        /// <param name="imageFileName">the name of the image</param>
        /// <param name="size">the size of the image</param>
        /// <param name="cancelToken">a cancellation token</param>
        /// <returns>true if the image has been cached, false if not</returns>
        Task<bool> RegisterImageAsync(string imageFileName, long size, CancellationToken cancelToken);

        /// <summary>
        /// Removes an image from the cache.  This will fall back to the caller
        /// so that you have to manage when on what image to remove i.e if you bring
        /// up a new version of the cache at 4GB, you can set the cache at 8GB and then
        /// when you bring up the next version of the cache, set the maximum at 8GB.  You
        /// know have 4GB which you can clean up when you register new images by calling
        /// this method after registering new images - release anything over 4GB.
        /// </summary>
        /// <param name="imageFileName">The name of the image file.</param>
        /// <returns>boolean value should not return false.</returns>
        bool RemoveImage(string imageFileName);

        /// <summary>
        /// This will lock an image.  If you lock an image and the way we
        /// lock an image is - rename it with a temporary prefix.  So when
        /// you ask for the image name, you will get the temporary prefix filename
        /// _not_ the actual image filename.  So if you're going to modify the image
        /// on disk, make sure you lock the image.  The way we lock an image is to append
        /// {_MM} + 3 random bits of information.  That way we can test it by asking for the
        /// image file name one more time.  If it has changed, then no one else has it locked.
        /// If it has _not_, then you have it locked and you can do hackery on it.
        /// </summary>
        /// <param name="imageFileName">The name of the image file</param>
        /// <returns>true if you can lock the name, false if you can not.</returns>
        bool LockImage(string imageFileName);

        /// <summary>
        /// Simple method that renames the images so that it returns
        /// to the original name.  It just strips off the prefix.  It could
        /// be enhanced later to do some additional semantic checking to make
        /// sure we don't fall into trouble; but alas, it doesn't right now.
        /// </summary>
        /// <param name="imageFileName">The imagefilename you want to unlock</param>
        /// <returns>true if you can unlock the image, false otherwise.</returns>
        bool UnlockImage(string imageFileName);

        /// <summary>
        /// Gets the real location on disk of the file.  This is needed by the connector module
        /// to push the jdi files to the clients.
        /// </summary>
        /// <param name="imageFileName">the name of the image to query</param>
        /// <returns>the full path and file name to the real name.</returns>
        string FileNameForImage(string imageFileName);
    }
}
