using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Security.Principal;

namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
    /// <summary>
    /// Manages and proivides access to application configuration items.
    /// </summary>
    public class ConfigurationHelper : MarshalByRefObject, IConfigurable
    {
        private static object _syncRoot = new object();
        private static ITracer _tracer = InstrumentationFactory.CreateTracer(typeof(ConfigurationHelper));
        private static object _creationObject = new object();
        private static object _lockObject = new object();

        private const string DEFAULT_EXTENSION = ".config.xml";

        #region Singleton
        /// <summary>
        /// Gets access to the singleton instance of the ConfigurationHelper.
        /// </summary>
        public static ConfigurationHelper Instance
        {
            get
            {
                lock (_creationObject)
                {
                    if (_instance == null)
                    {
                        _instance = new ConfigurationHelper();
                    }
                    return _instance;
                }
            }
        }
        private static ConfigurationHelper _instance = null;
        #endregion

        private Hashtable _propertiesTable = new Hashtable();
        private bool _isLoaded = false;

        private const string _pathToConfigurationXmlFile = "DiscoverySettings";
        private string _filename;
        private string _baseFilename;

        private ConfigurationHelper()
        {
            _baseFilename = _pathToConfigurationXmlFile + DEFAULT_EXTENSION;
            _filename = null;
            Load();
        }

        /// <summary>
        /// Gets a bool value indicating whether any configuration entries exist.
        /// </summary>
        public bool HasEntries
        {
            get
            {
                if (!_isLoaded)
                    Load();

                return _propertiesTable.Count > 0;
            }
        }

        #region Load
        private bool Load()
        {
            lock (_syncRoot)
            {
                if (_isLoaded)
                    return true;	// already loaded!

                _propertiesTable.Clear();

                try
                {
                    bool doFlush = true;

                    bool doMerlinCheck = false;

                    _filename = DirectoryFinder.GetDynamicConfigDirectory(_baseFilename);

                    if (!File.Exists(_filename))
                    {
                        // does the config file exist in the Merlin directory?
                        if (!MoveMerlinFile())
                        {
                            if (!CopyDefaultFile())
                            {
                                // We are dealing with a fresh install with no Default config files. 
                                _isLoaded = true;
                                return true;
                            }
                        }
                        else
                        {
                            doMerlinCheck = true;
                        }
                    }

                    // Reached when the dynamic file already existed or was just moved or copied
                    // into place, so _filename is expected to be readable here.
                    XmlDocument doc = new XmlDocument();
                    // With no resolver, external DTDs and entities named in the file are never
                    // fetched while loading.
                    doc.XmlResolver = null;
                    doc.Load(_filename);
                    _tracer.Debug("Load() - ConfigurationHelper loaded {0}", _filename);
                    // Each <property> must hold exactly one <type>; any other count aborts the
                    // rest of the load through the outer catch.
                    foreach (XmlElement el in doc.DocumentElement.GetElementsByTagName("property"))
                    {
                        XmlNodeList typeElements = el.GetElementsByTagName("type");
                        if (typeElements.Count != 1)
                        {
                            _tracer.Warning("Load() - Invalid syntax in Global config file '{0}'; expected one <type> element - found {1} for {2}",
                                            _filename, typeElements.Count, el.Name);

                            throw new ConfigurationException(String.Format("Load() - Invalid syntax in Global config file '{0}'; expected one <type> element - found {1} for {2}",
                                            _filename, typeElements.Count, el.Name));
                        }

                        foreach (XmlElement typeElement in typeElements)
                        {
                            // Find the type from the element
                            Type t = null;

                            // After a moved legacy file the suffix match runs first, so
                            // ConfigurationItemString or ConfigurationItemElement wins over a
                            // same-named type in a loaded assembly.
                            if (doMerlinCheck)
                            {
                                // find the type as we moved a Merlin file, we need to look at Merlin first then the other types.
                                t = FindMerlinType(typeElement.InnerText);

                                if (t == null)
                                    t = FindTypeInLoadedAssemblies(typeElement.InnerText);
                            }
                            else 
                            {
                                // find the type, we didn't move a file or Merlin was not found.
                                t = FindTypeInLoadedAssemblies(typeElement.InnerText);

                                // if we did not find it, hit the Merlin types
                                if (t == null)
                                {
                                    t = FindMerlinType(typeElement.InnerText);

                                    if (t != null)
                                    {
                                        // A type found only by its suffix marks the file as
                                        // legacy, so it is rewritten with current type names once
                                        // loading ends.
                                        doMerlinCheck = true;
                                    }
                                }
                            }

                            if (t != null)
                            {
                                try
                                {
                                    ConfigurationItem item = (ConfigurationItem)Activator.CreateInstance(t);
                                    item.FromPropertyXmlElement(el);
                                    // Duplicate keys keep the last <property> read, so a later
                                    // entry in the file overrides an earlier one.
                                    if (_propertiesTable.ContainsKey(item.Key))
                                    {
                                        _propertiesTable.Remove(item.Key);
                                        _propertiesTable.Add(item.Key, item);
                                    }
                                    else
                                    {
                                        _propertiesTable.Add(item.Key, item);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // not going to fail the load, but yes, we will report.
                                    _tracer.Warning("Load() - Unable to parse Configuration Item of type: {0} Text: {1}", t.FullName, typeElement, ex);
                                }
                            }
                            else
                            {
                                // not going to fail the load, but yes, we will report.
                                _tracer.Warning("Load() - Unable to find ConfigurationItem of type: {0}", typeElement.InnerText);
                                doFlush = false;
                            }
                        }
                    }

                    // doFlush is cleared when a type cannot be found, so such a load does not
                    // count as loaded.
                    _isLoaded = doFlush;

                    // Rewrites the file once so later loads find the current type names.
                    if (doMerlinCheck && doFlush)
                        Flush();    // Save the new version of the file
                }
                catch (FileNotFoundException)
                {
                    // A vanished file counts as an empty but loaded configuration, so writes are
                    // still allowed.
                    _isLoaded = true;
                }
                catch (Exception e)
                {
                    // A parse or syntax error keeps the items read so far but leaves the
                    // table unloaded, so changes are refused.
                    _tracer.Warning("Load() - Error parsing configuration file - ignoring rest of file", e);
                    _isLoaded = false;
                }
            }

            return true;
        }

        /// <summary>
        /// Copy the default config file from this location (static) to one that can be updated
        ///  (dynamic)
        /// </summary>
        /// <returns></returns>
        private bool CopyDefaultFile()
        {
            // The default file lives under the install tree's config folder for the current
            // application ID.
            string filePath = DirectoryFinder.GetStaticAppConfigDirectory(_baseFilename);
            if (!File.Exists(filePath))
                return false;

            try
            {
                // Copy fails if _filename already exists, and any error returns false so Load
                // treats the install as fresh.
                File.Copy(filePath, _filename);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks to see if a Merlin config file exists in this location.  It will move the location to its new dynamic home.
        /// </summary>
        /// <returns></returns>
        private bool MoveMerlinFile()
        {
            // see if the Merlin directory is there so we can do a copy
            string merlinPath = DirectoryFinder.GetDynamicConfigDirectoryMerlin(_baseFilename);
            if (!File.Exists(merlinPath))
                return false;

            try
            {
                // Move takes the legacy file away from its old place, so this migration runs only
                // once per user.
                System.IO.File.Move(merlinPath, _filename);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks to see if the typename is from Merlin's namespaces.  they are now depricated.
        /// </summary>
        /// <param name="typename"></param>
        /// <returns></returns>
        private Type FindMerlinType(string typeName)
        {
            Type stringType = typeof(ConfigurationItemString);
            // Matches by suffix without case, so any namespace ending in "configurationitemstring"
            // maps here, and this check runs before the element check.
            if (typeName.ToLower().EndsWith(stringType.Name.ToLower()))
                return stringType;

            Type elementType = typeof(ConfigurationItemElement);
            if (typeName.ToLower().EndsWith(elementType.Name.ToLower()))
                return elementType;

            return null;
        }

        /// <summary>
        /// Finds a type in the loaded assemblies.
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        private Type FindTypeInLoadedAssemblies(String typeName)
        {
            Type t = null;
            // Returns the first assembly that defines the type, searched in GetAssemblies order; a
            // type in an assembly that is not yet loaded is not found.
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                t = a.GetType(typeName);
                if (t != null)
                    break;
            }
            return t;
        }
        #endregion

        #region Flush
        /// <summary>
        /// Rewrites the whole file from the table; callers hold _syncRoot. The root is appended
        /// after its children are built.
        /// </summary>
        private void Flush()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement(NS_PRE, "configuration", NS_URI);

            //Build document
            foreach (object item in _propertiesTable.Values)
            {
                XmlElement el = ((ConfigurationItem)item).ToPropertyXmlElement(doc);
                root.AppendChild(el);
            }

            doc.AppendChild(root);

            // UTF-8 with a byte order mark; the second argument makes invalid characters throw
            // instead of being replaced.
            using (XmlTextWriter xmlTextWriter = new XmlTextWriter(_filename, new UTF8Encoding(true, true)))
            {
                xmlTextWriter.Formatting = Formatting.Indented;
                xmlTextWriter.Indentation = 4;
                doc.WriteTo(xmlTextWriter);//Save to file
            }
        }
        #endregion

        // namespace for XmlNames
        private const string NS_URI = "www.hp.com/schemas/imaging/ipmc/config/2004/02/24";
        private const string NS_PRE = "ipmc";

        #region IConfigurable Members

        /// <summary>
        /// Gets all configuration items in a Hashtable via the <see cref="ConfigurationItem.Key"/>.
        /// </summary>
        /// <returns></returns>
        public Hashtable GetConfiguration()
        {
            if (!_isLoaded)
                Load();
            lock (_syncRoot)
            {
                // A shallow copy: callers may add to or remove from it freely, but the items
                // themselves are shared.
                return (Hashtable)_propertiesTable.Clone();
            }
        }

        /// <summary>
        /// Gets a configuration item by name and userId(optional).
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ConfigurationItem GetConfigurationItem(String name)
        {
            return GetConfigurationItem(name, null);
        }

        /// <summary>
        /// Gets a configuration item by name and user id.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public ConfigurationItem GetConfigurationItem(String name, String userId)
        {
            if (!_isLoaded)
                Load();

            lock (_syncRoot)
            {
                String key = ConfigurationItem.CreateKey(name, userId);
                // Returns null when the key is absent. With a null userId the key is just the
                // name.
                return (ConfigurationItem)_propertiesTable[key];
            }
        }

        /// <summary>
        /// Sets a configuration item.
        /// </summary>
        /// <param name="item"></param>
        /// <remarks>If the item already exists, the configuration item is replaced with the new one.</remarks>
        /// <exception cref="ConfigurationException">If the ConfigurationHelper is unable to load certain items,
        /// this exception is thrown to prevent modification of an existing configuration file.</exception>
        public void SetConfigurationItem(ConfigurationItem item)
        {
            if (!_isLoaded)
                Load();
            // Load leaves _isLoaded false when items could not be read, so this check refuses the change.
            if (!_isLoaded)
            {
                _tracer.Warning("SetConfigurationItem() - Unable to set the ConfigurationItem '{0}' in {1} because one or more types from the xml file could not be loaded.",
                    item.Name, _filename);
                throw new ConfigurationException("SetConfigurationItem() - Unable to set the ConfigurationItem '" + item.Name + "' in " + _filename + " because one or more types from the xml file could not be loaded.");
            }
            lock (_syncRoot)
            {
                if (_propertiesTable.ContainsKey(item.Key))
                {
                    _propertiesTable[item.Key] = item;
                }
                else
                {
                    _propertiesTable.Add(item.Key, item);
                }
                // Every set writes the full file to disk at once.
                Flush();
            }
        }

        /// <summary>
        /// Removes a configuration item by name and user id.
        /// </summary>
        /// <param name="name"></param>
        public void RemoveConfigurationItem(String name, String userId)
        {
            if (!_isLoaded)
                Load();
            if (!_isLoaded)
            {
                _tracer.Warning("RemoveConfigurationItem() - Unable to remove the ConfigurationItem '{0}' from {1} because one or more types from the xml file could not be loaded.",
                    name, _filename);
                throw new ConfigurationException("RemoveConfigurationItem() - Unable to remove the ConfigurationItem '" + name + "' from " + _filename + " because one or more types from the xml file could not be loaded.");
            }
            lock (_syncRoot)
            {
                String key = ConfigurationItem.CreateKey(name, userId);
                if (_propertiesTable.ContainsKey(key))
                {
                    _propertiesTable.Remove(key);
                }
                // Flushes even when the key was absent, rewriting the file unchanged.
                Flush();
            }
        }

        /// <summary>
        /// Reloads the file from disk.
        /// </summary>
        /// <remarks>Called to update the configuration items </remarks>
        public void UpdateConfigurationItems()
        {
            lock (_lockObject)
            {
                // Resolving the path also creates the config folder. If the file is missing the
                // cached table is kept as is.
                if (!File.Exists(DirectoryFinder.GetDynamicConfigDirectory(_baseFilename)))
                    return;
                _isLoaded = false;
            }

            // Load runs outside _lockObject; it clears the table before reading, so items missing
            // from the file are removed.
            Load();
        }

        #endregion
    }
}
