using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Monitor.File;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace IXVEVO.Ralvidor.Connector.Monitor.Settings
{
    /// <summary>
    /// Keeps settings in an XML file under the local application data folder. Values written by
    /// ProtectedSave are encrypted with DPAPI for the current user, and a random per-file entropy
    /// stored as the "Initializer" setting is passed with them.
    /// </summary>
    internal class Settings : ISettings
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(Settings));
        private const string SettingsFileName = "IXVEVO.Ralvidor.Connector.Monitor.Settings.xml";
        private readonly string settingsFileFullPath;
        /// <summary>
        /// This entropy must stay the same for the life of the file. If the file is recreated with
        /// a new one, earlier protected values can no longer be unprotected.
        /// </summary>
        private readonly byte[] initializer;
        private readonly IFile itsFile;

        public Settings(IDirectory directory, IEnvironment environment, IFile file, IPath path)
        {
            itsFile = file;
            var settingsFolder = path.Combine(environment.GetLocalApplicationDataFolder(), "IXVEVO", "JamcMonitor");

            if (!itsFile.DirectoryExists(settingsFolder))
            {
                directory.CreateDirectory(settingsFolder);
            }

            settingsFileFullPath = path.Combine(settingsFolder, SettingsFileName);

            if (itsFile.Exists(settingsFileFullPath))
            {
                // The initializer already stored is reused so that values protected in earlier
                // runs stay readable.
                var initializerSetting = InternalRead(existingDocument =>
                {
                    return existingDocument
                        ?.Root
                        ?.Elements("Setting")
                        .Where(element => (string)element.Element("Name") == "Initializer")
                        .Select(element => element.Element("Value"))
                        .FirstOrDefault()
                        ?.Value;
                });

                // A missing or empty initializer falls through and the file is overwritten with a
                // document holding only a new initializer, so every other setting is lost.
                if (!string.IsNullOrEmpty(initializerSetting))
                {
                    initializer = Convert.FromBase64String(initializerSetting);
                    return;
                }
            }

            initializer = CreateRandomEntropy();

            var settingsXml = new XDocument(
                new XComment("Created " + DateTime.UtcNow.ToString("u", CultureInfo.CurrentCulture)),
                new XElement(
                    "Settings",
                    new XElement(
                        "Setting",
                        new XElement("Name", "Initializer"),
                        new XElement("Value", Convert.ToBase64String(initializer)))));

            // This overwrites any existing file at this path.
            settingsXml.Save(settingsFileFullPath);
        }

        /// <summary>
        /// Matches on both the Id attribute and the Name, and returns null when the file or the
        /// entry is missing. A value that is not base64 throws FormatException. Data protected by
        /// another user or with another initializer throws CryptographicException.
        /// </summary>
        public string ProtectedRead(string setting, string id)
        {
            string ret = InternalRead(doc =>
            {
                var element = doc.Root?.Elements("Setting")
                    .Where(e => (string)e.Attribute("Id") == id && (string)e.Element("Name") == setting)
                    .Select(e => e.Element("Value"))
                    .FirstOrDefault();
                return element?.Value;
            });

            // if there is data and it is base64 encoded, decrypt it and return the result.
            if (ret != null)
            {
                byte[] protectedData = Convert.FromBase64String(ret);
                byte[] data = ProtectedData.Unprotect(protectedData, initializer, DataProtectionScope.CurrentUser);
                ret = Encoding.UTF8.GetString(data);
            }
            return ret;
        }

        public void ProtectedSave(string setting, string value, string id)
        {
            // Read the settings and create a new document based on what exists, with a new element for this setting.
            // Then save this new document over the top of settings
            XDocument doc;
            // LoadSettingsXml throws for the name "Initializer", so the entropy can't be
            // overwritten here.
            if (!LoadSettingsXml(setting, out doc))
            {
                return;
            }

            // Ensure that we found some settings, if not, return
            if (doc == null)
            {
                return;
            }

            // Protect is called once for each matching element, and each call produces different
            // ciphertext for the same value.
            var elements = doc.Root
                ?.Elements("Setting")
                .Where(element => (string)element.Attribute("Id") == id && (string)element.Element("Name") == setting)
                .Select(element => element.Element("Value"))
                .ToList();

            if (elements.Any())
            {
                foreach (var element in elements)
                {
                    element.Value =
                        Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value),
                                                    initializer,
                                                    DataProtectionScope.CurrentUser));
                }
            }
            else
            {
                // Generate a new element
                var settingsXml = new XElement(
                    "Setting",
                    new XAttribute("Created", DateTime.UtcNow.Ticks),
                    new XAttribute("Id", id),
                    new XElement("Name", setting),
                    new XElement("Value",
                        Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value),
                                                    initializer,
                                                    DataProtectionScope.CurrentUser))));

                // The new element is added only when the root is named "Settings", but the file is
                // saved either way.
                doc.Element("Settings")?.Add(settingsXml);
            }

            // The whole document is written back. A concurrent writer between the load and this
            // save would have its change overwritten.
            doc.Save(settingsFileFullPath);
        }

        public void PurgeExpiredSettings()
        {
            // Ensure that we found some settings, if not, return.
            if (!itsFile.Exists(settingsFileFullPath))
            {
                return;
            }

            var now = DateTime.UtcNow.Ticks;
            // Expiry is read as raw ticks, not days. For example, 10 days is 10 * 864,000,000,000
            // = 8,640,000,000,000 ticks. A missing or non-numeric value falls back to that
            // default.
            var expiryRaw = Read("Expiry");
            long expirationTimeSpan;

            if (expiryRaw == null || !long.TryParse(expiryRaw, out expirationTimeSpan))
            {
                // Default expiry is 10 days
                expirationTimeSpan = TimeSpan.TicksPerDay * 10;
            }

            var doc = XDocument.Load(settingsFileFullPath);

            // Only entries with a Created attribute can expire, and only ProtectedSave writes one.
            // Entries from Save, including the initializer, are never purged.
            var elementsToDelete = doc.Root
                ?.Elements("Setting")
                .Where(element => SettingExpired(expirationTimeSpan, now, element));

            // Debug to help track the output.
            var settingsToDelete = elementsToDelete.ToList();
            Tracer.DebugMsg($"source=Settings, request=Purge, message=Found {settingsToDelete.Count} expired settings to remove.");
            // The list was materialized first, so removing elements does not change the sequence
            // being enumerated.
            settingsToDelete.ForEach(e =>
            {
                Tracer.InfoMsg("source=Settings, request=Purge, message=Removing element name=" + e.Elements("Name").FirstOrDefault()?.Value);
                e.Remove();
            });

            doc.Save(settingsFileFullPath);
        }

        /// <summary>
        /// Matches by Name only and ignores Id. It can return a ProtectedSave entry, whose value is
        /// base64 ciphertext. "Initializer" is refused in any letter case.
        /// </summary>
        public string Read(string setting)
        {
            if (string.IsNullOrEmpty(setting))
            {
                throw new ArgumentException("Required argument is null or empty", nameof(setting));
            }

            if (setting.Equals("Initializer", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Cannot read setting 'Initialize' from this method", nameof(setting));
            }

            return
                InternalRead(
                    doc =>
                    {
                        var element = doc?.Root?.Elements("Setting")
                            .Where(e => (string)e.Element("Name") == setting)
                            .Select(e => e.Element("Value"))
                            .FirstOrDefault();
                        return element?.Value;
                    });
        }

        public void Save(string setting, string value)
        {
            // Read the settings and create a new document based on what exists, with a new element for this setting.
            // Then save this new document over the top of settings
            XDocument doc;
            if (!LoadSettingsXml(setting, out doc))
            {
                return;
            }

            // Ensure that we found some settings, if not, return
            if (doc == null)
            {
                return;
            }

            // Matches by Name only, so every entry with this name, including ProtectedSave entries
            // with any Id, gets the plain value.
            var elements = doc.Root
                ?.Elements("Setting")
                .Where(element => (string)element.Element("Name") == setting)
                .Select(element => element.Element("Value"))
                .ToList();

            if (elements.Any())
            {
                foreach (var element in elements)
                {
                    element.Value = value;
                }
            }
            else
            {
                // Generate a new element
                var settingsXml = new XElement(
                    "Setting",
                    new XElement("Name", setting),
                    new XElement("Value", value));

                doc.Element("Settings")?.Add(settingsXml);
            }

            doc.Save(settingsFileFullPath);
        }

        /// <summary>
        /// Returns 32 random bytes from a cryptographic RNG, used as the DPAPI entropy.
        /// </summary>
        private static byte[] CreateRandomEntropy()
        {
            var entropy = new byte[32];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(entropy);
            }
            return entropy;
        }

        /// <summary>
        /// Returns null when the file is missing or has no root. Malformed XML makes XDocument.Load
        /// throw.
        /// </summary>
        private string InternalRead(Func<XDocument, string> selector)
        {
            if (!itsFile.Exists(settingsFileFullPath))
            {
                return null;
            }

            var settingsDocument = XDocument.Load(settingsFileFullPath);

            if (settingsDocument.Root != null)
            {
                return selector.Invoke(settingsDocument);
            }
            return null;
        }

        /// <summary>
        /// Returns false, with doc null, when the file does not exist. Returns false with a loaded
        /// doc when the document has no root.
        /// </summary>
        private bool LoadSettingsXml(string setting, out XDocument doc)
        {
            if (setting.Equals("Initializer", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Cannot read setting", nameof(setting));
            }

            doc = null;
            // Ensure that we found some settings, if not, return
            if (!itsFile.Exists(settingsFileFullPath))
            {
                return false;
            }

            doc = XDocument.Load(settingsFileFullPath);
            return doc.Root != null;
        }

        /// <summary>
        /// An entry is expired only when its age is strictly greater than expiry. For example, with
        /// now = 1,000 and expiry = 100, Created = 899 is expired and Created = 900 is not. A
        /// Created value that is not a number makes long.Parse throw, which aborts the whole purge.
        /// </summary>
        private static bool SettingExpired(long expiry, long now, XElement element)
        {
            var name = element.Elements("Name").FirstOrDefault()?.Value;
            Tracer.DebugMsg("source=Settings, request=SettingExpired, message=Checking settings expiration for element name=" + name);
            var created = element.Attribute("Created")?.Value;

            if (string.IsNullOrEmpty(created))
            {
                return false;
            }

            var isExpired = now - long.Parse(created, CultureInfo.InvariantCulture) > expiry;
            if (isExpired)
            {
                Tracer.DebugMsg("source=Settings, request=SettingExpired, message=Element name=" + name + " has expired.");
            }
            return isExpired;
        }
    }
}
