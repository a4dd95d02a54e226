// Stand-in for NetToolWorks.Snmp: the SNMPv3 message (RFC 3412) with User-based Security Model parameters (RFC 3414).
using System;
using System.Linq;
using System.Text;

namespace NetToolWorks.Snmp
{
    /// <summary>
    /// An SNMPv3 message: header, USM security parameters and a (possibly encrypted) scoped PDU.
    /// </summary>
    public class SnmpVersion3 : SnmpProtocolBase
    {
        private const int VersionField = 3;
        private const int UserSecurityModel = 3;

        public SnmpVersion3()
        {
            this.Header = new SnmpMessageHeader();
        }

        public SnmpMessageHeader Header { get; }

        /// <summary>Encodes without authentication or privacy (engine discovery).</summary>
        public override byte[] Encode()
        {
            return this.Encode((byte[])null, (byte[])null);
        }

        /// <summary>Encodes with keys localised from the passwords to the header's authoritative engine.</summary>
        public byte[] Encode(string authenticationPassword, string privacyPassword)
        {
            byte[] engineId = this.Header.AuthoritiveEngineInformation.EngineID;
            return this.Encode(
                KeyHelper.CreateAuthenticationKey(authenticationPassword, engineId, this.Header.AuthenticationAlgorithm),
                KeyHelper.CreatePrivacyKey(privacyPassword, engineId, this.Header.AuthenticationAlgorithm, this.Header.PrivacyAlgorithm));
        }

        /// <summary>Encodes with localised keys; the Authentication and Privacy flags apply only where a key and an algorithm are given.</summary>
        public byte[] Encode(byte[] authenticationKey, byte[] privacyKey)
        {
            if (this.PDU == null)
            {
                throw new SnmpException("The message has no PDU.");
            }

            SnmpMessageHeader header = this.Header;
            SnmpAuthoritiveEngineInformation engine = header.AuthoritiveEngineInformation ?? new SnmpAuthoritiveEngineInformation();
            SnmpContextInformation context = header.Context ?? new SnmpContextInformation();
            bool authenticate = (header.MessageFlags & SnmpMessageFlags.Authentication) != 0
                                && header.AuthenticationAlgorithm != SnmpAuthenticationAlgorithm.noAuth && authenticationKey != null;
            bool encrypt = authenticate && (header.MessageFlags & SnmpMessageFlags.Privacy) != 0
                           && header.PrivacyAlgorithm != SnmpPrivacyAlgorithm.None && privacyKey != null;

            byte[] scopedPdu = Ber.Tlv(
                Ber.Sequence,
                Ber.Tlv(Ber.OctetString, context.EngineID ?? engine.EngineID ?? new byte[0]),
                Ber.Tlv(Ber.OctetString, SnmpVariable.ToBytes(context.Name)),
                this.PDU.Encode());

            byte[] privacyParameters = new byte[0];
            byte[] messageData = encrypt
                ? Ber.Tlv(Ber.OctetString, Usm.Encrypt(scopedPdu, privacyKey, header.PrivacyAlgorithm, engine.Boots, engine.Time, out privacyParameters))
                : scopedPdu;

            int digestLength = authenticate ? Usm.DigestLength(header.AuthenticationAlgorithm) : 0;
            byte[][] usmFields =
            {
                Ber.Tlv(Ber.OctetString, engine.EngineID ?? new byte[0]),
                Ber.EncodeInteger(Ber.Integer, engine.Boots),
                Ber.EncodeInteger(Ber.Integer, engine.Time),
                Ber.Tlv(Ber.OctetString, SnmpVariable.ToBytes(header.Username)),
                Ber.Tlv(Ber.OctetString, new byte[digestLength]),
                Ber.Tlv(Ber.OctetString, privacyParameters)
            };
            byte[] usm = Ber.Tlv(Ber.Sequence, usmFields);
            byte[] securityParameters = Ber.Tlv(Ber.OctetString, usm);

            SnmpMessageFlags flags = (authenticate ? SnmpMessageFlags.Authentication : SnmpMessageFlags.None) | (encrypt ? SnmpMessageFlags.Privacy : SnmpMessageFlags.None)
                                     | ((header.MessageFlags & SnmpMessageFlags.Reportable) != 0 ? SnmpMessageFlags.Reportable : SnmpMessageFlags.None);
            byte[] version = Ber.EncodeInteger(Ber.Integer, VersionField);
            byte[] globalData = Ber.Tlv(
                Ber.Sequence,
                Ber.EncodeInteger(Ber.Integer, header.MessageID),
                Ber.EncodeInteger(Ber.Integer, header.MaxSize),
                Ber.Tlv(Ber.OctetString, new[] { (byte)flags }),
                Ber.EncodeInteger(Ber.Integer, UserSecurityModel));
            byte[] content = version.Concat(globalData).Concat(securityParameters).Concat(messageData).ToArray();
            byte[] message = Ber.Tlv(Ber.Sequence, content);

            if (authenticate)
            {
                // The digest is computed over the whole message with a zeroed msgAuthenticationParameters, then put in its place.
                int offset = (message.Length - content.Length) + version.Length + globalData.Length
                             + (securityParameters.Length - usm.Length) + (usm.Length - usmFields.Sum(f => f.Length))
                             + usmFields.Take(4).Sum(f => f.Length) + (usmFields[4].Length - digestLength);
                byte[] digest = Usm.Sign(message, authenticationKey, header.AuthenticationAlgorithm);
                Array.Copy(digest, 0, message, offset, digestLength);
            }

            return message;
        }

