/*
 * Keeps an in-memory list of per-version download and install records, plus two overall statuses,
 * and mirrors them in an XML status file under the application base directory.
 * CreateVersionStatusXml builds the whole document from the list. The Update methods patch single
 * nodes or root attributes of that same in-memory document and save it again, and
 * LoadVersionStatusXml rebuilds the list and statuses from the file. The query methods walk the
 * list in order and return the first record that matches a status rule, so list order decides
 * which version is handled next. Each public method takes one static lock, shared by all
 * instances, around its work. The Update methods need a document that was already created or
 * loaded, because they patch it rather than rebuild it.
 */
namespace IXVEVO.NordaVo.ManagementConsole.Client.ConfigManager
{
    using IXVEVO.NordaVo.ManagementConsole.Client.Common;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Xml.Linq;
    using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;

    /// <summary>
    /// Holds the status state for one update cycle. The lock object is static, so separate
    /// instances also exclude one another, while each instance keeps its own document. The file
    /// path is BaseDirectory, then the ConfigFilePath setting in upper case, then the file name,
    /// which starts with a backslash. For a setting of config that gives BaseDirectory, then
    /// CONFIG, then \NordaVoVersionStatus.xml. If the setting is absent, the null-conditional gives
    /// null, which concatenates as empty, so the file sits directly under the base directory.
    /// </summary>
    public class NordaVoVersionDetail
    {
        /// <summary>
        /// Name of the Version Xml file
        /// </summary>
        private const string VERSIONXMLNAME = "\\NordaVoVersionStatus.xml";

        /// <summary>
        ///  XDoc for the version status
        /// </summary>
        private XDocument xdocNordaVoVersion;

        /// <summary>
        /// Lock object used to synchronise access across threads
        /// </summary>
        private static object syncRootLockInstance = new object();

        /// <summary>
        /// Directory Path in which the xml is stored
        /// </summary>
        private static string xmlFileDirectory = (AppDomain.CurrentDomain.BaseDirectory + System.Configuration.ConfigurationManager.AppSettings["ConfigFilePath"]?.ToUpper());

        /// <summary>
        /// Absolute file path for the version xml file
        /// </summary>
        private string xmlFilePath = xmlFileDirectory + VERSIONXMLNAME;

        /// <summary>
        /// Constructor to initialise the properties
        /// </summary>
        public NordaVoVersionDetail()
        {
            // Both overall statuses start as NotStarted and the list starts empty. If
            // CreateVersionStatusXml runs before any record is added, it writes a root with two
            // NotStarted attributes and no version nodes.
            this.OverallDownloadStatus = VersionExecutionStatus.NotStarted;
            this.OverallExecutionStatus = VersionExecutionStatus.NotStarted;
            this.VersionInfoList = new List<VersionInfo>();
        }

        /// <summary>
        /// Gets or sets the VersionInfo list
        /// Each version has its own VersionInfo,which is used to hold the detail for that version
        /// </summary>
        public List<VersionInfo> VersionInfoList { get; set; }

        /// <summary>
        /// Gets or sets the overall download status
        /// </summary>
        public VersionExecutionStatus OverallDownloadStatus { get; set; }

        /// <summary>
        ///  Gets or sets the overall execution(Install) status
        /// </summary>
        public VersionExecutionStatus OverallExecutionStatus { get; set; }

