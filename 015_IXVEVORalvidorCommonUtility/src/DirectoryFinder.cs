namespace IXVEVO.Ralvidor.Common.Utility
{
    using System;
    using System.IO;
    using System.Security.AccessControl;
    using System.Security.Principal;

    /// <summary>
    /// Tool for identifying various data storage concerns:
    /// - directories for config and log dump files for 
    ///      plugins are segregated by platform or plugin id
    /// - a central location for solution cache data.
    /// </summary>
    /// <remarks>
    /// Only Platform Services should be able to reach the configuration data.  Plugins
    /// should only have access to the platform and plugin id subdirectories.
    /// </remarks>
    public sealed class DirectoryFinder 
    {
        /// <summary>
        /// Path to the configuration directory.
        /// </summary>
        private const string CONFIG_DIRECTORY_PATH = "config";

        /// <summary>
        /// Path to the audit directory.
        /// </summary>
        private const string AUDIT_DIRECTORY_PATH = "audit";

        /// <summary>
        /// Path to the tracing directory.
        /// </summary>
        private const string TRACING_DIRECTORY_PATH = "tracing";

        /// <summary>
        /// Path to the plugins directory.
        /// </summary>
        private const string PLUGINS_DIRECTORY_PATH = "plugins";

        /// <summary>
        /// Path to the composed directory.
        /// </summary>
        private const string COMPOSED_DIRECTORY_PATH = "composed";

        /// <summary>
        /// Path to the cache directory.
        /// </summary>
        private const string CACHE_DIRECTORY_PATH = "cache";

        /// <summary>
        /// Path to the firmware cache directory.
        /// </summary>
        private const string FWCACHE_DIRECTORY_PATH = "fwcache";

        /// <summary>
        /// Name of the top level data directory.
        /// </summary>
        private const string DATA_DIRECTORY_NAME = "IXVEVO";

        /// <summary>
        /// Name of this service.
        /// </summary>
        private const string APPLICATION_NAME = "JAMC";

        /// <summary>
        /// Application data directory path.
        /// </summary>
        private static string appDataDirectory = null;

        /// <summary>
        /// Thread synchronization root for file system access.
        /// </summary>
        private static object syncRoot = new object();

        #region Constructor

        /// <summary>
        /// Prevent construction of Tool instances.
        /// </summary>
        private DirectoryFinder()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Retrieves the dynamic configuration data directory.
        /// </summary>
        /// <returns>
        /// Path to the configuration directory, null if not found.
        /// </returns>
        public static string GetDynamicConfigDirectory()
        {
            return GetDynamicConfigDirectory(null);
        }

        /// <summary>
        /// Retrieves the dynamic cache configuration data directory.
        /// </summary>
        /// <param name="append">Path to append.</param>
        /// <returns>
        /// Path to the configuration directory, null if not found.
        /// </returns>
        public static string GetDynamicConfigDirectory(string append)
        {
            return GetApplicationDataDirectory(CONFIG_DIRECTORY_PATH, append);
        }

        /// <summary>
        /// Retrieves the dynamic cache configuration data directory.
        /// </summary>
        /// <param name="append">Path to append.</param>
        /// <returns>
        /// Path to the configuration directory, null if not found.
        /// </returns>
        public static string GetDynamicAuditDirectory(string append)
        {
            return GetApplicationDataDirectory(AUDIT_DIRECTORY_PATH, append);
        }

        /// <summary>
        /// Retrieves the dynamic tracing configuration data directory.
        /// </summary>
        /// <param name="append">Path to append.</param>
        /// <returns>
        /// Path to the tracing configuration directory, null if not found.
        /// </returns>
        public static string GetDynamicTracingDirectory(string append)
        {
            return GetApplicationDataDirectory(TRACING_DIRECTORY_PATH, append);
        }

        /// <summary>
        /// Retrieves the dynamic tracing configuration data directory.
        /// </summary>
        /// <returns>
        /// Path to the tracing configuration directory, null if not found.
        /// </returns>
        public static string GetDynamicTracingDirectory()
        {
            return GetDynamicTracingDirectory(null);
        }

        /// <summary>
        /// Retrieves the dynamic plugins cache configuration data directory.
        /// </summary>
        /// <param name="plugin">Name of the requested plugin, interpreted as the id.</param>
        /// <param name="append">Path to append.</param>
        /// <returns>
        /// Path to the configuration directory, null if not found.
        /// </returns>
        public static string GetDynamicPluginsDirectory(string plugin, string append)
        {
            string pluginsDirectory = PLUGINS_DIRECTORY_PATH;
            if (plugin != null)
            {
                // Path.Combine discards the base when plugin is rooted, so the resolved path is
                // checked against the plugins folder below.
                pluginsDirectory = Path.Combine(pluginsDirectory, plugin);
            }

            if (!IsWithinPluginsDirectory(pluginsDirectory, append))
            {
                return null;
            }

            return GetApplicationDataDirectory(pluginsDirectory, append);
        }

        /// <summary>
        /// Retrieves the dynamic plugins cache configuration data directory.
        /// </summary>
        /// <param name="pluginPath">Path to the requested plugin.</param>
        /// <returns>
        /// Path to the configuration directory, null if not found.
        /// </returns>
        public static string GetDynamicPluginsDirectory(string pluginPath)
        {
            return GetDynamicPluginsDirectory(pluginPath, null);
        }

        /// <summary>
        /// Retrieves the dynamic plugin cache configuration data directory.
        /// </summary>
        /// <returns>
        /// Path to the configuration directory, null if not found.
        /// </returns>
        public static string GetDynamicPluginsDirectory()
        {
            return GetDynamicPluginsDirectory(null, null);
        }

        /// <summary>
        /// Retrieves the dynamic composed configuration data directory.
        /// </summary>
        /// <param name="append">Path to append.</param>
        /// <returns>
        /// Path to the configuration directory, null if not found.
        /// </returns>
        public static string GetDynamicComposedDirectory(string append)
        {
            return GetApplicationDataDirectory(COMPOSED_DIRECTORY_PATH, append);
        }

        /// <summary>
        /// Retrieves the dynamic composed configuration data directory.
        /// </summary>
        /// <returns>
        /// Path to the configuration directory, null if not found.
        /// </returns>
        public static string GetDynamicComposedDirectory()
        {
            return GetDynamicComposedDirectory(null);
        }

        /// <summary>
        /// Retrieves the dynamic cache configuration data directory.
        /// </summary>
        /// <param name="append">Path to append.</param>
        /// <returns>
        /// Path to the configuration directory, null if not found.
        /// </returns>
        public static string GetDynamicCacheDirectory(string append)
        {
            return GetApplicationDataDirectory(CACHE_DIRECTORY_PATH, append);
        }

        /// <summary>
        /// Retrieves the dynamic firmware cache directory.
        /// </summary>
        /// <param name="append">Path to append.</param>
        /// <returns>
        /// Path to the configuration directory, null if not found.
        /// </returns>
        public static string GetDynamicFirmwareCacheDirectory(string append)
        {
            return GetApplicationDataDirectory(FWCACHE_DIRECTORY_PATH, append);
        }

        /// <summary>
        /// Retrieves the dynamic cache configuration data directory.
        /// </summary>
        /// <returns>
        /// Path to the configuration directory, null if not found.
        /// </returns>
        public static string GetDynamicCacheDirectory()
        {
            return GetDynamicCacheDirectory(null);
        }

        /// <summary>
        /// Retrieves the dynamic firmware cache directory.
        /// </summary>
        /// <returns>
        /// Path to the configuration directory, null if not found.
        /// </returns>
        public static string GetDynamicFirmwareCacheDirectory()
        {
            return GetDynamicFirmwareCacheDirectory(null);
        }

        /// <summary>
        /// Retrieves a directory in the application data directory.
        /// </summary>
        /// <param name="directory">Data directory path.</param>
        /// <param name="append">Data subdirectory or file path.</param>
        /// <returns>
        /// Fully qualified path in the application data directory.
        /// </returns>
        private static string GetApplicationDataDirectory(string directory, string append)
        {
            // Get The base directory path.
            string path = GetApplicationDataDirectory();

            // If there is an issue with the base directory, then return null.
            if (path == null)
            {
                // Null signals that the root data folder could not be made.
                return path;
            }

            // If another directory has been supplied, append it to the base directory.
            if (!string.IsNullOrEmpty(directory))
            {
                // This is not a file path, create the path to the supplied directory.
                path = Path.GetFullPath(Path.Combine(path, directory));
            }

            // If we are not appending, then verify existence.
            if (append == null)
            {
                // Verify directory existence.
                if (!EnsureDirectoryExists(path))
                {
                    path = null;
                }
            }
            else
            {
                // We are appending a subdirectory or file, so create the full path on the append.
                path = Path.GetFullPath(Path.Combine(path, append));

                // Make sure we only create the directory (in case we appended a file).
                if (!EnsureDirectoryExists(Path.GetDirectoryName(path)))
                {
                    path = null;
                }
            }

            // Return the path we want, or null if not found.
            return path;
        }

        /// <summary>
        /// Retrieves the root application data directory.
        /// </summary>
        /// <returns>
        /// Path to the application data directory, null if not found.
        /// </returns>
        private static string GetApplicationDataDirectory()
        {
            // Falls back to the machine-wide folder when the user profile path is unavailable, as
            // under some service accounts.
            var localAppDataPath = "";
            localAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            if (string.IsNullOrEmpty(localAppDataPath))
            {
                localAppDataPath =
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            }

            localAppDataPath = Path.GetFullPath(Path.Combine(localAppDataPath, DATA_DIRECTORY_NAME));

            // Recomputed on every call, so the static field only holds the latest result.
            appDataDirectory = Path.Combine(localAppDataPath, APPLICATION_NAME);

            // If the directory does not already exist, create it.
            if (!Directory.Exists(appDataDirectory))
            {
                // Only a newly created root gets the restricted access list; an existing one keeps
                // its permissions.
                SetUpDirectory(appDataDirectory);
            }

            // Make sure the directory was created.
            if (!Directory.Exists(appDataDirectory))
            {
                // Directory not created, reset the value.
                appDataDirectory = null;
            }

            return appDataDirectory;
        }

        /// <summary>
        /// Sets up a directory.  
        /// </summary>
        /// <param name="path">Path to the directory.</param>
        private static void SetUpDirectory(string path)
        {
            // Serializes folder creation and ACL setting across threads in this process.
            lock (syncRoot)
            {
                if (EnsureDirectoryExists(path))
                {
                    try
                    {
                        // Create a directory security descriptor.
                        IdentityReference userIdentityReference;
                        using (WindowsIdentity windowsIdentity = WindowsIdentity.GetCurrent())
                        {
                            userIdentityReference = windowsIdentity.User;
                        }

                        DirectorySecurity directorySecurity = new DirectorySecurity();

                        // Clear inherited permissions.
                        directorySecurity.SetAccessRuleProtection(true, false);

                        // Add the SYSTEM user.
                        IdentityReference localSystemUserIdentityReference = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null);
                        directorySecurity.AddAccessRule(FullControlRule(localSystemUserIdentityReference));

                        // Add the Administrators group.
                        IdentityReference administratorsIdentityReference = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
                        directorySecurity.AddAccessRule(FullControlRule(administratorsIdentityReference));

                        // Add the current user.
                        directorySecurity.AddAccessRule(FullControlRule(userIdentityReference));

                        // Set access controls.
                        Directory.SetAccessControl(path, directorySecurity);
                    }
                    catch (NotImplementedException)
                    {
                    }
                }
            }
        }

        private static bool IsWithinPluginsDirectory(string directory, string append)
        {
            string root = GetApplicationDataDirectory();
            if (root == null)
            {
                return true;
            }

            string pluginsRoot = Path.GetFullPath(Path.Combine(root, PLUGINS_DIRECTORY_PATH));
            string target = Path.GetFullPath(Path.Combine(root, directory, append ?? string.Empty));
            return target.Equals(pluginsRoot, StringComparison.OrdinalIgnoreCase)
                || target.StartsWith(pluginsRoot + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        private static FileSystemAccessRule FullControlRule(
            IdentityReference user)
        {
            // Inheritance flags give subfolders and files the same full-control rules.
            return new FileSystemAccessRule(
                            user,
                            FileSystemRights.FullControl,
                            InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                            PropagationFlags.None,
                            AccessControlType.Allow);
        }

        /// <summary>
        /// Verifies existence of directory at this location in the file system.
        /// Creates the directory if it does not exist.
        /// </summary>
        /// <param name="path">Path to the directory.</param>
        /// <returns>
        /// True if directory at the path already existed or was created.  False otherwise.
        /// </returns>
        public static bool EnsureDirectoryExists(string path)
        {
            bool success = false;

            if (!Directory.Exists(path))
            {
                // CreateDirectory also creates missing parents and throws on invalid paths or
                // denied access.
                Directory.CreateDirectory(path);
                if (Directory.Exists(path))
                {
                    success = true;
                }
            }
            else
            {
                success = true;
            }

            return success;
        }

        #endregion
    }
}
