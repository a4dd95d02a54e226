namespace IXVEVO.Ralvidor.Connector.Ext.DeviceAnnouncementListener
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Defines the structure of the beginning of the packet that contains details on that packet.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 4, CharSet = CharSet.Auto)]
    public struct PacketHeader
    {
        /// <summary>
        /// The offsets mirror the 12-byte wire header: version, request, response and reserved
        /// bytes, then crc at offset 4 and size at offset 8. The declared Size is only a minimum,
        /// so the uint fields extend the marshalled struct to 12 bytes.
        /// </summary>
        [FieldOffset(0)]
        private byte version;

        /// <summary>
        /// These will be the same as the FWPluginCommand enum in PoweUp Device Agent.
        /// </summary>
        [FieldOffset(1)]
        private byte requestEnum;

        /// <summary>
        /// These will be the same as the FWPluginResponse enum in PoweUp Device Agent.
        /// </summary>
        [FieldOffset(2)]
        private byte responseEnum;

        [FieldOffset(3)]
        private byte reserved;

        /// <summary>
        /// The sender computes the checksum with these four bytes set to zero. CrcIsValid and
        /// WriteResponse zero them the same way.
        /// </summary>
        [FieldOffset(4)]
        private uint crc;

        /// <summary>
        /// This is the total message length, including these 12 header bytes. ReadHeader only
        /// accepts values from 12 to 2047.
        /// </summary>
        [FieldOffset(8)]
        private uint size;

        /// <summary>
        /// Gets or sets the Version ID of this message.
        /// </summary>
        public byte Version
        {
            get { return this.version; }
            set { this.version = value; }
        }

        /// <summary>
        /// Gets or sets the response enumeration for this Packet Header.
        /// </summary>
        public byte ResponseEnum
        {
            get { return this.responseEnum; }
            set { this.responseEnum = value; }
        }

        /// <summary>
        /// Gets or sets the enumerated value for the command associated with this packet.
        /// </summary>
        public byte RequestEnum
        {
            get { return this.requestEnum; }
            set { this.requestEnum = value; }
        }

        /// <summary>
        /// Gets or sets the checksum of this message, calculated on the
        /// body and the crc is treated as zero
        ///
        /// altering the size of the packet will alter the crc therefore
        /// document this header size was 12 bytes
        /// </summary>
        public uint Crc
        {
            get { return this.crc; }
            set { this.crc = value; }
        }

        /// <summary>
        /// Gets or sets the total size of the message including this header
        /// </summary>
        public uint Size
        {
            get { return this.size; }
            set { this.size = value; }
        }

        /// <summary>
        /// Gets or sets Reserved Area For Future Use.
        /// </summary>
        public byte Reserved
        {
            get { return this.reserved; }
            set { this.reserved = value; }
        }

        /// <summary>
        /// Compares this object to the other object.
        /// </summary>
        /// <param name="obj">Object to compare.</param>
        /// <returns>True if the objects are equal.</returns>
        public override bool Equals(object obj)
        {
            // Only Version, Crc and Size take part in the comparison; the request, response and
            // reserved bytes are ignored. If obj is null, the first test is already false, so the
            // casts that follow are never reached.
            return (this.Version == (int?)((PacketHeader?)obj)?.Version) && (this.Crc == ((PacketHeader)obj).Crc) && (this.Size == ((PacketHeader)obj).Size);
        }

        /// <summary>
        /// Compares two PacketHeader objects.
        /// </summary>
        /// <param name="obj1">First object to compare.</param>
        /// <param name="obj2">Second object to compare.</param>
        /// <returns>True if the objects are equal.</returns>
        public static bool operator ==(PacketHeader obj1, PacketHeader obj2)
        {
            return obj1.Equals(obj2);
        }

        /// <summary>
        /// Compares two PacketHeader objects.
        /// </summary>
        /// <param name="obj1">First object to compare.</param>
        /// <param name="obj2">Second object to compare.</param>
        /// <returns>True if the objects are not equal.</returns>
        public static bool operator !=(PacketHeader obj1, PacketHeader obj2)
        {
            return !obj1.Equals(obj2);
        }

        /// <summary>
        /// A structure type can override the Equals method and define value equality.
        /// In such a case, the GetHashCode inherited from ValueType may not be a good
        /// hash function. The algorithm it uses might not be appropriate for the structure
        /// type and its usage. If this is the case, the structure type should provide its
        /// own implementation of the GetHashCode method.
        /// Regarding hashing algorithms: Make sure your hashing implementation results
        /// in a reasonable spread across the domain.
        /// When called multiple times on the same object, the hashing method must consistently
        /// return the same value. When called multiple times on equal objects, the hashing
        /// method must return the same value.
        /// </summary>
        /// <returns>Returns a hash code for this instance.</returns>
        public override int GetHashCode()
        {
            // The hash uses only crc, a field that Equals also compares, so equal headers always
            // hash alike. For example, crc 5 gives 17 * 23 + 5 = 396.
            int hash = 17;
            hash = (hash * 23) + this.crc.GetHashCode();
            return hash;
        }
    }
}