        /// <summary>Decodes a message that is not encrypted; its digest, if any, is not checked.</summary>
        public override void Decode(byte[] data)
        {
            this.Decode(data, (engineId, username) => new byte[2][]);
        }

        /// <summary>Decodes, checking the digest and decrypting with keys localised from the passwords to the message's engine.</summary>
        public void Decode(byte[] data, string authenticationPassword, string privacyPassword)
        {
            this.Decode(data, (engineId, username) => new[]
            {
                KeyHelper.CreateAuthenticationKey(authenticationPassword, engineId, this.Header.AuthenticationAlgorithm),
                KeyHelper.CreatePrivacyKey(privacyPassword, engineId, this.Header.AuthenticationAlgorithm, this.Header.PrivacyAlgorithm)
            });
        }

        /// <summary>Decodes, checking the digest and decrypting with localised keys.</summary>
        public void Decode(byte[] data, byte[] authenticationKey, byte[] privacyKey)
        {
            this.Decode(data, (engineId, username) => new[] { authenticationKey, privacyKey });
        }

        /// <summary>Decodes a message whose user is known only from the message: the callback gives that user (or null).</summary>
        internal void Decode(byte[] data, Func<byte[], string, SnmpUser> userFor)
        {
            this.Decode(data, (engineId, username) =>
            {
                SnmpUser user = userFor(engineId, username);
                if (user == null)
                {
                    return new byte[2][];
                }

                this.Header.AuthenticationAlgorithm = user.AuthenticationAlgorithm;
                this.Header.PrivacyAlgorithm = user.PrivacyAlgorithm;
                return new[]
                {
                    KeyHelper.CreateAuthenticationKey(user.AuthenticationPassword, engineId, user.AuthenticationAlgorithm),
                    KeyHelper.CreatePrivacyKey(user.PrivacyPassword, engineId, user.AuthenticationAlgorithm, user.PrivacyAlgorithm)
                };
            });
        }

        private void Decode(byte[] data, Func<byte[], string, byte[][]> keysFor)
        {
            if (data == null)
            {
                throw new SnmpException("No data to decode.");
            }

            BerReader message = new BerReader(data).ReadSequence(Ber.Sequence);
            long version = message.ReadInteger();
            if (version != VersionField)
            {
                throw new SnmpException(string.Format("Expected SNMP version field 3 but found {0}.", version));
            }

            BerReader globalData = message.ReadSequence(Ber.Sequence);
            int messageId = (int)globalData.ReadInteger();
            int maxSize = (int)globalData.ReadInteger();
            byte[] flagBytes = globalData.ReadOctetString();
            var flags = (SnmpMessageFlags)(flagBytes.Length > 0 ? flagBytes[0] & 0x07 : 0);
            if (globalData.ReadInteger() != UserSecurityModel)
            {
                throw new SnmpException("Only the User-based Security Model is supported.");
            }

            BerReader usm = message.ReadSequence(Ber.OctetString).ReadSequence(Ber.Sequence);
            var engine = new SnmpAuthoritiveEngineInformation { EngineID = usm.ReadOctetString() };
            engine.Boots = (int)usm.ReadInteger();
            engine.Time = (int)usm.ReadInteger();
            string username = SnmpVariable.FromBytes(usm.ReadOctetString());
            byte tag;
            int digestOffset;
            byte[] digest = usm.Read(out tag, out digestOffset);
            byte[] privacyParameters = usm.ReadOctetString();

            byte[][] keys = keysFor(engine.EngineID, username);
            if ((flags & SnmpMessageFlags.Authentication) != 0 && keys[0] != null)
            {
                byte[] zeroed = data.ToArray();
                Array.Clear(zeroed, digestOffset, digest.Length);
                if (!Usm.Sign(zeroed, keys[0], this.Header.AuthenticationAlgorithm).SequenceEqual(digest))
                {
                    throw new SnmpException("Authentication failed: the message digest is wrong.");
                }
            }

            BerReader scopedPdu;
            if ((flags & SnmpMessageFlags.Privacy) != 0)
            {
                if (keys[1] == null)
                {
                    throw new SnmpException("The message is encrypted and no privacy key was given.");
                }

                byte[] plain = Usm.Decrypt(message.ReadOctetString(), keys[1], this.Header.PrivacyAlgorithm, engine.Boots, engine.Time, privacyParameters);
                scopedPdu = new BerReader(plain).ReadSequence(Ber.Sequence);
            }
            else
            {
                scopedPdu = message.ReadSequence(Ber.Sequence);
            }

            var context = new SnmpContextInformation { EngineID = scopedPdu.ReadOctetString() };
            context.Name = SnmpVariable.FromBytes(scopedPdu.ReadOctetString());
            this.PDU = CommonPduBase.Decode(scopedPdu);

            this.Header.MessageID = messageId;
            this.Header.MaxSize = maxSize;
            this.Header.MessageFlags = flags;
            this.Header.AuthoritiveEngineInformation = engine;
            this.Header.Username = username;
            this.Header.Context = context;
        }
    }
}
