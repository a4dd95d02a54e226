/*
 * Provides one shared helper for the management console client: it counts interactive sessions on
 * the local machine through Cassia, starts and stops Windows services, reads proxy settings,
 * computes file checksums, checks file signatures with signtool, and copies or deletes files. One
 * instance is built lazily and holds an Encryption object keyed from configuration. ProxySetting
 * reads a registry value, passes it through GetData, and parses the result as XML. Most methods
 * log a Begin and End entry around their work, and the service and checksum methods log failures
 * before rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Xml.Linq;
using Cassia;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
using IXVEVO.NordaVo.ManagementConsole.Security;
using System.Diagnostics;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Common
{
  /// <summary>
  /// Callers get the single instance through UtilityInstance, because the constructor is private.
  /// </summary>
  public class Utility
  {
    /// <summary>
    /// Lock object that only the instance getter uses, so that at most one thread builds the
    /// instance.
    /// </summary>
    static object syncRoot = new Object();
    /// <summary>
    /// Marked volatile so the unlocked null check in UtilityInstance sees a fully constructed
    /// object once another thread has published it.
    /// </summary>
    volatile static Utility utility = null;
    /// <summary>
    /// Built once in the constructor; GetData and SetData use it for Unprotect and Protect, and
    /// return an empty string if it is null.
    /// </summary>
    private Encryption encryption;

    /// <summary>
    /// Private Contructor.
    /// </summary>
    private Utility()
    {
      // Stays empty when the EncodeVal app setting is absent, and the Encryption object is then
      // built from the empty string.
      string str = string.Empty;
      if (ConfigurationManager.AppSettings["EncodeVal"] != null)
      {
        str = ConfigurationManager.AppSettings["EncodeVal"].ToString();
        str = IXVEVO.NordaVo.ManagementConsole.Security.Common.Hash(str);
      }
      encryption = new Encryption(str);
    }

    /// <summary>
    /// Returns instance of Utility
    /// </summary>
    public static Utility UtilityInstance
    {
      // Double-checked locking: the outer check skips the lock after the first build, and the
      // inner check stops a second thread that waited on the lock from building again.
      get
      {
        if (utility == null)
        {
          lock (syncRoot)
          {
            if (utility == null)
            {
              NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "Creating Utility Instance");
              utility = new Utility();
              NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "Created Utility Instance");
            }
          }
        }
        return utility;
      }
    }

    /// <summary>
    /// Checks if user is logged in to system
    /// </summary>
    /// <returns>true or false</returns>
    public bool IsUserLoggedIn()
    {
      try
      {
        NordaVoExceptionAndLogger.Log(NordavoLogCategory.APPLICATION, "Begin::Utility::isUserLoggedIn()");
        bool isuserLoggedIn = false;

        // Opens the local terminal server, and the using block disposes it even when the loop
        // throws.
        using (ITerminalServer server = new TerminalServicesManager().GetLocalServer())
        {
          server.Open();
          foreach (ITerminalServicesSession session in server.GetSessions())
          {
            // Only sessions that carry a user account count as logged in; the loop stops at the
            // first one found.
            if (session.UserAccount != null)
            {
              isuserLoggedIn = true;
              break;
            }
          }
        }
        NordaVoExceptionAndLogger.Log(NordavoLogCategory.APPLICATION, "End::Utility::isUserLoggedIn()" + isuserLoggedIn.ToString());
        return isuserLoggedIn;
      }
      catch (Exception exc)
      {
        // Every exception is passed on to the caller; this method adds no log entry for it.
        throw exc;
      }
    }

    /// <summary>
    /// returns count of user logged in.
    /// </summary>
    /// <returns></returns>
    public int UserLoggedInCount()
    {
      try
      {
        NordaVoExceptionAndLogger.Log(NordavoLogCategory.APPLICATION, "Begin::Utility::UserLoggedInCount()");
        int count = 0;

        using (ITerminalServer server = new TerminalServicesManager().GetLocalServer())
        {
          server.Open();
          foreach (ITerminalServicesSession session in server.GetSessions())
          {
            // Same test as IsUserLoggedIn, but every matching session is counted. For example,
            // sessions with accounts, none, and accounts give 2.
            if (session.UserAccount != null)
            {
              count++;
            }
          }
        }
        NordaVoExceptionAndLogger.Log(NordavoLogCategory.APPLICATION, "End::Utility::UserLoggedInCount()" + count.ToString());
        return count;
      }
      catch (Exception exc)
      {
        throw exc;
      }
    }

    /// <summary>
    /// Restart Service.
    /// <param name="serviceName">Service name.</param>
    /// </summary>
    public void RestartService(string serviceName)
    {
      ServiceController service = new ServiceController(serviceName);
      try
      {
        NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "Start::Utility::RestartService()");
        // Start is only requested after the service has reported that it is stopped.
        service.Stop();
        // WaitForStatus is called without a timeout, so this call blocks for as long as the
        // service takes to report Stopped.
        service.WaitForStatus(ServiceControllerStatus.Stopped);
        service.Start();
        NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "End::Utility::RestartService()");
      }
      catch (Exception excep)
      {
        NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "Error::Utility::RestartService()");
        // The exception goes to the shared handler with the NotifyRethrow policy and is then
        // thrown again to the caller.
        NordaVoExceptionAndLogger.HandleException(excep, NordaVoExceptionPolicy.NotifyRethrow);
        throw excep;
      }
    }

    /// <summary>
    /// Start Service.
    /// <param name="serviceName">Service name.</param>
    /// </summary>
    public void StartService(string serviceName)
    {
      ServiceController service = new ServiceController(serviceName);
      try
      {
        NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "Start::Utility::StartService()");
        // Start only sends the request and does not wait for the service to reach Running.
        service.Start();
        NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "End::Utility::StartService()");
      }
      catch (Exception excep)
      {
        NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "Error::Utility::StartService()");
        NordaVoExceptionAndLogger.HandleException(excep, NordaVoExceptionPolicy.NotifyRethrow);
        throw excep;
      }
    }

    /// <summary>
    /// Stop Service
    /// <param name="serviceName">Service name.</param>
    /// </summary>
    public void StopService(string serviceName)
    {
      ServiceController service = new ServiceController(serviceName);
      try
      {
        NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "Start::Utility::StopService()");
        // Stop only sends the request and does not wait for the service to reach Stopped.
        service.Stop();
        NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "End::Utility::StopService()");
      }
      catch (Exception excep)
      {
        NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "Error::Utility::StopService()");
        NordaVoExceptionAndLogger.HandleException(excep, NordaVoExceptionPolicy.NotifyRethrow);
        throw excep;
      }
    }

    /// <summary>
    /// Retreive Proxy credentials based on the flag Use default OS.
    /// </summary>
    /// <returns>Returns ProxyInfo object</returns>
    public ProxyInfo ProxySetting()
    {
      NordaVoExceptionAndLogger.Log(NordavoLogCategory.APPLICATION, "Begin::Utility::ProxySetting()");
      // The object is returned with its default values if the registry read fails or the Proxy
      // value is empty.
      ProxyInfo objproxy = new ProxyInfo();
      string encryptedproxydata = string.Empty;
      try
      {
        encryptedproxydata = RegistryClass.RegClassInstance.GetRegistryFieldValue("Proxy");
        if (encryptedproxydata.Length > 0)
        {
          encryptedproxydata = encryptedproxydata.Trim();
        }
      }
      catch (Exception exc)
      {
        // A registry failure is only logged, so encryptedproxydata keeps its empty value and no
        // XML is parsed.
        NordaVoExceptionAndLogger.Log(NordavoLogCategory.ERROR, "Exception::Controller:AddProxyCredentials():" + exc.Message);
      }
      if (!string.IsNullOrEmpty(encryptedproxydata))
      {
        if (!string.IsNullOrEmpty(encryptedproxydata))
        {
          // The stored value is decrypted through GetData before parsing, and CR/LF pairs are
          // removed from the decrypted text.
          encryptedproxydata = GetData(encryptedproxydata);
          encryptedproxydata = encryptedproxydata.Replace("\r\n", string.Empty);
        }
        // Parse errors here are not caught and reach the caller.
        XDocument xmldoc = XDocument.Parse(encryptedproxydata.Trim());
        // Each query gathers the text of every element with that name at any depth. Only the first
        // match is used below, and a missing element falls back to "N" or to the empty string.
        IEnumerable<string> usedefault = from p in xmldoc.Descendants("USEDEFAULT") select p.Value.ToString();
        IEnumerable<string> proxyaddress = from p in xmldoc.Descendants("ADDRESS") select p.Value.ToString();
        IEnumerable<string> proxyport = from p in xmldoc.Descendants("PORT") select p.Value.ToString();
        IEnumerable<string> credentialused = from p in xmldoc.Descendants("USECRED") select p.Value.ToString();
        IEnumerable<string> username = from p in xmldoc.Descendants("USER") select p.Value.ToString();
        IEnumerable<string> password = from p in xmldoc.Descendants("PWD") select p.Value.ToString();
        string tempStr = string.Empty;
        string tempStr1 = string.Empty;
        tempStr = usedefault.Count() > 0 ? usedefault.First().ToString() : "N";
        // The comparison is exact, so only an upper-case "Y" turns the flag on. "y" or "Yes" gives
        // false.
        objproxy.UseDefault = tempStr == "Y" ? true : false;
        objproxy.ProxyAddress = proxyaddress.Count() > 0 ? proxyaddress.First().ToString() : string.Empty;
        objproxy.ProxyPort = proxyport.Count() > 0 ? proxyport.First().ToString() : string.Empty;
        tempStr1 = credentialused.Count() > 0 ? credentialused.First().ToString() : "N";
        objproxy.UseProxyCred = tempStr1 == "Y" ? true : false;
        objproxy.UserName = username.Count() > 0 ? username.First().ToString() : string.Empty;
        // The PWD text is still encrypted at this point. It is wrapped in a SecureString, and only
        // a non-empty value is decrypted through GetData and wrapped again.
        objproxy.Password = GetSecureStringFromString(password.Count() > 0 ? password.First().ToString() : string.Empty);
        if (!string.IsNullOrEmpty(GetStringFromSecureString(objproxy.Password)))
        {
          objproxy.Password = GetSecureStringFromString(GetData(GetStringFromSecureString(objproxy.Password)));
        }
      }
      NordaVoExceptionAndLogger.Log(NordavoLogCategory.APPLICATION, "End::Utility::ProxySetting()");
      return objproxy;
    }

    /// <summary>
    ///  GetData(string input)
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public string GetData(string input)
    {
      string output = string.Empty;
      try
      {
        NordaVoExceptionAndLogger.Log(NordavoLogCategory.APPLICATION, "Begin::Utility:GetData()");
        // When no Encryption object exists, the input is not used and an empty string is returned.
        if (encryption != null)
        {
          output = encryption.Unprotect(input);
        }
        NordaVoExceptionAndLogger.Log(NordavoLogCategory.APPLICATION, "End::Utility:GetData()");
      }
      catch (Exception)
      {
        throw;
      }
      return output;
    }

    /// <summary>
    /// SetData(string input)
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public string SetData(string input)
    {
      string output = string.Empty;
      try
      {
        NordaVoExceptionAndLogger.Log(NordavoLogCategory.APPLICATION, "Begin::Utility:GetData()");
        if (encryption != null)
        {
          // The reverse of GetData: the input goes through Protect. GetData can read the result
          // back when both use this same instance's Encryption object.
          output = encryption.Protect(input);
        }
        NordaVoExceptionAndLogger.Log(NordavoLogCategory.APPLICATION, "End::Utility:GetData()");
      }
      catch (Exception)
      {
        throw;
      }
      return output;
    }

    /// <summary>
    /// Get checksum of a file.
    /// </summary>
    /// <param name="file">Full path of the file.</param>
    /// <returns>SHA512 checksum for the file.</returns>
    public string GetChecksum(string file)
    {
      try
      {
        NordaVoExceptionAndLogger.Log(NordavoLogCategory.APPLICATION, "Begin::Utility::GetChecksum()");
        string outputmsg = string.Empty;
        // The file is opened read-only and hashed as a stream. A missing or locked file throws
        // here, and the catch below logs it and throws it again.
        using (FileStream stream = File.OpenRead(file))
        {
          SHA512CryptoServiceProvider sha = new SHA512CryptoServiceProvider();
          // SHA-512 gives 64 bytes. BitConverter writes them as dash-separated upper-case hex
          // pairs, so "0A-FF-…" becomes "0AFF…", 128 characters in total.
          outputmsg = BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", string.Empty);
        }
        NordaVoExceptionAndLogger.Log(NordavoLogCategory.APPLICATION, "End::Utility::GetChecksum()");
        return outputmsg;
      }
      catch (Exception exc)
      {
        NordaVoExceptionAndLogger.Log(NordavoLogCategory.ERROR, "Exception::Utility:GetChecksum():Exception occurred while doing checksum of the file." + exc.Message);
        throw exc;
      }
    }

    /// <summary>
    /// Validate signature of the file.
    /// </summary>
    /// <param name="filePath">Full path of the file which needs to be validated.</param>
    /// <returns>True / False.</returns>
    public bool ValidateSignature(string filePath)
    {
      bool retVal = false;
      try
      {
        NordaVoExceptionAndLogger.Log(NordavoLogCategory.APPLICATION, "Begin::Utility::ValidateSignature()");
        // An empty or null path returns false without starting signtool.
        if (!string.IsNullOrEmpty(filePath))
        {
          // If the UtilityPath setting is missing, ToUpper throws. The catch below logs that and
          // rethrows it.
          string utilityPath = ConfigurationManager.AppSettings["UtilityPath"].ToUpper();
          if (!string.IsNullOrEmpty(utilityPath))
          {
            // signtool.exe is looked up under the application's base directory, inside the
            // configured UtilityPath folder.
            string utilityFullPath = System.AppDomain.CurrentDomain.BaseDirectory + utilityPath + "//" + "signtool.exe";
            // Quoting keeps paths with spaces as a single argument. For example, C:\a b.exe
            // becomes the arguments: verify /pa "C:\a b.exe".
            filePath = string.Format(@"""{0}""", filePath);
            string arguments = @"verify /pa " + filePath;
            string output = string.Empty;
            int exitCode = -1;

            using (Process process = new Process())
            {
              process.StartInfo.UseShellExecute = false;
              process.StartInfo.RedirectStandardOutput = true;
              process.StartInfo.FileName = utilityFullPath;
              process.StartInfo.Arguments = arguments;
              process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
              process.StartInfo.CreateNoWindow = true;
              process.Start();
              // Standard output is read to the end before WaitForExit, so the child cannot block
              // on a full output pipe while this process waits for it to exit.
              output = process.StandardOutput.ReadToEnd();
              process.WaitForExit();
              exitCode = process.ExitCode;
              process.Close();
            }

            NordaVoExceptionAndLogger.Log(NordavoLogCategory.APPLICATION, "Utility:ValidateSignature():output :" + output);
            // Success needs a zero exit code from signtool and a case-insensitive "success" in
            // its standard output.
            if (exitCode == 0 && !string.IsNullOrEmpty(output) && output.ToLower().Contains("success"))
            {
              retVal = true;
            }
          }
        }
        NordaVoExceptionAndLogger.Log(NordavoLogCategory.APPLICATION, "End::Utility:ValidateSignature()");
        return retVal;
      }
      catch
      {
        NordaVoExceptionAndLogger.Log(NordavoLogCategory.APPLICATION, "Exception::InterpreterUtility:ValidateSignature()");
        throw;
      }
    }

    /// <summary>
    /// Copy files from one location to other.
    /// </summary>
    /// <param name="source">Source of the file.</param>
    /// <param name="destination">Destination of the file.</param>
    public void CopyFile(string source, string destination)
    {
      try
      {
        NordaVoExceptionAndLogger.Log(NordavoLogCategory.APPLICATION, "Begin::Utility::CopyFile()");
        // A missing source is skipped without an error. The destination is deleted first because
        // File.Copy without the overwrite flag throws when the target already exists.
        if (File.Exists(source))
        {
          if (File.Exists(destination))
          {
            File.Delete(destination);
          }
          File.Copy(source, destination);
        }
        NordaVoExceptionAndLogger.Log(NordavoLogCategory.APPLICATION, "End::Utility::CopyFile()");
      }
      catch (Exception exc)
      {
        NordaVoExceptionAndLogger.Log(NordavoLogCategory.ERROR, "Exception::Utility:CopyFile():Exception occurred while copying file." + exc.Message);
        throw;
      }
    }

    /// <summary>
    /// Removes the old files.
    /// </summary>
    /// <param name="rootDirPath">The root dir path.</param>
    /// <param name="lastModifiedDate">The last modified date.</param>
    /// <param name="fileExtensions">The file extensions.</param>
    /// <returns>No of files.</returns>
    public int RemoveOldFiles(string[] rootDirPath, DateTime lastModifiedDate, string[] fileExtensions)
    {
      // Counts only the files actually deleted, across all roots. It is returned even when a
      // failure ends the work early.
      int noOfFiles = 0;
      List<string> filePaths = new List<string>();
      try
      {
        NordaVoExceptionAndLogger.Log(NordavoLogCategory.APPLICATION, "Begin::Utility::RemoveOldFiles()");
        // A null or empty list of roots returns 0 after logging.
        if (rootDirPath != null && rootDirPath.Count() > 0)
        {
          for (int i = 0; i < rootDirPath.Count(); i++)
          {
            // The match list is cleared for each root, so every root is scanned and cleaned on its
            // own. Only files directly in the root are read, not those in subfolders.
            filePaths.Clear();
            List<string> allFiles = Directory.GetFiles(rootDirPath[i]).ToList<string>();
            for (int j = 0; j < allFiles.Count; j++)
            {
              for (int k = 0; k < fileExtensions.Length; k++)
              {
                string filePath = allFiles[j];
                // An extension matches if its text appears anywhere in the file name. The break
                // keeps a file from being added twice when several extensions match.
                if (Path.GetFileName(filePath).Contains(fileExtensions[k]))
                {
                  filePaths.Add(filePath);
                  break;
                }
              }
            }
            // Deletes each matched file whose last write time is on or before lastModifiedDate. A
            // file written exactly at that time is removed too.
            foreach (string filepath in filePaths)
            {
              // A failure on one file is logged and the loop goes on to the next file.
              try
              {
                if (File.GetLastWriteTime(filepath) <= lastModifiedDate)
                {
                  File.Delete(filepath);
                  NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "Utility::RemoveOldFiles:Deleted File:");
                  noOfFiles++;
                }
              }
              catch (Exception exc)
              {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ERROR, "Exception::Utility::RemoveOldFiles():Exception occurred in processing filePath." + exc.Message);
              }
            }
          }
        }

        NordaVoExceptionAndLogger.Log(NordavoLogCategory.APPLICATION, "End::Utility::RemoveOldFiles()");
      }
      catch (Exception exc)
      {
        // A failure outside the per-file block, such as a missing root directory or a null
        // fileExtensions array, is only logged. It stops the remaining roots, and the count
        // reached so far is returned.
        NordaVoExceptionAndLogger.Log(NordavoLogCategory.ERROR, "Exception::Utility::RemoveOldFiles():" + exc.Message);
      }
      return noOfFiles;
    }

    /// <summary>
    /// To Change a String to SecureString
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public static SecureString GetSecureStringFromString(string input)
    {
      // A null input throws when its Length is read. An empty input gives an empty read-only
      // SecureString.
      SecureString secure = new SecureString();
      string temp = input;
      for (int i = 0; i < temp.Length; i++)
      {
        char c = temp[i];
        secure.AppendChar(c);
      }
      // After MakeReadOnly, any further AppendChar or change to this instance throws. Callers that
      // need a different value must build a new SecureString, as ProxySetting does.
      secure.MakeReadOnly();
      return secure;
    }

    /// <summary>
    /// To Change a SecureString to String
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public static string GetStringFromSecureString(SecureString input)
    {
      // NetworkCredential's Password property turns the secure contents back into an ordinary
      // managed string. ProxySetting uses this to check for emptiness and to decrypt.
      return new System.Net.NetworkCredential(string.Empty, input).Password;
    }
  }

  /// <summary>
  /// File detail object.
  /// </summary>
  public class FileDetail
  {
    /// <summary>
    /// Default Constructor.
    /// </summary>
    public FileDetail()
    {
      // Every string property starts out empty rather than null, and CompletedStatus starts out
      // false.
      LocalName = string.Empty;
      RemoteName = string.Empty;
      CompletedStatus = false;
      ProgressStatus = string.Empty;
    }

    /// <summary>
    /// Gets or sets the file path where the file should be downloaded.
    /// </summary>
    public string LocalName { get; set; }

    /// <summary>
    /// Gets or sets the FTP path from where the file needs to be downloaded.
    /// </summary>
    public string RemoteName { get; set; }

    /// <summary>
    /// Gets or sets the file download completed status.
    /// </summary>
    public bool CompletedStatus { get; set; }

    /// <summary>
    /// Gets or sets the progress status of the file.
    /// </summary>
    public string ProgressStatus { get; set; }
  }
}