        /// <summary>
        /// Creates the version status xml using the VersionInfo list
        /// </summary>
        public void CreateVersionStatusXml()
        {
            // Rebuilds the whole document from VersionInfoList and the two overall statuses, then
            // writes it over the status file. UpdateVersionStatusXml later finds nodes in this
            // document by their VersionNumber text, so this method or LoadVersionStatusXml has to
            // run before any update.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::NordaVoVersionDetail:CreateVersionStatusXml()");
                // The lock is taken after the Begin log entry and released in finally, so it
                // covers the rebuild and the file write. Because the lock object is static,
                // another instance that is creating, loading or updating at the same time waits
                // here.
                Monitor.Enter(syncRootLockInstance);

                if (this.xdocNordaVoVersion == null)
                {
                    this.xdocNordaVoVersion = new XDocument();
                }

                // An XDocument accepts only one root element, so the old content has to be removed
                // before the new root is added further down. Without this, reusing the same
                // document would make that final Add throw on the second call.
                this.xdocNordaVoVersion.RemoveNodes();

                this.xdocNordaVoVersion.Declaration = new XDeclaration("1.0", "utf-8", "yes");
                this.xdocNordaVoVersion.AddAnnotation(new XComment("NordaVo Version Status Xml"));

                // The root holds both overall statuses as enum names. LoadVersionStatusXml and the
                // two overall-status update methods read and rewrite them by these attribute
                // names.
                XElement versionRootnode = new XElement("NordaVoVersions",
                            new XAttribute("OverallInstallationStatus", this.OverallExecutionStatus.ToString()),
                            new XAttribute("OverallDownloadStatus", this.OverallDownloadStatus.ToString()));

                foreach (VersionInfo versionInfo in this.VersionInfoList)
                {
                    // Only the first FileDetail of a record is written, so a record with several
                    // files keeps just its first remote and local names in the file. A record that
                    // is null, has no file list, or has a null first entry is left out and logged,
                    // and the loop goes on with the remaining records.
                    if (versionInfo != null && versionInfo.FileDetailList != null && versionInfo.FileDetailList.Count > 0 && versionInfo.FileDetailList[0] != null)
                    {
                        // VersionName is always written as the fixed text Auto Updates, whatever
                        // the record holds, and loading reads that text back into VersionName.
                        // LoadVersionStatusXml requires every element name used here, so renaming
                        // one here without changing the load makes loading throw.
                        versionRootnode.Add(new XElement("NordaVoVersion",
                                            new XAttribute("InstallationStatus", versionInfo.ExecutionStatus.ToString()),
                                            new XAttribute("DownloadStatus", versionInfo.DownloadStatus.ToString()),
                                            new XElement("VersionSequenceNo", versionInfo.VersionSequenceNumber.ToString()),
                                            new XElement("VersionNumber", versionInfo.VersionNumber),
                                            new XElement("VersionName", "Auto Updates"),
                                            new XElement("DownloadUrl", versionInfo.FileDetailList[0].RemoteName),
                                            new XElement("LocalFilePath", versionInfo.FileDetailList[0].LocalName),
                                            new XElement("FileChecksum", versionInfo.Checksum),
                                            new XElement("DownloadRetryCount", versionInfo.DownloadRetryCount.ToString()),
                                            new XElement("DownloadError", versionInfo.DownloadErrorInfo),
                                            new XElement("InstallationError", versionInfo.ExecutionErrorInfo),
                                            new XElement("InstallTimeout", versionInfo.InstallTimeout)));
                    }
                    else
                    {
                        // A skipped record stays in VersionInfoList, so the query methods can
                        // still return it even though it has no node. A later
                        // UpdateVersionStatusXml for that version finds no node and only saves the
                        // document again.
                        NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Error::NordaVoVersionDetail:CreateVersionStatusXml():versionInfo object is Null or versionInfo.FileDetailList is empty so unable to create VersionStatus xml file");
                    }
                }

                this.xdocNordaVoVersion.Add(versionRootnode);
                // When the directory is missing, the document is still rebuilt in memory, so later
                // updates can patch it, but nothing reaches disk. No exception is raised; only an
                // error entry is logged.
                if (Directory.Exists(xmlFileDirectory))
                {
                    // Save overwrites any existing file at the path with the complete new
                    // document.
                    this.xdocNordaVoVersion.Save(xmlFilePath);
                }
                else
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Exception::NordaVoVersionDetail:CreateVersionStatusXml():Error - Unable to save the xml in the xml path, as directory doesn't exists");
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::NordaVoVersionDetail:CreateVersionStatusXml()");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Exception::NordaVoVersionDetail:CreateVersionStatusXml():Exception occurred while creating version xml file");
                // Every failure, including an IO error from Save, is logged and then rethrown
                // unchanged, and the finally block still releases the lock.
                throw;
            }
            finally
            {
                Monitor.Exit(syncRootLockInstance);
            }
        }

        /// <summary>
        /// Gets the version info for the version number
        /// </summary>
        /// <param name="versionNumber">version number for which versino info is needed</param>
        /// <returns> Version info of the requested version number</returns>
        public VersionInfo GetVersionInfoByNumber(string versionNumber)
        {
            // Returns the first record, in list order, whose VersionNumber equals the argument
            // under an ordinal, case-sensitive string comparison, or null when none matches. If
            // several records share a number, only the first is ever returned.
            VersionInfo versionInformation = null;
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::NordaVoVersionDetail:GetVersionByNumber()");
                Monitor.Enter(syncRootLockInstance);

                versionInformation = this.VersionInfoList.Find(ver => ver.VersionNumber == versionNumber);

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::NordaVoVersionDetail:GetVersionByNumber()");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Exception::NordaVoVersionDetail:GetVersionByNumber():Exception occurred while getting version info by version number");
                throw;
            }
            finally
            {
                Monitor.Exit(syncRootLockInstance);
            }

            return versionInformation;
        }

        /// <summary>
        /// Updates the version status xml node for the specified version number if found
        /// </summary>
        /// <param name="versionNumber">version number of the version for which xml node need to be updated</param>
        /// <param name="updateDownloadStatusOnly">bool value, if true it will update only download status and not installation status</param>
        public void UpdateVersionStatusXml(string versionNumber, bool updateDownloadStatusOnly = false)
        {
            // Patches one existing NordaVoVersion node from the matching in-memory record and
            // saves the document. GetVersionInfoByNumber takes and releases the lock on its own,
            // and this method takes the lock only after that lookup. If no record matches, nothing
            // is changed and nothing is saved.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::NordaVoVersionDetail:UpdateVersionStatusXml()");
                VersionInfo versionInfo = this.GetVersionInfoByNumber(versionNumber);
                Monitor.Enter(syncRootLockInstance);
                if (versionInfo != null)
                {
                    // The document must already exist from CreateVersionStatusXml or
                    // LoadVersionStatusXml; if it is still null, the call throws and the exception
                    // is rethrown. The node is matched on its VersionNumber text, first match
                    // only. A record added to the list after the document was built has no node
                    // and is left unpatched.
                    var versionNode = this.xdocNordaVoVersion.Descendants("NordaVoVersion").Where(item => item.Element("VersionNumber").Value == versionNumber).FirstOrDefault();
                    if (versionNode != null)
                    {
                        // InstallationStatus is written on every call, whether or not
                        // updateDownloadStatusOnly is set; the flag only adds the download fields
                        // below.
                        versionNode.Attribute("InstallationStatus").Value = versionInfo.ExecutionStatus.ToString();
                        // The install error text is written only when the status is Error. For any
                        // other status, the earlier error text stays in the node unchanged.
                        if (versionInfo.ExecutionStatus == VersionExecutionStatus.Error)
                        {
                            versionNode.Element("InstallationError").Value = versionInfo.ExecutionErrorInfo.ToString();
                        }

                        // With the flag set, DownloadStatus is always copied. The download error
                        // and retry count are written only for Error, so a later successful
                        // download leaves the last failure's text and count in place.
                        if (updateDownloadStatusOnly)
                        {
                            versionNode.Attribute("DownloadStatus").Value = versionInfo.DownloadStatus.ToString();
                            if (versionInfo.DownloadStatus == VersionExecutionStatus.Error)
                            {
                                versionNode.Element("DownloadError").Value = versionInfo.DownloadErrorInfo.ToString();
                                versionNode.Element("DownloadRetryCount").Value = versionInfo.DownloadRetryCount.ToString();
                            }

                            // LocalFilePath is replaced only when the first file entry has a
                            // non-empty local name; an empty name keeps the path already in the
                            // node. A missing or null first entry is only logged, and the rest of
                            // the update, including the save, still goes ahead.
                            if (versionInfo.FileDetailList != null && versionInfo.FileDetailList.Count > 0)
                            {
                                if (versionInfo.FileDetailList[0] != null)
                                {
                                    if (!string.IsNullOrEmpty(versionInfo.FileDetailList[0].LocalName))
                                    {
                                        versionNode.Element("LocalFilePath").Value = versionInfo.FileDetailList[0].LocalName;
                                    }
                                }
                                else
                                {
                                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"NordaVoVersionDetail:UpdateVersionStatusXml():VersinoInfo.FileDetailList[0] is null, unable to update the file local path");
                                }
                            }
                            else
                            {
                                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"NordaVoVersionDetail:UpdateVersionStatusXml():VersinoInfo.FileDetailList is empty, unable to update the file local path");
                            }
                        }
                    }

                    // The save runs whenever a record was found, even if no node matched, so in
                    // that case the unchanged document is simply written again.
                    if (Directory.Exists(xmlFileDirectory))
                    {
                        this.xdocNordaVoVersion.Save(xmlFilePath);
                    }
                    else
                    {
                        NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"NordaVoVersionDetail:CreateVersionStatusXml():Error - Unable to save the xml in the xml path, as directory doesn't exists");
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::NordaVoVersionDetail:UpdateVersionStatusXml()");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Exception::NordaVoVersionDetail:UpdateVersionStatusXml():Exception occurred while updating version status xml");
                throw;
            }
            finally
            {
                Monitor.Exit(syncRootLockInstance);
            }
        }

        /// <summary>
        /// Sets OverallDownloadStatus to Done once every record's download has finished, counting
        /// Error as finished. It then writes that value into the root attribute and saves. It only
        /// ever moves the status to Done; while any download is still pending nothing changes. For
        /// example, downloads Done and Error give Done, while Done and InProgress leave the status
        /// as it was.
        /// </summary>
        public void UpdateOverallDownloadStatusAndXML()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::NordaVoVersionDetail:UpdateOverallStatusAndXML()");
                Monitor.Enter(syncRootLockInstance);
                // An empty or null list leaves the status untouched, rather than treating zero
                // records as all finished.
                if (this.VersionInfoList != null && this.VersionInfoList.Count > 0)
                {
                    // Starts true and is cleared by the first unfinished download, which also ends
                    // the loop. A null record clears it too, but the loop keeps going, so the
                    // later records are still checked and any other nulls are logged.
                    bool tempOverallDownloadStatus = true;
                    foreach (VersionInfo versinoInfo in this.VersionInfoList)
                    {
                        if (versinoInfo != null)
                        {
                            if (versinoInfo.DownloadStatus == VersionExecutionStatus.Done || versinoInfo.DownloadStatus == VersionExecutionStatus.Error)
                            {
                                continue;
                            }
                            else
                            {
                                tempOverallDownloadStatus = false;
                                break;
                            }
                        }
                        else
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"NordaVoVersionDetail:UpdateOverallExecutionStatusAndXML():Null value :versInfo, unable to update overall download status");
                            tempOverallDownloadStatus = false;
                        }
                    }

                    if (tempOverallDownloadStatus)
                    {
                        this.OverallDownloadStatus = VersionExecutionStatus.Done;
                        // The root is looked up in the in-memory document, which must already
                        // exist. If no root is found, OverallDownloadStatus is changed in memory
                        // only and nothing is saved.
                        var node = this.xdocNordaVoVersion.Descendants("NordaVoVersions").Select(item => item).FirstOrDefault();
                        if (node != null)
                        {
                            node.Attribute("OverallDownloadStatus").Value = this.OverallDownloadStatus.ToString();
                            if (Directory.Exists(xmlFileDirectory))
                            {
                                this.xdocNordaVoVersion.Save(xmlFilePath);
                            }
                            else
                            {
                                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"NordaVoVersionDetail:CreateVersionStatusXml():Error - Unable to save the xml in the xml path, as directory doesn't exists");
                            }
                        }
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::NordaVoVersionDetail:UpdateOverallStatusAndXML()");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Exception::NordaVoVersionDetail:UpdateOverallStatusAndXML():Exception occurred while updating overall version status");
                throw;
            }
            finally
            {
                Monitor.Exit(syncRootLockInstance);
            }
        }

        /// <summary>
        /// Works the same way as UpdateOverallDownloadStatusAndXML, but only Done counts here. A
        /// single install that is Error, NotStarted or InProgress keeps OverallExecutionStatus
        /// unchanged, so a failed install never produces Done overall. For example, installs Done
        /// and Done give Done, while Done and Error leave it as it was.
        /// </summary>
        public void UpdateOverallExecutionStatusAndXML()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::NordaVoVersionDetail:UpdateOverallExecutionStatusAndXML()");
                Monitor.Enter(syncRootLockInstance);
                if (this.VersionInfoList != null && this.VersionInfoList.Count > 0)
                {
                    bool tempInstallStatus = true;
                    foreach (VersionInfo versinoInfo in this.VersionInfoList)
                    {
                        if (versinoInfo != null)
                        {
                            if (versinoInfo.ExecutionStatus == VersionExecutionStatus.Done)
                            {
                                continue;
                            }
                            else
                            {
                                tempInstallStatus = false;
                                break;
                            }
                        }
                        else
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"NordaVoVersionDetail:UpdateOverallExecutionStatusAndXML():Null value :versInfo");
                            tempInstallStatus = false;
                        }
                    }

                    if (tempInstallStatus)
                    {
                        this.OverallExecutionStatus = VersionExecutionStatus.Done;
                        // On success the root's OverallInstallationStatus attribute gets the new
                        // value. As in the download method, the status changes in memory even when
                        // no root is found and no save takes place.
                        var node = this.xdocNordaVoVersion.Descendants("NordaVoVersions").Select(item => item).FirstOrDefault();
                        if (node != null)
                        {
                            node.Attribute("OverallInstallationStatus").Value = this.OverallExecutionStatus.ToString();
                            if (Directory.Exists(xmlFileDirectory))
                            {
                                this.xdocNordaVoVersion.Save(xmlFilePath);
                            }
                            else
                            {
                                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"NordaVoVersionDetail:CreateVersionStatusXml():Error - Unable to save the xml in the xml path, as directory doesn't exists");
                            }
                        }
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::NordaVoVersionDetail:UpdateOverallExecutionStatusAndXML()");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Exception::NordaVoVersionDetail:UpdateOverallExecutionStatusAndXML():Exception occurred while updating overall version status");
                throw;
            }
            finally
            {
                Monitor.Exit(syncRootLockInstance);
            }
        }

        /// <summary>
        /// Reports whether any record's install is InProgress, stopping at the first one found.
        /// Null records are logged and skipped, and an empty or null list gives false.
        /// </summary>
        public bool IsExecutionInProgress()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::NordaVoVersionDetail:IsExecutionInProgress()");
                Monitor.Enter(syncRootLockInstance);
                if (this.VersionInfoList != null && this.VersionInfoList.Count > 0)
                {
                    foreach (VersionInfo versinoInfo in this.VersionInfoList)
                    {
                        if (versinoInfo != null)
                        {
                            if (versinoInfo.ExecutionStatus == VersionExecutionStatus.InProgress)
                            {
                                // Returning from inside try still runs the finally block, so the
                                // lock is released. The End log entry is written only on the false
                                // path.
                                return true;
                            }
                        }
                        else
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"NordaVoVersionDetail:IsExecutionInProgress():Null value :versInfo");
                        }
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::NordaVoVersionDetail:IsExecutionInProgress()");
                return false;
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Exception::NordaVoVersionDetail:IsExecutionInProgress():Exception occurred while checking for in progress execution status");
                throw;
            }
            finally
            {
                Monitor.Exit(syncRootLockInstance);
            }
        }

        /// <summary>
        /// Loads the Version status xml , if version xml file file exist else not do anything
        /// </summary>
        public void LoadVersionStatusXml()
        {
            // Replaces the in-memory document, both overall statuses and the whole record list
            // with what the file holds. When the file is absent, nothing changes: the list, the
            // statuses and the document keep their current values, and the document may still be
            // null.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::NordaVoVersionDetail::ReadXMLandWriteInVersionDetail()");
                Monitor.Enter(syncRootLockInstance);
                if (File.Exists(xmlFilePath))
                {
                    // The loaded document becomes the one that later Update methods patch, so
                    // loading and then updating keeps the file's existing nodes instead of
                    // rebuilding them.
                    this.xdocNordaVoVersion = XDocument.Load(xmlFilePath);
                    // Only the first root's attribute is used. A root without
                    // OverallDownloadStatus makes Attribute return null, so reading Value throws,
                    // and the exception is logged and rethrown.
                    List<string> downLoadStatusList = (from downLoadStatus in this.xdocNordaVoVersion.Descendants("NordaVoVersions")
                                                       select downLoadStatus.Attribute("OverallDownloadStatus").Value).ToList();

                    // Only the first NordaVoVersions element is used. A file with no root of that
                    // name makes the index fail, and the exception is rethrown to the caller.
                    this.OverallDownloadStatus = this.ConvertVersionStatusStringToEnum(downLoadStatusList[0].ToString());

                    List<string> installLoadStatusList = (from InstallLoadStatus in this.xdocNordaVoVersion.Descendants("NordaVoVersions")
                                                          select InstallLoadStatus.Attribute("OverallInstallationStatus").Value).ToList();

                    // Status text is matched exactly against the enum names; unknown text becomes
                    // NotStarted rather than raising an error.
                    this.OverallExecutionStatus = this.ConvertVersionStatusStringToEnum(installLoadStatusList[0].ToString());

                    // The property has a public setter and may hold null, so a new list is created
                    // before the clear and refill.
                    if (this.VersionInfoList == null)
                    {
                        this.VersionInfoList = new List<VersionInfo>();
                    }

                    if (this.VersionInfoList != null)
                    {
                        // Existing records are dropped before reading, so the list ends up holding
                        // only what the file describes, in document order.
                        this.VersionInfoList.Clear();
                        // Every element read here must be present in each NordaVoVersion node. A
                        // missing element or attribute throws, and the load stops partway with the
                        // list only partly refilled.
                        var versionList = (from versionToInstall in this.xdocNordaVoVersion.Descendants("NordaVoVersion")
                                           select new
                                           {
                                               InstallationStatus = versionToInstall.Attribute("InstallationStatus").Value,
                                               DownloadStatus = versionToInstall.Attribute("DownloadStatus").Value,
                                               VersionSequenceNo = versionToInstall.Element("VersionSequenceNo").Value,
                                               VersionNumber = versionToInstall.Element("VersionNumber").Value,
                                               VersionName = versionToInstall.Element("VersionName").Value,
                                               LocalPath = versionToInstall.Element("LocalFilePath").Value,
                                               Checksum = versionToInstall.Element("FileChecksum").Value,
                                               RemotePath = versionToInstall.Element("DownloadUrl").Value,
                                               DownloadError = versionToInstall.Element("DownloadError").Value,
                                               ExecutionError = versionToInstall.Element("InstallationError").Value,
                                               DownloadRetryCount = versionToInstall.Element("DownloadRetryCount").Value,
                                               InstallTimeout = versionToInstall.Element("InstallTimeout").Value
                                           }).ToList();

                        // ToList evaluates the whole projection above before this loop starts. A
                        // missing element therefore throws before any record is added, leaving the
                        // list cleared and empty while the document and both overall statuses have
                        // already been replaced.
                        if (versionList.Count() > 0)
                        {
                            for (int count = 0; count < versionList.Count(); count++)
                            {
                                var version = versionList[count];
                                if (version != null)
                                {
                                    int seqNo = 0;
                                    VersionInfo info = new VersionInfo();
                                    info.VersionName = version.VersionName.ToString().Trim();
                                    info.VersionNumber = version.VersionNumber.ToString().Trim();
                                    // A sequence number that does not parse leaves seqNo at 0. For
                                    // example, the text abc or an empty element gives
                                    // VersionSequenceNumber 0.
                                    int.TryParse(version.VersionSequenceNo, out seqNo);
                                    info.VersionSequenceNumber = seqNo;
                                    // Error text is trimmed and mapped by
                                    // ConvertVersionErrorStringToEnum, and unknown text becomes
                                    // None. Empty text skips the assignment, so the record keeps
                                    // its default error value.
                                    if (!string.IsNullOrEmpty(version.DownloadError))
                                    {
                                        info.DownloadErrorInfo = this.ConvertVersionErrorStringToEnum(version.DownloadError.ToString().Trim());
                                    }

                                    if (!string.IsNullOrEmpty(version.ExecutionError))
                                    {
                                        info.ExecutionErrorInfo = this.ConvertVersionErrorStringToEnum(version.ExecutionError.ToString().Trim());
                                    }

                                    // seqNo is reused for the retry count and parsed the same way,
                                    // so a count that does not parse becomes 0.
                                    seqNo = 0;
                                    int.TryParse(version.DownloadRetryCount, out seqNo);
                                    info.DownloadRetryCount = seqNo;
                                    // Status text is passed without trimming, so it has to match
                                    // an enum name exactly; text with surrounding whitespace
                                    // becomes NotStarted.
                                    info.DownloadStatus = this.ConvertVersionStatusStringToEnum(version.DownloadStatus);
                                    info.ExecutionStatus = this.ConvertVersionStatusStringToEnum(version.InstallationStatus);
                                    info.Checksum = version.Checksum;
                                    // An empty InstallTimeout element leaves the record's default
                                    // timeout in place instead of setting an empty string.
                                    if (!string.IsNullOrEmpty(version.InstallTimeout))
                                    {
                                        info.InstallTimeout = version.InstallTimeout.ToString().Trim();
                                    }

                                    // Each loaded record gets exactly one FileDetail, matching
                                    // CreateVersionStatusXml, which writes only the first entry. A
                                    // save followed by a load therefore keeps one remote name and
                                    // one local name per version.
                                    info.FileDetailList = new List<FileDetail>() { new FileDetail() { RemoteName = version.RemotePath, LocalName = version.LocalPath } };
                                    this.VersionInfoList.Add(info);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A missing file is not treated as an error; it is logged only as general
                    // information.
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, $"NordaVoVersionDetail::LoadVersionStatusXml()::File does not exist");
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::NordaVoVersionDetail::LoadVersionStatusXml()");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Exception::NordaVoVersionDetail:LoadVersionStatusXml():Exception occurred while loading version status xml");
                throw;
            }
            finally
            {
                Monitor.Exit(syncRootLockInstance);
            }
        }

        /// <summary>
        /// Method to check whether any download in progress
        /// </summary>
        /// <returns>True if any in -progress found , false in other case</returns>
        public bool IsDownloadInProgress()
        {
            // Works the same way as IsExecutionInProgress but checks DownloadStatus. It returns
            // true at the first InProgress download, and false for an empty or null list or when
            // no download is in progress.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::NordaVoVersionDetail:IsDownloadInProgress()");
                Monitor.Enter(syncRootLockInstance);
                if (this.VersionInfoList != null && this.VersionInfoList.Count > 0)
                {
                    foreach (VersionInfo versinoInfo in this.VersionInfoList)
                    {
                        if (versinoInfo != null)
                        {
                            if (versinoInfo.DownloadStatus == VersionExecutionStatus.InProgress)
                            {
                                return true;
                            }
                        }
                        else
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"NordaVoVersionDetail:IsDownloadInProgress():Null value :versInfo");
                        }
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::NordaVoVersionDetail:IsDownloadInProgress()");
                return false;
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Exception::NordaVoVersionDetail:IsDownloadInProgress():Exception occurred while checking for in progress download status");
                throw;
            }
            finally
            {
                Monitor.Exit(syncRootLockInstance);
            }
        }

        /// <summary>
        /// Gets the version which is execution in progress or waiting to execute
        /// </summary>
        /// <returns>Version Info for version</returns>
        public VersionInfo GetExecutionPendingOrInProgressVersion()
        {
            // Returns the first record, in list order, whose download is Done and whose install is
            // anything other than Done, including NotStarted, InProgress and Error; returns null
            // when none qualifies. Unlike GetDownloadExecutionVersionStatus, it does not stop at a
            // failed install, so a record whose install is Error is returned.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::NordaVoVersionDetail:GetExecutionPendingOrInProgressVersion()");
                Monitor.Enter(syncRootLockInstance);
                if (this.VersionInfoList != null && this.VersionInfoList.Count > 0)
                {
                    foreach (VersionInfo versinoInfo in this.VersionInfoList)
                    {
                        if (versinoInfo != null)
                        {
                            if (versinoInfo.DownloadStatus == VersionExecutionStatus.Done && versinoInfo.ExecutionStatus != VersionExecutionStatus.Done)
                            {
                                return versinoInfo;
                            }
                        }
                        else
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"NordaVoVersionDetail:GetExecutionPendingOrInProgressVersion():Null value :versInfo");
                        }
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::NordaVoVersionDetail:GetExecutionPendingOrInProgressVersion()");
                return null;
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Exception::NordaVoVersionDetail:GetExecutionPendingOrInProgressVersion():Exception occurred while getting version which is execution in-progress or pending status");
                throw;
            }
            finally
            {
                Monitor.Exit(syncRootLockInstance);
            }
        }

        /// <summary>
        /// Clears the version info list
        /// </summary>
        /// <param name="deleteFile">bool whether to delete file or not</param>
        public void ClearVersionInfoList(bool deleteFile = false)
        {
            // Empties the in-memory list and, when deleteFile is true, deletes the status file if
            // it exists. The document and both overall statuses are left as they were, so the
            // in-memory document keeps its old nodes until CreateVersionStatusXml or
            // LoadVersionStatusXml replaces it.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::NordaVoVersionDetail:ClearVersionInfoList()");
                Monitor.Enter(syncRootLockInstance);
                this.VersionInfoList.Clear();
                // File.Delete runs only when deleteFile is set and the file exists. An IO failure
                // during deletion is logged and rethrown after the list has already been emptied.
                if (deleteFile && File.Exists(this.xmlFilePath))
                {
                    File.Delete(this.xmlFilePath);
                }
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Exception::NordaVoVersionDetail:ClearVersionInfoList():Exception occurred while clearing version xml");
                throw;
            }
            finally
            {
                Monitor.Exit(syncRootLockInstance);
            }
        }

        /// <summary>
        /// Gets the download/execution pending or in-progress version 
        /// </summary>
        /// <returns>version info of the version</returns>
        public VersionInfo GetDownloadExecutionVersionStatus()
        {
            // Walks the list in order to find the version to work on next, or returns null to
            // stop. With download Done: an install that is Done moves on, Error returns null, and
            // any other install status returns the record. With download not Done and install
            // NotStarted: a download Error returns null, InProgress returns the record, and any
            // other download status moves on.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::NordaVoVersionDetail:GetDownloadExecutionVersionStatus()");
                Monitor.Enter(syncRootLockInstance);
                if (this.VersionInfoList != null && this.VersionInfoList.Count > 0)
                {
                    foreach (VersionInfo versinoInfo in this.VersionInfoList)
                    {
                        if (versinoInfo != null)
                        {
                            if (versinoInfo.DownloadStatus == VersionExecutionStatus.Done)
                            {
                                // For example, records with download/install states Done/Done then
                                // InProgress/NotStarted give the second record. Error/NotStarted
                                // then Done/NotStarted give null without looking at the second
                                // record.
                                if (versinoInfo.ExecutionStatus == VersionExecutionStatus.Done)
                                {
                                    continue;
                                }
                                else if (versinoInfo.ExecutionStatus == VersionExecutionStatus.Error)
                                {
                                    return null;
                                }
                                else
                                {
                                    return versinoInfo;
                                }
                            }
                            else if (versinoInfo.ExecutionStatus == VersionExecutionStatus.NotStarted)
                            {
                                if (versinoInfo.DownloadStatus == VersionExecutionStatus.Error)
                                {
                                    return null;
                                }
                                else if (versinoInfo.DownloadStatus == VersionExecutionStatus.InProgress)
                                {
                                    return versinoInfo;
                                }
                            }
                        }
                        else
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"NordaVoVersionDetail:GetDownloadExecutionVersionStatus():Null value :versInfo");
                        }
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::NordaVoVersionDetail:GetDownloadExecutionVersionStatus()");
                return null;
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Exception::NordaVoVersionDetail:GetDownloadExecutionVersionStatus():Exception occurred while getting version which is download/execution in-progress or pending status");
                throw;
            }
            finally
            {
                Monitor.Exit(syncRootLockInstance);
            }
        }

        /// <summary>
        /// Convert the version status xml string to corresponding enum value
        /// </summary>
        /// <param name="valuestring"> Value to convert to enum</param>
        /// <returns> VersionExceutionStatus enum value</returns>
        private VersionExecutionStatus ConvertVersionStatusStringToEnum(string valuestring)
        {
            VersionExecutionStatus valueEnum;
            try
            {
                // Maps status text to VersionExecutionStatus by exact, case-sensitive comparison
                // with each member's name, the same names the writers produce with ToString. Any
                // other text, including null, empty, or done in lower case, falls back to
                // NotStarted, the value set first below.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::NordaVoVersionDetail::ConvertVersionStatusStringToEnum(string valuestring)");

                valueEnum = VersionExecutionStatus.NotStarted;
                if (valuestring == VersionExecutionStatus.Done.ToString())
                {
                    valueEnum = VersionExecutionStatus.Done;
                }
                else if (valuestring == VersionExecutionStatus.Error.ToString())
                {
                    valueEnum = VersionExecutionStatus.Error;
                }
                else if (valuestring == VersionExecutionStatus.NotStarted.ToString())
                {
                    valueEnum = VersionExecutionStatus.NotStarted;
                }
                else if (valuestring == VersionExecutionStatus.InProgress.ToString())
                {
                    valueEnum = VersionExecutionStatus.InProgress;
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::NordaVoVersionDetail::ConvertVersionStatusStringToEnum(string valuestring)");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Exception::NordaVoVersionDetail:ConvertVersionStatusStringToEnum():Exception occurred while updating converting version status string to enum");
                throw;
            }

            return valueEnum;
        }

        /// <summary>
        /// Converts the error string to corresponding NotificationErrorType enum value
        /// </summary>
        /// <param name="valuestring">Error string value</param>
        /// <returns>NotificationErrorType enum value</returns>
        private NotificationErrorType ConvertVersionErrorStringToEnum(string valuestring)
        {
            NotificationErrorType valueEnum;
            try
            {
                // Maps error text to one of the fourteen NotificationErrorType names tested below,
                // by exact comparison. Any other text, including the name of a member not tested
                // here, returns None. LoadVersionStatusXml calls this only with non-empty, trimmed
                // text.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::NordaVoVersionDetail::ConvertVersionErrorStringToEnum(string valuestring)");

                valueEnum = NotificationErrorType.None;
                if (valuestring == NotificationErrorType.PermissionDenied.ToString())
                {
                    valueEnum = NotificationErrorType.PermissionDenied;
                }
                else if (valuestring == NotificationErrorType.FileNotFound.ToString())
                {
                    valueEnum = NotificationErrorType.FileNotFound;
                }
                else if (valuestring == NotificationErrorType.ServerConnectionFailed.ToString())
                {
                    valueEnum = NotificationErrorType.ServerConnectionFailed;
                }
                else if (valuestring == NotificationErrorType.ConnectionRefused.ToString())
                {
                    valueEnum = NotificationErrorType.ConnectionRefused;
                }
                else if (valuestring == NotificationErrorType.ArgumentError.ToString())
                {
                    valueEnum = NotificationErrorType.ArgumentError;
                }
                else if (valuestring == NotificationErrorType.SocketConnectionClosed.ToString())
                {
                    valueEnum = NotificationErrorType.SocketConnectionClosed;
                }
                else if (valuestring == NotificationErrorType.DecryptionFailed.ToString())
                {
                    valueEnum = NotificationErrorType.DecryptionFailed;
                }
                else if (valuestring == NotificationErrorType.DownloadFileSizeNotMatch.ToString())
                {
                    valueEnum = NotificationErrorType.DownloadFileSizeNotMatch;
                }
                else if (valuestring == NotificationErrorType.InstallationFailed.ToString())
                {
                    valueEnum = NotificationErrorType.InstallationFailed;
                }
                else if (valuestring == NotificationErrorType.ExecuteQuarantineFailed.ToString())
                {
                    valueEnum = NotificationErrorType.ExecuteQuarantineFailed;
                }
                else if (valuestring == NotificationErrorType.ZipFileNotFound.ToString())
                {
                    valueEnum = NotificationErrorType.ZipFileNotFound;
                }
                else if (valuestring == NotificationErrorType.ZipExtractionFailed.ToString())
                {
                    valueEnum = NotificationErrorType.ZipExtractionFailed;
                }
                else if (valuestring == NotificationErrorType.QuarantineFilesAlreadyAvailable.ToString())
                {
                    valueEnum = NotificationErrorType.QuarantineFilesAlreadyAvailable;
                }
                else if (valuestring == NotificationErrorType.TimeoutOccurred.ToString())
                {
                    valueEnum = NotificationErrorType.TimeoutOccurred;
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::NordaVoVersionDetail::ConvertVersionErrorStringToEnum(string valuestring)");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Exception::NordaVoVersionDetail:ConvertVersionErrorStringToEnum():Exception occurred while updating converting version error string to enum");
                throw;
            }

            return valueEnum;
        }
    }
}
