using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.IO;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;
using IXVEVO.Imaging.Wjp.Communication.Protocol.ActiveDirectory;

namespace IXVEVO.Imaging.Wjp.Discovery.Client
{
    #region ABSTRACT CLASSES

    /// <summary>
    /// This class is the abstract baseclass that defines what any
    /// Discovery Settings must include. This class enforces the ability
    /// to get back its Method Name via a get method, which each DiscoverySetting
    /// must have a hard coded attribute, the ManagedUnitType
    /// on which to send the discovery, as well as to serialize and de-serialize the
    /// settings from a binary file.
    /// </summary>
    [Serializable()]
    public abstract class DiscoverySettings : ISerializable
    {
        /// <summary>
        /// Defaults to MuiID when a constructor without a type is used.
        /// </summary>
        private System.Type mut = typeof(MuiID);

        /// <summary>
        /// Intializes an instance of discoverySettings.
        /// </summary>
        protected DiscoverySettings() : base() { }

        /// <summary>
        /// A required constructor used for serialization.
        /// </summary>
        /// <param name="si">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
        protected DiscoverySettings(SerializationInfo si, StreamingContext context)
        {
            // The second argument is the runtime type of the current value, which System.Type's
            // subclasses make RuntimeType rather than typeof(Type). This relies on mut being
            // non-null at this point, which its field initializer ensures.
            ManagedUnitType = (Type)si.GetValue("ManagedUnitType", ManagedUnitType.GetType());
        }

        /// <summary>
        /// Initializes a new instance of DiscoverySettings with the ManagedUnitType
        /// that is to be discovered
        /// </summary>
        /// <param name="managedUnitType">The Type of ManagedUnit 
        /// to be searched for. Examples: MUID, UsbID.</param>
        protected DiscoverySettings(Type managedUnitType)
            : base()
        {
            this.mut = managedUnitType;
        }

        /// <summary>
        /// The name of the Discovery Method (ex. Ip Broadcast, IP Range...etc.)
        /// </summary>
        public abstract String DiscoveryMethodName { get; }

        /// <summary>
        /// Gets and Sets the ManagedUnitType (used for updating the UI)
        /// </summary>
        public Type ManagedUnitType
        {
            get { return mut; }
            set { mut = value; }
        }

        /// <summary>
        /// Serializes an object into a base-64 encoded String.
        /// </summary>
        public String Serialize() 
        {
            // Produces BinaryFormatter output in Base64, so reading it back needs the same
            // assemblies and types.
            BinaryFormatter bFormatter = new BinaryFormatter();
            String serializedObj = null;
            using (MemoryStream ms = new MemoryStream())
            {
                bFormatter.Serialize(ms, this);
                serializedObj = Convert.ToBase64String(ms.ToArray());
            }
            return serializedObj; 
        }

