/*
 * Holds the settings for a discovery method that works from given addresses: a list of file names
 * and a map from string keys to NetworkNodeCollection lists, added to the shared DiscoverySettings
 * state. The two collections round-trip through custom serialization. GetObjectData writes them
 * under the keys "Files" and "NodeLists" after the base data, and the protected constructor reads
 * them back by the same keys, so the keys must stay in step. The method name and sub-directory are
 * fixed per instance and are not serialized.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace IXVEVO.Imaging.Wjp.Discovery.Client
{
    [Serializable]
    public class DiscoverySettingsSpecifiedAddressList : DiscoverySettings
    {
        private StringCollection fileList = null;
        private Dictionary<string, NetworkNodeCollection> nodeLists = null;

        private string discoveryMethodName = "Specified Address";
        /// <summary>
        /// Relative path using a backslash separator; it has no setter and is not written by
        /// GetObjectData.
        /// </summary>
        private string fileSubDirectory = "Discovery\\Specified";

        public DiscoverySettingsSpecifiedAddressList()
            : base()
        {
            // Both public constructors start with empty collections, so callers can add items
            // without a null check; the setters can still replace them with null.
            fileList = new StringCollection();
            nodeLists = new Dictionary<string, NetworkNodeCollection>();
        }

        public DiscoverySettingsSpecifiedAddressList(Type managedUnitType)
            : base(managedUnitType)
        {
            fileList = new StringCollection();
            nodeLists = new Dictionary<string, NetworkNodeCollection>();
        }

        protected DiscoverySettingsSpecifiedAddressList(SerializationInfo si, StreamingContext context)
            : base(si, context)
        {
            // The base constructor has already received si; on null the collections stay null,
            // because only the public constructors create them.
            if (si == null)
            {
                return;
            }

            this.Files = (StringCollection)si.GetValue("Files", typeof(StringCollection));
            this.NodeLists = (Dictionary<string, NetworkNodeCollection>)si.GetValue("NodeLists", typeof(Dictionary<string, NetworkNodeCollection>)); 
        }

        public string FileSubDirectory
        {
            get { return fileSubDirectory; }
        }

        public override string DiscoveryMethodName
        {
            get { return discoveryMethodName; }
        }

        public StringCollection Files
        {
            get { return fileList; }
            set { fileList = value; }
        }

        public Dictionary<string, NetworkNodeCollection> NodeLists
        {
            get { return nodeLists; }
            set { nodeLists = value; }
        }


        /// <summary>
        /// LinkDemand requires the immediate caller to hold the serialization formatter permission.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Files", this.Files);
            info.AddValue("NodeLists", this.NodeLists);
        }
    }
}
