/*
 * Resolves the folders the application reads and writes. Static paths hang off an install
 * directory, the parent of the application base. Dynamic paths hang off a per-user data folder
 * ending in IXVEVO\EAP\Discovery, and common paths hang off the machine-wide data folder. The base
 * directory and the per-user root are computed on first use and cached in static fields. Lookups
 * under the data folders create missing folders as a side effect, while static lookups only build
 * strings. Most overloads that take append add it as a final segment and normalize with
 * Path.GetFullPath.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;


namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
  /// <summary>
  /// Provides location definations for client and model specific files
  /// </summary>
  public static class DirectoryFinder
  {
    #region private members

    
    const string CONFIG_DIRECTORY_PATH = "config";
    const string PLUGINS_DIRECTORY_PATH = "plugins";
    const string TRACING_DIRECTORY_PATH = "tracing";
    const string VIEWS_DIRECTORY_PATH = "views";
    /// <summary>
    /// Combined when the type is initialized, so it cannot be a const; it is a two-level segment
    /// such as IXVEVO\EAP on Windows.
    /// </summary>
    static readonly string DATA_DIRECTORY_NAME = Path.Combine("IXVEVO", "EAP");
    const string DISCOVERY_FOLDER_NAME = "Discovery";

    /// <summary>
    /// Cached per-user data root; it is filled once under syncRoot by GetApplicationDataDirectory()
    /// and is never reset.
    /// </summary>
    private static string appDataDirectory = null;
    private static object syncRoot = new object();

    /// <summary>
    /// Null until BaseDirectory is first read or set; the getter fills it without a lock, so
    /// threads racing on the first read may each call GetAppBase.
    /// </summary>
    private static string baseDirectory = null;

    static DirectoryFinder()
    {
    }
   
    #endregion

    #region directory methods
     
    /// <summary>
    /// Gets or sets the application's base directory.
    /// </summary>
    public static string BaseDirectory
    {
      get
      {
        if (baseDirectory == null)
        {
          baseDirectory = GetAppBase();
        }
        return baseDirectory;
      }
      set
      {
        // Setting normalizes to a full path, so a relative value is resolved against the current
        // directory at the time of the set; later lookups use it instead of GetAppBase.
        baseDirectory = Path.GetFullPath(value);
      }
    }

    public static string GetInstallDirectory()
    {
      return GetInstallDirectory(null);
    }

    public static string GetInstallDirectory(string append)
    {
      // The install directory is one level above the base, so a base of C:\App\bin gives C:\App; a
      // root base has no parent and triggers the exception.
      DirectoryInfo dangle = new DirectoryInfo(BaseDirectory).Parent;
      if (dangle == null)
        throw new InvalidOperationException(String.Format("GetInstallDirectory() - Expected DirectoryFinder.GetAppBase to return a directory with a Parent directory.  Returned: {0}", BaseDirectory));
        
      String tmpDirectory = dangle.FullName;
      if (!String.IsNullOrEmpty(append))
      {
        tmpDirectory = Path.GetFullPath(Path.Combine(tmpDirectory, append));
      }

      return tmpDirectory;
    }

    public static string GetBinDirectory()
    {
      return GetBinDirectory(null);
    }

    public static string GetBinDirectory(string append)
    {
      // Bin is a child of the install directory, so install C:\App gives C:\App\bin, which need
      // not be the base directory itself.
      string tmpDirectory = GetInstallDirectory("bin");

      if (append != null)
      {
        tmpDirectory = Path.GetFullPath(Path.Combine(tmpDirectory, append));
      }

      return tmpDirectory;
    }

    public static string GetDynamicBaseDirectory()
    {
      return GetDynamicBaseDirectory(null);
    }

    public static string GetDynamicBaseDirectory(string append)
    {
      // A null directory puts append straight under the Discovery root, and the folder-creation
      // rules of GetApplicationDataDirectory apply.
      return GetApplicationDataDirectory(null, append);
    }

    public static string GetStaticBaseDirectory()
    {
      return GetStaticBaseDirectory(null);
    }

    public static string GetStaticBaseDirectory(string append)
    {
      return GetDirectory(null, append);
    }

    public static string GetDynamicConfigDirectory()
    {
        return GetDynamicConfigDirectory(null);
    }

    public static string GetDynamicConfigDirectoryMerlin()
    {
      return GetDynamicConfigDirectoryMerlin(null);
    }

      public static string GetDynamicConfigDirectory(string append)
    {
        // With append, the result is treated as a file path: append a.xml yields
        // ...\Discovery\config\a.xml, and only ...\Discovery\config is created.
        return GetApplicationDataDirectory(CONFIG_DIRECTORY_PATH, append);

    }

    public static string GetDynamicConfigDirectoryMerlin(string append)
    {
      // The legacy config folder is a sibling of Discovery, for example ...\IXVEVO\EAP\config.
      string tmpDirectory = GetApplicationDataDirectory();
      // The parent of the Discovery root is IXVEVO\EAP; GetParent returns null only for a root
      // path, hence the exception.
      DirectoryInfo parent = Directory.GetParent(tmpDirectory);
      if (parent == null)
      {
        throw new InvalidOperationException("GetDynamicConfigDirectoryMerlin() - DirectoryFinder.GetApplicationDataDirectory returned a path without a parent directoy.  Parent directory was expected");
      }
      tmpDirectory = parent.FullName;
      tmpDirectory = Path.GetFullPath(Path.Combine(tmpDirectory, CONFIG_DIRECTORY_PATH));

      // Unlike GetDynamicConfigDirectory, nothing here creates the config folder or the parent of
      // append; only the Discovery root is ensured by the call above.
      if (append != null)
      {
        tmpDirectory = Path.GetFullPath(Path.Combine(tmpDirectory, append));
      }

      return tmpDirectory;
    }

    public static string GetTracingDirectory()
    {
      return GetApplicationDataDirectory(TRACING_DIRECTORY_PATH, null);
    }

    public static string GetTracingDirectory(string append)
    {
      return GetApplicationDataDirectory(TRACING_DIRECTORY_PATH, append);
    }

    public static string GetStaticConfigDirectory()
    {
      return GetStaticConfigDirectory(null);
    }

    public static string GetStaticConfigDirectory(string append)
    {
      return GetDirectory(CONFIG_DIRECTORY_PATH, append);
    }

    public static string GetStaticAppConfigDirectory()
    {
      // Per-application static config folder: install\config followed by a segment from
      // WjpApplication.AppID; an empty AppID leaves install\config.
      return GetDirectory(CONFIG_DIRECTORY_PATH, WjpApplication.AppID);
    }

    public static string GetStaticAppConfigDirectory(string append)
    {
     // Combined without Path.GetFullPath, so segments such as .. stay as written rather than being
     // collapsed.
     return Path.Combine(GetStaticAppConfigDirectory(),append);
    }
      

    public static string GetDynamicPluginDirectory()
    {
      return GetDynamicPluginDirectory(null);
    }

    public static string GetDynamicPluginDirectory(string append)
    {
      return GetApplicationDataDirectory(PLUGINS_DIRECTORY_PATH, append);
    }

    public static string GetStaticPluginDirectory()
    {
      return GetStaticPluginDirectory(null);
    }

    public static string GetStaticPluginDirectory(string append)
    {
      return GetDirectory(PLUGINS_DIRECTORY_PATH, append);
    }

    public static string GetDynamicViewDirectory()
    {
        return GetDynamicViewDirectory(null);
    }

    public static string GetDynamicViewDirectory(string append)
    {
        // Resolves to the per-user views folder.
        return GetApplicationDataDirectory(VIEWS_DIRECTORY_PATH, append);
    }

    public static string GetCommonApplicationDirectory()
    {
        return GetCommonApplicationDirectory(null);
    }

    /// <summary>
    /// Returns the Common AppData Directory for a domain.  The common directory
    /// is where we store config information that will be available to the kiosk.
    /// </summary>
    /// <param name="append"></param>
    /// <returns></returns>
    public static string GetCommonApplicationDirectory(string append)
    {
        // The machine-wide root is ensured on every call, before append is applied.
        string tmpDirectory = SetupWJACommonAppsDir();

        if (!String.IsNullOrEmpty(append))
        {
            // Unlike the per-user helpers, append here is treated as a folder and is created
            // itself, not just its parent.
            tmpDirectory = Path.GetFullPath(Path.Combine(tmpDirectory, append));

            //  make sure we create this directory if needed
            if (!Directory.Exists(tmpDirectory))
                EnsureDirectoryExists(tmpDirectory);
        }
        return tmpDirectory;
    }

    /// <summary>
    /// Sets up the requested common app dir in the root of the Program Data directory.
    /// </summary>
    /// <returns></returns>
    private static string SetupWJACommonAppsDir()
    {
        // Uses CommonApplicationData with no fallback, giving for example ProgramData\IXVEVO\EAP.
        String tmpDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        tmpDirectory = Path.GetFullPath(Path.Combine(tmpDirectory, DATA_DIRECTORY_NAME));
        if (!Directory.Exists(tmpDirectory))
            EnsureDirectoryExists(tmpDirectory);
        return tmpDirectory;
    }

      public static string GetStaticViewDirectory()
      {
          return GetStaticViewDirectory(null);
      }

      public static string GetStaticViewDirectory(string append)
      {
          return GetDirectory(VIEWS_DIRECTORY_PATH, append);
      }

      /// <summary>
      /// Searches recursively. Files matching the pattern are collected from dir only when inDir is
      /// null or dir contains inDir wrapped in separators, compared in lower case. Subdirectories
      /// are always walked, and the results list a folder's own files before those of its
      /// subfolders, depth first.
      /// </summary>
      public static List<string> FindFiles(string dir, string fileNamePattern, string inDir)
      {
          List<string> arr = new List<string>();
          if ((inDir == null) || (dir.ToLower().IndexOf(System.IO.Path.DirectorySeparatorChar + inDir.ToLower() + System.IO.Path.DirectorySeparatorChar) != -1))
          {
              foreach (string filename in Directory.GetFiles(dir, fileNamePattern))
              {
                  arr.Add(filename);
              }
          }
          foreach (string subDir in Directory.GetDirectories(dir))
          {
              // The trailing separator added to each subfolder lets the folder named inDir match
              // itself. For inDir plugins, C:\x\plugins\ contains \plugins\, and every folder
              // below it matches too. A top-level dir passed without a trailing separator does not
              // match on its own name.
              foreach (string entry in FindFiles(subDir + Path.DirectorySeparatorChar, fileNamePattern, inDir))
              {
                  arr.Add(entry);
              }
          }
          return arr;
      }
      #endregion

      #region private methods
    
    
      /// <summary>
      /// Builds install\directory\append for static lookups, skipping null or empty parts and
      /// creating nothing; (config, null) gives C:\App\config.
      /// </summary>
      static string GetDirectory(string directory, string append)
      {
          string tmpDirectory = GetInstallDirectory();

          if (!string.IsNullOrEmpty(directory))
          {
              tmpDirectory = Path.GetFullPath(Path.Combine(tmpDirectory, directory));
          }

          if (!string.IsNullOrEmpty(append))
          {
              tmpDirectory = Path.GetFullPath(Path.Combine(tmpDirectory, append));
          }

          return tmpDirectory;

      }

    static string GetApplicationDataDirectory()
    {
      if (appDataDirectory == null)
      {
        // Double-checked locking: the outer test avoids the lock once the value is cached, and the
        // inner test stops a thread that waited on the lock from recomputing.
        lock (syncRoot)
        {
          if (appDataDirectory == null)
          {
            string tmpDirectory = 
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // Falls back to the machine-wide data folder when GetFolderPath returns an empty
            // string for the per-user folder.
            if (String.IsNullOrEmpty(tmpDirectory))
                tmpDirectory = 
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            tmpDirectory = Path.GetFullPath(Path.Combine(tmpDirectory, DATA_DIRECTORY_NAME));
            // Discovery must stay the last segment, because GetDynamicConfigDirectoryMerlin finds
            // the sibling config folder through this path's parent.
            appDataDirectory = Path.Combine(tmpDirectory, DISCOVERY_FOLDER_NAME);

            if (!Directory.Exists(appDataDirectory))
              EnsureDirectoryExists(appDataDirectory);

          }
        }
      }
      return appDataDirectory;
    }

    static string GetApplicationDataDirectory(string directory, string append)
    {
      string tmpDirectory = GetApplicationDataDirectory();

      if (!string.IsNullOrEmpty(directory))
      {
        tmpDirectory = Path.GetFullPath(Path.Combine(tmpDirectory, directory));
      }

      // The null check decides what gets created. Null makes the whole path a folder; any other
      // value, even an empty one, is treated as a file name and only its parent is created.
      if (append == null)
      {
        //Append is null, treat directory as part of directory path
        EnsureDirectoryExists(tmpDirectory);
      }
      else
      {
        //Append not null, treat as filename of file and create its parent directory.
        tmpDirectory = Path.GetFullPath(Path.Combine(tmpDirectory, append));
        EnsureDirectoryExists(Path.GetDirectoryName(tmpDirectory));
      }

      return tmpDirectory;
    }

    static void EnsureDirectoryExists(string path)
    {
      // A missing path that fails ValidatePath is skipped silently, so no exception reaches the
      // caller and the returned path may not exist.
      if (!Directory.Exists(path) && ValidatePath(path))
      {
        Directory.CreateDirectory(path);
        // CreateDirectory makes all missing parent levels; the second check turns a folder that
        // still cannot be seen into a CoreFrameworkException.
        if (!Directory.Exists(path))
        {
            throw new CoreFrameworkException("EnsureDirectoryExists() - Unable to access directory: " + path + ". This may be due to the access permissions on this directory or its parent directory.");
        }
      }
    }

    static bool ValidatePath(string path)
    {
      char[] invalidPathchars = Path.GetInvalidPathChars();
      String tmpPath = Path.GetFullPath(path);
      // A path passes only if its full form is non-empty, holds none of the characters from
      // GetInvalidPathChars and is rooted.
      if ( !String.IsNullOrEmpty(tmpPath) && tmpPath.IndexOfAny(invalidPathchars) <= -1 &&
        Path.IsPathRooted(tmpPath))
      {
        return true;
      }
      return false;
    }

    static string GetAppBase()
    {
      string tmpDirectory;

      // The AppBase setting in the application config file chooses the base. ${CWD} takes the
      // current directory at the first read, and an existing folder takes its full name. Anything
      // else, or no setting, falls back to AppDomain.CurrentDomain.BaseDirectory.
      string tmpAppBase = ConfigurationManager.AppSettings["AppBase"];
      if (!String.IsNullOrEmpty(tmpAppBase))
      {
        if (tmpAppBase.Equals("${CWD}"))
        {
          tmpDirectory = new DirectoryInfo(Directory.GetCurrentDirectory()).FullName;
        }
        else if (Directory.Exists(tmpAppBase))
        {
          tmpDirectory = new DirectoryInfo(tmpAppBase).FullName;
        }
        else
        {
          tmpDirectory = AppDomain.CurrentDomain.BaseDirectory;
        }
      }
      else
      {
        tmpDirectory = AppDomain.CurrentDomain.BaseDirectory;
      }
      return tmpDirectory;
    }

      #endregion
    }
}
