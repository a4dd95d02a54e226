/*
 * Turns a text log file into a single-line XML string tagged with this instance's registration
 * key, but only when the registry marks the instance as registered. The one method checks the
 * registry flag, reads every line of the file, wraps each line in its own element and serializes
 * the whole document. Each failure path is logged and yields an empty string rather than an
 * exception.
 */
using System;
using System.Xml.Linq;
using System.Configuration;
using System.IO;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.ConfigManager;

namespace IXVEVO.NordaVo.ManagementConsole.ClientServiceInterface
{
    public sealed class LogProcessor
    {
        /// <summary>
        /// Returns a Root element carrying RegistrationKey and FileNamewithFullPath attributes,
        /// with one L child per file line in file order; an empty file yields Root with no
        /// children.
        /// </summary>
        public string GetNordavoInstallationLog(string filenamewithFullPath)
        {
            string strResult = string.Empty;
            string strRegistrationKey = string.Empty;
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::LogProcessor:GetNordavoInstallationLog");
                // Trimming tolerates padding around the stored flag; any other value, such as y or
                // N, skips the file and the method returns an empty string.
                if (RegistryClass.RegClassInstance.GetRegistryFieldValue("Registered").Trim() == "Y")
                {
                    strRegistrationKey = IXVEVO.NordaVo.ManagementConsole.Client.ConfigManager.ConfigurationManager.ConfigurationManagerInstance.RegistrationKey;
                    if (File.Exists(filenamewithFullPath))
                    {
                        string[] fileLines = File.ReadAllLines(filenamewithFullPath);
                        XDocument xdInstallationLog = new XDocument();
                        XElement xeRoot = new XElement("Root", new XAttribute("RegistrationKey", strRegistrationKey), new XAttribute("FileNamewithFullPath", filenamewithFullPath));
                        xdInstallationLog.Add(xeRoot);
                        XElement xeLeaf = null;
                        string strsingleline = string.Empty;
                        foreach (string strline in fileLines)
                        {
                            // Drops every character above U+007F, so a line reading Café becomes
                            // Caf; an empty line still produces an empty L element.
                            strsingleline = System.Text.RegularExpressions.Regex.Replace(strline, @"[^\u0000-\u007F]", string.Empty);
                            xeLeaf = new XElement("L", strsingleline);
                            xeRoot.Add(xeLeaf);
                            xeLeaf = null;
                        }

                        // Assign the formated Actual Response
                        if (xdInstallationLog != null)
                        {
                            // Removes the CRLF breaks from the indented serialization so the
                            // result is one line; the indentation spaces between elements remain.
                            strResult = xdInstallationLog.ToString().Replace("\r\n", string.Empty);
                        }
                        else
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Error::LogProcessor:GetNordavoInstallationLog:XML not found");
                        }
                    }
                    else
                    {
                        NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Error::LogProcessor:GetNordavoInstallationLog:file or path not found");
                    }
                }
                else
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Error::LogProcessor:GetNordavoInstallationLog:Instance is not registered.");
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::LogProcessor:GetNordavoInstallationLog");
            }
            catch (Exception exp)
            {
                // Exceptions from any step are caught here, so callers get a string instead of an
                // exception; only the exception's message text is logged.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::LogProcessor:GetNordavoInstallationLog:Exception occurred while Reading log file:" + exp.Message);
            }
            return strResult;
        }
    }
}