        /// <summary>
        /// Returns data from the object to the serializer.
        /// </summary>
        /// <param name="info">The SerializationInfo used by the serializer.</param>
        /// <param name="context">The StreamingContext for the serialized object.</param>
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Written for readers of the data. The deserialization constructors shown never read
            // it back, because the subclass supplies the name.
            info.AddValue("DiscoveryMethodName", this.DiscoveryMethodName);
            info.AddValue("ManagedUnitType", this.ManagedUnitType);
        }
    }

    #endregion ABSTRACT CLASSES

    /// <summary>
    /// A collection of DiscoverySettings.
    /// </summary>
    [Serializable()]
    public class DiscoverySettingsCollection : Collection<DiscoverySettings>, ISerializable
    {
        /// <summary>
        /// Initializes a new instance of DiscoverySettingsCollection.
        /// </summary>
        public DiscoverySettingsCollection() : base() { }

        /// <summary>
        /// A required constructor used for serialization.
        /// </summary>
        /// <param name="si">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
        protected DiscoverySettingsCollection(SerializationInfo si, StreamingContext context)
        {
            // An empty collection writes no members, so it reads back as empty here.
            if (si == null ||
                si.MemberCount == 0)
            {
                return;
            }

            // Items are keyed "0", "1", ... in order, so the count of members is the count of
            // items and the order is kept.
            for (int i = 0; i < si.MemberCount; i++)
            {
                DiscoverySettings ds = (DiscoverySettings)
                    si.GetValue(i.ToString(), typeof(DiscoverySettings));
                this.Add(ds);
            }
        }

        /// <summary>
        /// Returns data from the object to the serializer.
        /// </summary>
        /// <param name="info">The SerializationInfo used by the serializer.</param>
        /// <param name="context">The StreamingContext for the serialized object.</param>
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes nothing for an empty collection, which the deserialization constructor treats
            // as empty.
            if (this.Count == 0)
            {
                return;
            }

            for (int i = 0; i < this.Count; i++)
            {
                info.AddValue(i.ToString(), this[i]);
            }
        }

        /// <summary>
        /// Serializes an object into a base-64 encoded String.
        /// </summary>
        public String Serialize() 
        {
            BinaryFormatter bFormatter = new BinaryFormatter();
            String serializedObj = null;
            using (MemoryStream ms = new MemoryStream())
            {
                bFormatter.Serialize(ms, this);
                serializedObj = Convert.ToBase64String(ms.ToArray());
            }
            return serializedObj; 
        }  
    }

    /// <summary>
    /// Represents active directory search criteria.
    /// </summary>
    [Serializable()]
    public class DiscoverySettingsActiveDirectory : DiscoverySettings
    {
        /// <summary>
        /// Fixed per type and never serialized through its own field; it comes back from the field
        /// initializer.
        /// </summary>
        private String discoveryMethodName  = "Active Directory";
        private ADSearchContainerCollection containers;
        private ADClassType searchRootType = ADClassType.Location;

        /// <summary>
        /// The discovery method name (ex. Domain, Active Directory...etc.).
        /// </summary>
        public override String DiscoveryMethodName
        {
            get { return this.discoveryMethodName; }
        }

        /// <summary>
        /// Active directory containers where search has to be done.
        /// </summary>
        public ADSearchContainerCollection Containers
        {
            get { return this.containers; }
            set { this.containers = value; }
        }

        /// <summary>
        /// Active directory container where search has to be performed.
        /// </summary>
        public ADClassType SearchRootType
        {
            get { return this.searchRootType; }
            set { this.searchRootType = value; }
        }      

        /// <summary>
        /// Initializes a new instance of DiscoverySettingsActiveDirectory.
        /// </summary>
        public DiscoverySettingsActiveDirectory() : base() { }

        /// <summary>
        /// Initializes a new instance of DiscoverySettingsActiveDirectory.
        /// </summary>
        /// <param name="containers">Active directory containers where search has to be done.</param>
        /// <param name="managedUnitType">Type of the network device on which search has to be performed.</param>
        public DiscoverySettingsActiveDirectory(
            ADSearchContainerCollection containers,
            System.Type managedUnitType) : this(containers, ADClassType.Location, managedUnitType)
        { }

        /// <summary>
        /// Initializes a new instance of DiscoverySettingsActiveDirectory.
        /// </summary>
        /// <param name="containers">Active directory containers where search has to be done.</param>
        /// <param name="searchRootType">Active directory container where search has to be performed.
        /// </param>
        /// <param name="managedUnitType">Type of the network device on which search has to be performed.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "ITracer.Error already checks for null references.")]
        public DiscoverySettingsActiveDirectory(
            ADSearchContainerCollection containers,
            ADClassType searchRootType,
            System.Type managedUnitType)
            : base(managedUnitType)
        {
            // An empty or null container list throws, so this constructor never produces settings
            // with nothing to search.
            if (containers == null || containers.Count == 0)
            {
                throw new DiscoveryException("Containers cannot be NULL or Empty");
            }

            this.searchRootType = searchRootType;
            this.containers = containers;
        }

        /// <summary>
        /// A required constructor used for serialization.
        /// </summary>
        /// <param name="si">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
        protected DiscoverySettingsActiveDirectory(SerializationInfo si, StreamingContext context) : base(si, context)
        {
            if (si == null)
            {
                return;
            }

            // Data written without SearchRootType reads back as the default Location.
            this.containers = (ADSearchContainerCollection)si.GetValue("Containers", typeof(ADSearchContainerCollection));
            foreach (SerializationEntry entry in si)
            {
                if (entry.Name == "SearchRootType")
                {
                    this.searchRootType = (ADClassType)si.GetValue("SearchRootType", typeof(ADClassType));
                }
            }
        }

        /// <summary>
        /// Returns data from the object to the serializer.
        /// </summary>
        /// <param name="info">The SerializationInfo used by the serializer.</param>
        /// <param name="context">The StreamingContext for the serialized object.</param>
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Containers", this.containers);
            info.AddValue("SearchRootType", this.searchRootType);
        }
    }
    
    /// <summary>
    /// Represents a broadcast DiscoverySetting. 
    /// </summary>
    [Serializable()]
    public class DiscoverySettingsBroadcast : DiscoverySettings
    {
        #region DATA MEMBERS
        private String discoveryMethodName = "IP Broadcast";
        /// <summary>
        /// Defaults to the text form of the limited broadcast address, 255.255.255.255.
        /// </summary>
        private String broadcastAddress = GLOBAL_BROADCAST_ADDRESS.ToString();
        private List<System.Net.IPAddress> broadcastAddresses = new List<System.Net.IPAddress>();
        /// <summary>
        /// Only a scratch value during serialization. It holds the address count written or read
        /// last.
        /// </summary>
        private int count = 0;
        #endregion DATA MEMBERS

        #region PROPERTIES
        /// <summary>
        /// The name of the discovery method. (Ex. Domain, UsbBroadcast...)
        /// </summary>
        public override String DiscoveryMethodName
        {
            get { return this.discoveryMethodName; }
        }

        /// <summary>
        /// The IP Broadcast Address which is saved as a String
        /// </summary>
        public string BroadcastAddress
        {
            get { return this.broadcastAddress; }
            set { this.broadcastAddress = value; }
        }

        /// <summary>
        /// A list of broadcast addresses to scan.
        /// </summary>
        public List<System.Net.IPAddress> BroadcastAddresses
        {
            get { return this.broadcastAddresses; }
            set
            {
                // A null value is ignored, so the list is never null.
                if (value != null)
                {
                    this.broadcastAddresses = value;
                }
            }
        }
        #endregion PROPERTIES

        #region CONSTRUCTORS
        /// <summary>
        /// Initializes a new instance of DiscoverySettingsBroadcast.
        /// Which contains all the information not only about the type of Discovery
        /// to use, but also the NetworkConnectedDeviceTypes and the settings for
        /// discovery, such as port number and broadcast address.
        /// </summary>
        public DiscoverySettingsBroadcast() : base() { }

        /// <summary>
        /// Initializes a new instance of DiscoverySettingsBroadcast.
        /// Which contains all the information not only about the type of Discovery
        /// to use, but also the NetworkConnectedDeviceTypes and the settings for
        /// discovery, such as port number and broadcast address.
        /// </summary>
        /// <param name="broadcastAddress">The IP broadcast address as an IPAddress object.</param>
        /// <param name="managedUnitType">Type of ManagedUnit to search for.</param>
        public DiscoverySettingsBroadcast(System.Net.IPAddress broadcastAddress,
                                          System.Type managedUnitType)
            : base(managedUnitType)
        {
            // A null address keeps the default single broadcast string and an empty list.
            if (broadcastAddress != null)
            {
                //broadcast IP addresses must be IPv4 addresses
                if (broadcastAddress.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    throw new DiscoveryException("Must be an IPv4 addresss.");
                }

                //set address as a string
                this.broadcastAddress = broadcastAddress.ToString();
                //add address to the list of addresses
                this.broadcastAddresses.Add(broadcastAddress);
            }
        }

        /// <summary>
        /// Initializes a new instance of DiscoverySettingsBroadcast.
        /// Which contains all the information not only about the type of Discovery
        /// to use, but also the NetworkConnectedDeviceTypes and the settings for
        /// discovery, such as port number and broadcast address.
        /// </summary>
        /// <param name="broadcastAddresses">The IP broadcast addresses as IPAddress objects.</param>
        /// <param name="managedUnitType">Type of ManagedUnit to search for.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "ITracer.Error already checks for null references.")]
        public DiscoverySettingsBroadcast(List<System.Net.IPAddress> broadcastAddresses,
                                          System.Type managedUnitType)
            : base(managedUnitType)
        {
            // Every address is checked before any is stored, so one non-IPv4 entry rejects the
            // whole list.
            if (broadcastAddresses != null)
            {
                //ensure is only IPv4 addresses
                foreach (System.Net.IPAddress address in broadcastAddresses)
                {
                    if (address.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        throw new DiscoveryException("Must be an IPv4 addresss.");
                    }
                }

                //add addresses 
                if (broadcastAddresses.Count > 0)
                {
                    // The caller's list is kept by reference, so later changes to it show here. An
                    // empty list leaves the initial empty list in place.
                    this.broadcastAddresses = broadcastAddresses;
                }
            }
            else
            {
                throw new DiscoveryException("Addresses cannot be NULL");
            }
        }

        /// <summary>
        /// A required constructor used for serialization.
        /// </summary>
        /// <param name="si">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
        protected DiscoverySettingsBroadcast(SerializationInfo si, StreamingContext context)
            : base(si, context)
        {
            if (si == null)
            {
                return;
            }

            // Addresses are read as "BroadcastAddress0" up to count-1, matching GetObjectData.
            // Entries that fail to parse are skipped, so the list can come back shorter.
            this.count = si.GetInt32("count");
            this.BroadcastAddress = si.GetString("BroadcastAddress");
            if (this.count > 0)
            {
                for (int i = 0; i < this.count; i++)
                {
                    String addrStr = si.GetString("BroadcastAddress" + i.ToString());
                    if (addrStr != null)
                    {
                        System.Net.IPAddress address = null;
                        if (System.Net.IPAddress.TryParse(addrStr, out address))
                        {
                            this.broadcastAddresses.Add(address);
                        }
                    }
                }
            }
        }
        #endregion CONSTRUCTORS

        #region METHODS
        /// <summary>
        /// Returns data from the object to the serializer.
        /// </summary>
        /// <param name="info">The SerializationInfo used by the serializer.</param>
        /// <param name="context">The StreamingContext for the serialized object.</param>
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            
            // Refreshed from the list before writing so the stored count matches the entries
            // written.
            this.count = this.broadcastAddresses.Count;
            info.AddValue("count", this.count);
            info.AddValue("BroadcastAddress", this.BroadcastAddress);
            if (this.count > 0)
            {
                for (int i = 0; i < this.count; i++)
                {
                    info.AddValue("BroadcastAddress" + i.ToString(), this.broadcastAddresses[i].ToString());
                }
            }
        }
        #endregion METHODS
        // The Global IP address which is specified as an IPAddress.
        public static System.Net.IPAddress GLOBAL_BROADCAST_ADDRESS = System.Net.IPAddress.Broadcast;
    }

    /// <summary>
    /// Represents active directory search criteria.
    /// </summary>
    [Serializable()]
    public class DiscoverySettingsDomain : DiscoverySettings
    {
        /// <summary>
        /// Uses the same container rules as the Active Directory settings; only the method name
        /// differs.
        /// </summary>
        private String discoveryMethodName = "Domain";
        private ADSearchContainerCollection containers;
        private ADClassType searchRootType = ADClassType.Location;

        /// <summary>
        /// Discovery method name (ex. Domain, Active DIrectory...etc.).
        /// </summary>
        public override String DiscoveryMethodName
        {
            get { return this.discoveryMethodName; }
        }

        /// <summary>
        /// Active directory containers where search has to be done.
        /// </summary>
        public ADSearchContainerCollection Containers
        {
            get { return this.containers; }
            set { this.containers = value; }
        }

        /// <summary>
        /// Gets or sets Active directory container where search has to be performed.
        /// </summary>
        public ADClassType SearchRootType
        {
            get { return this.searchRootType; }
            set { this.searchRootType = value; }
        }

        /// <summary>
        /// Initializes a new instance of DiscoverySettingsDomain.
        /// </summary>
        public DiscoverySettingsDomain() : base() { }

        /// <summary>
        /// Initializes a new instance of DiscoverySettingsDomain.
        /// </summary>
        /// <param name="containers">Active directory containers where search has to be done.</param>
        /// <param name="managedUnitType">Type of the ManagedUnit to search for.</param>
        public DiscoverySettingsDomain(
            ADSearchContainerCollection containers,
            System.Type managedUnitType) : this(containers, ADClassType.Location, managedUnitType) { }

        /// <summary>
        /// Initializes a new instance of DiscoverySettingsDomain.
        /// </summary>
        /// <param name="containers">Active directory containers where search has to be done.</param>
        /// <param name="searchRootType">Active directory container where search has to be performed.
        /// </param>
        /// <param name="managedUnitType">Type of the network device on which search has to be performed.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "ITracer.Error already checks for null references.")]
        public DiscoverySettingsDomain(
            ADSearchContainerCollection containers,
            ADClassType searchRootType,
            System.Type managedUnitType)
            : base(managedUnitType)
        {
            if (containers == null || containers.Count == 0)
            {
                throw new DiscoveryException("Containers cannot be NULL or Empty");
            }

            this.searchRootType = searchRootType;
            this.containers = containers;
        }

        /// <summary>
        /// A required constructor used for serialization.
        /// </summary>
        /// <param name="si">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
        protected DiscoverySettingsDomain(SerializationInfo si, StreamingContext context)
            : base(si, context)
        {
            if (si == null)
            {
                return;
            }

            // Data written without SearchRootType comes back as Location.
            this.containers = (ADSearchContainerCollection)si.GetValue("Containers", typeof(ADSearchContainerCollection));
            foreach (SerializationEntry entry in si)
            {
                if (entry.Name == "SearchRootType")
                {
                    this.searchRootType = (ADClassType)si.GetValue("SearchRootType", typeof(ADClassType));
                }
            }
        }

        /// <summary>
        /// Returns data from the object to the serializer.
        /// </summary>
        /// <param name="info">The SerializationInfo used by the serializer.</param>
        /// <param name="context">The StreamingContext for the serialized object.</param>
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Containers", this.containers);            
            info.AddValue("SearchRootType", this.searchRootType);
        }
    }

    /// <summary>
    /// Represents an IP Range DiscoverySetting, which is to limit discovery
    /// from a specified network address ending at another address -inclusive.
    /// </summary>
    [Serializable()]
    public class DiscoverySettingsIpRange : DiscoverySettings
    {
        /// <summary>
        /// The name of the discovery method. (Ex. Domain, UsbBroadcast...)
        /// </summary>
        public override String DiscoveryMethodName
        {
            get { return "IP Range"; }
        }

        private IpRangeCollection ipRanges = new IpRangeCollection();

        /// <summary>
        /// Gets or sets the IP Ranges that are to be scanned.
        /// </summary>
        public IpRangeCollection IpRanges
        {
            get { return this.ipRanges; }
            set { this.ipRanges = value; }
        }
        /// <summary>
        /// Initializes a new instance of DiscoverySettingsIpRange.
        /// </summary>
        public DiscoverySettingsIpRange() : base() { }

        /// <summary>
        /// Initializes a new instance of DiscoverySettingsIpRange.
        /// </summary>
        /// <param name="ipRanges">IP addresses to be searched for.</param>
        /// <param name="managedUnitType">Type of the ManagedUnit to search for.</param>
        public DiscoverySettingsIpRange(IpRangeCollection ipRanges, System.Type managedUnitType)
            : base(managedUnitType)
        {
            // A null collection keeps the empty default, so IpRanges is not null after
            // construction. The setter, however, accepts null.
            if (ipRanges != null)
            {
                this.ipRanges = ipRanges;
            }
        }

        /// <summary>
        /// A required constructor used for serialization.
        /// </summary>
        /// <param name="si">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
        protected DiscoverySettingsIpRange(SerializationInfo si, StreamingContext context) : base(si, context)
        {
            if (si == null)
            {
                return;
            }
            // Goes through the setter, which accepts null if null was serialized.
            this.IpRanges = (IpRangeCollection)si.GetValue("IpRanges", typeof(IpRangeCollection));
        }

        /// <summary>
        /// Returns data from the object to the serializer.
        /// </summary>
        /// <param name="info">The SerializationInfo used by the serializer.</param>
        /// <param name="context">The StreamingContext for the serialized object.</param>
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("IpRanges", this.IpRanges);
        }
    }

    /// <summary>
    /// Represents a Slp Multicast DiscoverySetting.
    /// </summary>
    [Serializable()]
    public class DiscoverySettingsSlpMulticast : DiscoverySettings
    {
        /// <summary>
        /// The name of the discovery method. (Ex. Domain, UsbBroadcast...)
        /// </summary>
        public override String DiscoveryMethodName
        {
            get { return this.discoveryMethodName; }
        }

        #region Data Members
        /// <summary>
        /// Time-To-Leave (TTL) (0 - 255), where 0 is only locally connected
        /// networks, 1 is any locally connected network, and anything above
        /// is any net connected through a second...third...etc router.
        /// </summary>
        private int ttl = 4;

        /// <summary>
        /// Name of the discovery method
        /// </summary>
        private string discoveryMethodName = "SLP Multicast";

        /// <summary>
        /// Time-To-Leave (TTL) (0 - 255), where 0 is only locally connected
        /// networks, 1 is any locally connected network, and anything above
        /// is any net connected through a second...third...etc router.
        /// </summary>
        public int Ttl
        {
            get { return this.ttl; }
            set { this.ttl = value; }
        }
        #endregion Data Members

        /// <summary>
        /// Initializes a new instance of DiscoverySettingsSlpMulticast.
        /// </summary>
        public DiscoverySettingsSlpMulticast() : base() { }

        /// <summary>
        /// A required constructor used for serialization.
        /// </summary>
        /// <param name="si">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
        protected DiscoverySettingsSlpMulticast(SerializationInfo si, StreamingContext context) : base(si, context)
        {            
                // There is no null check on si, unlike the sibling types. A missing "Ttl" entry
                // throws SerializationException.
                this.Ttl = si.GetInt32("Ttl");
        }

        /// <summary>
        /// Initializes a new instance of DiscoverySettingsSlpMulticast.
        /// </summary>
        /// <param name="managedUnitType">Type of the ManagedUnit to search for.</param>
        public DiscoverySettingsSlpMulticast(System.Type managedUnitType, int ttl) : base(managedUnitType)
        {
            // Values outside 0 to 255 are dropped silently and the default 4 is kept. The setter
            // does not check the range.
            if (ttl >= 0 && ttl <= 255)
            {
                this.ttl = ttl;
            }
        }

        /// <summary>
        /// Returns data from the object to the serializer.
        /// </summary>
        /// <param name="info">The SerializationInfo used by the serializer.</param>
        /// <param name="context">The StreamingContext for the serialized object.</param>
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Ttl", this.Ttl);
        }
    }

    /// <summary>
    /// Represents a Specified Address DiscoverySetting.
    /// </summary>
    [Serializable()]
    public class DiscoverySettingsSpecifiedAddress : DiscoverySettingsIpRange
    {
        /// <summary>
        /// List of NetworkDevices specified.
        /// </summary>
        public NetworkNodeCollection SpecifiedNodes
        {
            get { return this.specifiedNodes; }
            set { this.specifiedNodes = value; }
        }

        /// <summary>
        /// The name of the discovery method. (Ex. Domain, UsbBroadcast...)
        /// </summary>
        public override String DiscoveryMethodName
        {
            get { return this.discoveryMethodName; }
        }

        #region Data Members
        /// <summary>
        /// The typed constructors can overwrite this with null, since the one-argument forms pass
        /// null for the nodes.
        /// </summary>
        private NetworkNodeCollection specifiedNodes = new NetworkNodeCollection();
        private string discoveryMethodName = "Specified Address";
        #endregion Data Members

        #region Constructors
        /// <summary>
        /// Initializes a new instance of DiscoverySettingsSpecifiedAddress.
        /// </summary>
        public DiscoverySettingsSpecifiedAddress() : base() { }

        /// <summary>
        /// Initializes a new instance of DiscoverySettingsSpecifiedAddress.
        /// </summary>
        /// <param name="ipRanges">IP Ranges where the search has to be performed.</param>
        /// <param name="managedUnitType">Type of the ManagedUnit to search for.</param>
        public DiscoverySettingsSpecifiedAddress(IpRangeCollection ipRanges, System.Type managedUnitType)
            : this(null, ipRanges, managedUnitType) { }

        /// <summary>
        /// Initializes a new instance of DiscoverySettingsSpecifiedAddress.
        /// </summary>
        /// <param name="specifiedAddresses">Specified network address collection.</param>
        /// <param name="managedUnitType">Type of the ManagedUnit to search for.</param>
        public DiscoverySettingsSpecifiedAddress(NetworkNodeCollection specifiedAddresses, System.Type managedUnitType)
            : this(specifiedAddresses, null, managedUnitType) { }

        /// <summary>
        /// Initializes a new instance of DiscoverySettingsSpecifiedAddress.
        /// </summary>
        /// <param name="managedUnitType">Type of ManagedUnit to search for.</param>
        public DiscoverySettingsSpecifiedAddress(NetworkNodeCollection specifiedNodes, IpRangeCollection ipRanges, System.Type managedUnitType)
            : base(ipRanges, managedUnitType)
        {
            // The IP ranges are handled by the base, which keeps its empty default when ranges are
            // null. The nodes are stored even when null.
            this.specifiedNodes = specifiedNodes;
        }

        /// <summary>
        /// A required constructor used for serialization.
        /// </summary>
        /// <param name="si">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
        protected DiscoverySettingsSpecifiedAddress(SerializationInfo si, StreamingContext context)
            : base(si, context)
        {
            if (si == null)
            {
                return;
            }
            this.SpecifiedNodes = (NetworkNodeCollection)si.GetValue("SpecifiedNodes", typeof(NetworkNodeCollection));
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Returns data from the object to the serializer.
        /// </summary>
        /// <param name="info">The SerializationInfo used by the serializer.</param>
        /// <param name="context">The StreamingContext for the serialized object.</param>
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base writes IpRanges first, so both the ranges and the specified nodes
            // round-trip.
            base.GetObjectData(info, context);
            info.AddValue("SpecifiedNodes", this.SpecifiedNodes);
        }
        #endregion Methods
    }
}
