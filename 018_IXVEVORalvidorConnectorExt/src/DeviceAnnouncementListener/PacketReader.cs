namespace IXVEVO.Ralvidor.Connector.Ext.DeviceAnnouncementListener
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Security;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Security.Authentication;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using IXVEVO.Ralvidor.Connector.Base;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Utility;

    /// <summary>
    /// Class to read packets from an SSL connection to a device agent.
    /// </summary>
    public class PacketReader : IPacketReader
    {
        /// <summary>
        /// The maximum size of the packet body.
        /// </summary>
        private const int MAX_PACKET_SIZE = 2048;

        /// <summary>
        /// The header is a C struct that has one byte for Version, two for request/response type, and one bytes reserved, 4 bytes for CRC and 4 bytes for Size.
        /// </summary>
        private const int HEADER_BYTES = 12;

        /// <summary>
        /// Diagnostic tracer for this class.
        /// </summary>
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(PacketReader));

        /// <summary>
        /// Service for CloudProxy CRUD operations.
        /// </summary>
        private readonly ICloudProxyData cloudProxyData;

        /// <summary>
        /// Initializes a new instance of the <see cref="PacketReader" /> class.
        /// </summary>
        /// <param name="cloudProxyData">Proxy Data service.</param>
        public PacketReader(ICloudProxyData cloudProxyData)
        {
            this.cloudProxyData = cloudProxyData;
        }

        /// <summary>
        /// Reads the incoming packet and parses the packet bytes.
        /// </summary>
        /// <param name="client">Client to read the packet from.</param>
        /// <param name="sslStream">Output sslstream object.</param>
        /// <exception cref="System.ArgumentException">Exception description.</exception>
        /// <exception cref="System.InvalidOperationException">Exception description.</exception>
        /// <returns>Device packet parsed from the TCP stream.</returns>
        public DevicePacket ReadPacket(TcpClient client, out SslStream sslStream)
        {
            Guard.ArgumentNotNull(client, "client");

            X509Certificate2 cert = this.GetCert();

            DevicePacket devicePacket = new DevicePacket();
            // This timeout in milliseconds applies to every Read. A device that stalls raises an
            // IOException, which neither catch below handles.
            sslStream = new SslStream(client.GetStream())
            {
                ReadTimeout = 5000
            };

            // No client certificate is requested and revocation is not checked. This call sits
            // outside the try, so handshake failures reach the caller, with sslStream already
            // assigned.
            sslStream.AuthenticateAsServer(cert, false, SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12, false);

            try
            {
                byte[] packet;
                byte[] headerArray;
                // packet comes back null when Size is out of range. Otherwise it is Size bytes
                // long and already holds the header.
                devicePacket.Header = ReadHeader(sslStream, out headerArray, out packet);

                // Read the packet if the body size is valid.
                int bytesRead = HEADER_BYTES;
                if (packet != null)
                {
                    // SslStream.Read may return fewer bytes than asked for, so the loop runs until
                    // Size bytes are in place. A Size of exactly 12 skips the loop.
                    while (bytesRead < devicePacket.Header.Size)
                    {
                        int count = sslStream.Read(packet, bytesRead, (int)devicePacket.Header.Size - bytesRead);
                        if (count == 0)
                        {
                            // EndOfStreamException is an IOException, not one of the two types
                            // caught below, so it reaches the caller.
                            throw new EndOfStreamException("Connection closed before the packet body was read.");
                        }

                        bytesRead += count;
                    }

                    return ParseBytes(packet, devicePacket);
                }
                else if (packet == null)
                {
                    Tracer.DebugMsg("PacketReader error: packet or ssl stream is null");
                    // Any body bytes the device sent stay unread on the stream.
                    devicePacket.ValidPacket = false;
                }
            }
            catch (InvalidOperationException ex)
            {
                Tracer.DebugMsg("PacketReader exception: malformed device packet " + ex);
                devicePacket.ValidPacket = false;
            }
            catch (ArgumentException ex)
            {
                Tracer.DebugMsg("PacketReader exception: malformed device packet " + ex);
                devicePacket.ValidPacket = false;
            }

            return devicePacket;
        }

        /// <summary>
        /// Gets certificate from embedded resource.
        /// </summary>
        /// <returns>X509 certificate.</returns>
        private X509Certificate2 GetCert()
        {
            Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            // The name must match the embedded resource exactly. If it does not, the stream is
            // null and file.Length throws.
            Stream file = thisExe.GetManifestResourceStream("IXVEVO.Ralvidor.Connector.Ext.DeviceAnnouncementListener.servcert.pfx");
            byte[] certificateData = new byte[file.Length];
            file.Read(certificateData, 0, certificateData.Length);

            // The key held in the proxy data is used as the password of the pfx.
            return new X509Certificate2(certificateData, this.cloudProxyData.AnnouncementKey);
        }

        /// <summary>
        /// Reads the stream from Posh.exe and casts the first packet header bytes to the PacketHeader.
        /// </summary>
        /// <param name="sslStream">SSL stream of the connection.</param>
        /// <param name="headerArray">Byte array representation of header.</param>
        /// <param name="packet">Byte array representation of packet.</param>
        /// <returns>Filled in PacketHeader object.</returns>
        private static PacketHeader ReadHeader(SslStream sslStream, out byte[] headerArray, out byte[] packet)
        {
            headerArray = new byte[HEADER_BYTES];
            int bytesRead;

            // The loop repeats until all 12 header bytes are read, because one Read can return
            // only part of them.
            for (bytesRead = 0; bytesRead < HEADER_BYTES;)
            {
                int count = sslStream.Read(headerArray, bytesRead, HEADER_BYTES - bytesRead);
                if (count == 0)
                {
                    throw new EndOfStreamException("Connection closed before the packet header was read.");
                }

                bytesRead += count;
            }

            // The array is pinned so that its address stays fixed while PtrToStructure copies from
            // it.
            GCHandle handle = GCHandle.Alloc(headerArray, GCHandleType.Pinned);
            PacketHeader header;
            try
            {
                // crc and size are read in machine byte order. On little-endian hosts this matches
                // the BinaryWriter order used in WriteResponse.
                header = (PacketHeader)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(PacketHeader));
            }
            finally
            {
                handle.Free();
            }

            // The accepted range is 12 to 2047 inclusive. A Size of 2048, or anything under 12,
            // gives a null packet.
            if (header.Size >= HEADER_BYTES && header.Size < MAX_PACKET_SIZE)
            {
                packet = new byte[header.Size];
                // The header bytes are kept at the front so that the checksum and the parser see
                // the whole message.
                Buffer.BlockCopy(headerArray, 0, packet, 0, HEADER_BYTES);
            }
            else
            {
                packet = null;
            }

            return header;
        }

        /// <summary>
        /// Parses bytes from the TCP stream.
        /// </summary>
        /// <param name="packet">Byte array representation of packet.</param>
        /// <param name="devicePacket">Device packet holding information from the device agent.</param>
        /// <returns>Filled in DevicePacket object with key/value pairs.</returns>
        public static DevicePacket ParseBytes(byte[] packet, DevicePacket devicePacket)
        {
            Guard.ArgumentNotNull(devicePacket, "devicePacket");

            //// If the CRC is valid poplate the device's attributes.
            if ((packet != null) && CrcIsValid(devicePacket, packet))
            {
                devicePacket.ValidPacket = true;

                using (MemoryStream memoryStream = new MemoryStream(packet))
                {
                    using (BinaryReader binaryReader = new BinaryReader(memoryStream))
                    {
                        // Parsing starts after the header. Each entry is a little-endian ushort
                        // variable number, a ushort length, then that many UTF-8 bytes. For
                        // example, variable 7 with value "ab" takes 6 bytes.
                        binaryReader.BaseStream.Position = HEADER_BYTES;

                        IDictionary<int, string> deviceVariableKeyValuePairs = new Dictionary<int, string>();
                        while (binaryReader.BaseStream.Position < packet.Length)
                        {
                            // If fewer than 4 bytes remain, ReadUInt16 throws
                            // EndOfStreamException. ReadBytes, on the other hand, returns only the
                            // bytes that are left.
                            ushort variableNumber = binaryReader.ReadUInt16();
                            uint strLength = binaryReader.ReadUInt16();
                            string variableValue;
                            if (strLength > 0)
                            {
                                byte[] stringBuffer = binaryReader.ReadBytes((int)strLength);
                                variableValue = Encoding.UTF8.GetString(stringBuffer);
                            }
                            else
                            {
                                variableValue = string.Empty;
                            }

                            // When a variable number repeats, the first value is kept and later
                            // ones are dropped.
                            if (!deviceVariableKeyValuePairs.ContainsKey(variableNumber))
                            {
                                deviceVariableKeyValuePairs.Add(variableNumber, variableValue);
                            }
                        }

                        devicePacket.SetDeviceVariables(deviceVariableKeyValuePairs);
                    }
                }
            }
            else
            {
                Tracer.DebugMsg("PacketReader error: malformed device packet - crc check failed");
                devicePacket.ValidPacket = false;
            }

            return devicePacket;
        }

        /// <summary>
        /// CRC:The checksum of this message, calculated on the
        /// body and the crc is treated as zero
        /// altering the size of the packet will alter the crc therefore
        /// document this header size was 12 bytes!
        /// </summary>
        /// <param name="devicePacket">Device packet to check.</param>
        /// <param name="packet">Bytes array representation of packet.</param>
        /// <returns>True if the crc passed.</returns>
        private static bool CrcIsValid(DevicePacket devicePacket, byte[] packet)
        {
            byte[] newCrcArray = new byte[4];
            // Size must be at least 8 and no larger than packet.Length, or BlockCopy throws. On
            // the ReadPacket path, ReadHeader guarantees a Size between 12 and 2047.
            byte[] crcArray = new byte[(int)devicePacket.Header.Size];
            Buffer.BlockCopy(packet, 0, crcArray, 0, 4);
            // This copy zeroes the crc field, matching the rule the sender uses.
            Buffer.BlockCopy(newCrcArray, 0, crcArray, 4, 4);
            Buffer.BlockCopy(packet, 8, crcArray, 8, (int)devicePacket.Header.Size - 8);
            Crc32 crc = new Crc32();

            crc.Reset();
            try
            {
                crc.Update(crcArray);
            }
            catch (ArgumentOutOfRangeException)
            {
                return false;
            }

            // Only the low 32 bits of the computed value are compared with the header.
            return (uint)crc.Value == devicePacket.Header.Crc;
        }

        /// <summary>
        /// Writes the result of the announcement to the posh stream based on a flag.
        /// </summary>
        /// <param name="sslStream">SSL stream to write to.</param>
        /// <param name="success">Flag to indicate accept or reject.</param>
        /// <exception cref="System.InvalidOperationException">Exception description.</exception>
        public void WriteResponse(SslStream sslStream, bool success)
        {
            Guard.ArgumentNotNull(sslStream, "sslStream");

            byte[] packet = new byte[HEADER_BYTES];
            byte version = 1;
            byte requestA = 0;
            // Byte 2, the response field of the header, carries the result: 0 means accepted and 1
            // means rejected.
            byte requestB = success ? (byte)0 : (byte)1;
            byte reserved = 0;
            uint size = 0;
            uint crc = HEADER_BYTES;
            using (MemoryStream memoryStream = new MemoryStream(packet))
            {
                using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                {
                    binaryWriter.BaseStream.Position = 0;
                    binaryWriter.Write(version);
                    binaryWriter.Write(requestA);
                    binaryWriter.Write(requestB);
                    binaryWriter.Write(reserved);
                    // It is the offsets that count here, not the names. The 0 from size lands at
                    // offset 4, the crc slot, which is zeroed for the checksum. The 12 from crc
                    // lands at offset 8, the size slot, marking a 12-byte message with no body.
                    binaryWriter.Write(size);
                    binaryWriter.Write(crc);
                    Crc32 calculatedCrc = new Crc32();
                    // The checksum covers all 12 bytes, with the crc slot still zero.
                    calculatedCrc.Update(packet);
                    // The computed checksum overwrites the zeroed crc slot.
                    binaryWriter.BaseStream.Position = 4;
                    binaryWriter.Write((uint)calculatedCrc.Value);
                }
            }

            sslStream.Write(packet);
        }

        /// <summary>
        /// Gets the IP address of the client.
        /// </summary>
        /// <param name="client">TCPClient from which to pull client IP address.</param>
        /// <returns>The client IP address.</returns>
        public IPAddress GetClientIP(TcpClient client)
        {
            Guard.ArgumentNotNull(client, "client");

            // Behind the dual-mode listener, IPv4 clients appear as IPv4-mapped IPv6 addresses.
            return ((IPEndPoint)client.Client.RemoteEndPoint).Address;
        }
    }
}
