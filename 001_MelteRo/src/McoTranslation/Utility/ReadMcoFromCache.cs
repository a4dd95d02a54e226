using System.Collections.Concurrent;
using System.Reflection;
using System.Xml.Serialization;
using EapNetworkLib;
using McoCommonLib;
using McoCommonLib.MCObjectModel;

namespace McoTranslation.Utility
{
    /// <summary>
    /// Reads the MCO definitions of a family from the definitions file embedded in this assembly
    /// (McoTranslation.McoDefinitions.*.xml), once per family.
    /// </summary>
    internal sealed class ReadMcoFromCache : IReadMcoDefinition
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(McoDefinitions));
        private readonly ConcurrentDictionary<MCFamily, McoDefinitions> cache = new ConcurrentDictionary<MCFamily, McoDefinitions>();

        private ReadMcoFromCache()
        {
        }

        public static ReadMcoFromCache Instance { get; } = new ReadMcoFromCache();

        /// <summary>
        /// The definitions of the family, or null when its definitions file is not embedded.
        /// </summary>
        public McoDefinitions Read(MCFamily mcFamily)
        {
            return cache.GetOrAdd(mcFamily, Load);
        }

        private static McoDefinitions Load(MCFamily mcFamily)
        {
            string resourceName = McoHelper.GetResourceName(mcFamily);
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    EapLog.McoTranslationLog.Warn("ReadMcoFromCache: MCO definitions resource not found: " + resourceName);
                    return null;
                }

                return (McoDefinitions)Serializer.Deserialize(stream);
            }
        }
    }
}
