namespace IXVEVO.Ralvidor.Common.AvatarClient.RestEntities.Signaling
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Text;

    using Newtonsoft.Json;

    /// <summary>
    /// Initializes a signal request folr the connector library.
    /// </summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1649:FileHeaderFileNameDocumentationMustMatchFileName", Justification = "This feels uncommonly cohesive considering how many types there are in the file.")]
    public class SignalRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SignalRequest"/> class. 
        /// </summary>
        public SignalRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SignalRequest"/> class. 
        /// </summary>
        /// <param name="collectionId">
        /// The collection id.
        /// </param>
        /// <param name="cloudId">
        /// The cloud id.
        /// </param>
        /// <param name="acks">
        /// The acks.
        /// </param>
        /// <param name="descriptor">
        /// The descriptor.
        /// </param>
        /// <param name="timestamp">
        /// The timestamp.
        /// </param>
        /// <param name="signatureKey">
        /// The signature key.
        /// </param>
        public SignalRequest(string collectionId, string cloudId, byte[] acks, int descriptor, long timestamp, string signatureKey)
        {
            // The arrays and strings are stored by reference; later changes to the caller's acks
            // array show through here.
            this.CollectionId = collectionId;
            this.CloudId = cloudId;
            this.Acks = acks;
            this.Descriptor = descriptor;
            this.Timestamp = timestamp;
            this.SignatureKey = signatureKey;
        }

        /// <summary>
        /// Gets or sets the acks.
        /// </summary>
        public byte[] Acks { get; set; }

        /// <summary>
        /// Gets or sets the cloud id.
        /// </summary>
        public string CloudId { get; set; }

        /// <summary>
        /// Gets or sets the collection id.
        /// </summary>
        public string CollectionId { get; set; }

        /// <summary>
        /// Gets or sets the descriptor.
        /// </summary>
        public int Descriptor { get; set; }

        /// <summary>
        /// Gets or sets the signature key.
        /// </summary>
        public string SignatureKey { get; set; }

        /// <summary>
        /// Gets or sets the timestamp.
        /// </summary>
        public long Timestamp { get; set; }

        /// <summary>
        /// Gets the signature key as bytes.
        /// </summary>
        /// <returns>Bytes of signature key in UTF-8 encoding.</returns>
        public byte[] SignatureKeyAsBytes()
        {
            // A null key gives an empty array rather than an exception.
            if (SignatureKey == null)
            {
                return new byte[0];
            }

            // UTF-8 is variable-width, so the byte count can exceed SignatureKey.Length; for
            // example, "é" becomes 2 bytes.
            return Encoding.UTF8.GetBytes(SignatureKey);
        }
    }

    /// <summary>
    /// The field info.
    /// </summary>
    public class FieldInfo
    {
        /// <summary>
        /// Gets or sets the field type.
        /// </summary>
        public FieldType FieldType { get; set; }

        /// <summary>
        /// Gets or sets the value length.
        /// </summary>
        public int ValueLength { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public byte[] Value { get; set; }

        /// <summary>
        /// Compute the offset to move forward for the next field for this field.
        /// </summary>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        public int ComputeOffset()
        {
            // Header size for this field: a length up to 5 fits in a one-byte header, while a
            // longer one needs the two-byte form. For example, length 5 gives 1 and the next field
            // starts 6 bytes on; length 32 gives 2 and the next field starts 34 bytes on.
            return this.ValueLength > FieldType.ShortFormatLength ? 2 : 1;
        }
    }

    /// <summary>
    /// The field type.
    /// </summary>
    [ImmutableObject(true)]
    public class FieldType
    {
        /// <summary>
        /// The short format length.
        /// </summary>
        public const int ShortFormatLength = 5;

        /// <summary>
        /// The null field.
        /// </summary>
        public static readonly FieldType Null = new FieldType(0, 0);

        /// <summary>
        /// The version.
        /// </summary>
        public static readonly FieldType Version = new FieldType(1, 1);

        /// <summary>
        /// The collection id.
        /// </summary>
        public static readonly FieldType CollectionId = new FieldType(2, 4);

        /// <summary>
        /// The command.
        /// </summary>
        public static readonly FieldType Command = new FieldType(3, 5);

        /// <summary>
        /// The return code.
        /// </summary>
        public static readonly FieldType ReturnCode = new FieldType(4, 1);

        /// <summary>
        /// The signature hmac sha 256.
        /// </summary>
        public static readonly FieldType SignatureHmacSha256 = new FieldType(5, 12);

        /// <summary>
        /// The cloud printer id.
        /// </summary>
        public static readonly FieldType CloudPrinterId = new FieldType(6, 32);

        /// <summary>
        /// The device descriptor.
        /// </summary>
        public static readonly FieldType DeviceDescriptor = new FieldType(7, 4);

        /// <summary>
        /// The epoc time last valid reply received.
        /// </summary>
        public static readonly FieldType EpocTimeLastValidReplyReceived = new FieldType(8, 5);

        /// <summary>
        /// The epoc time current reply.
        /// </summary>
        public static readonly FieldType EpocTimeCurrentReply = new FieldType(9, 5);

        /// <summary>
        /// The current epoc time.
        /// </summary>
        public static readonly FieldType CurrentEpocTime = new FieldType(10, 5);

        /// <summary>
        /// The collection content.
        /// </summary>
        public static readonly FieldType CollectionContent = new FieldType(11, 400);

        /// <summary>
        /// The application flags.
        /// </summary>
        public static readonly FieldType ApplicationFlags = new FieldType(12, 5);

        /// <summary>
        /// The printer status.
        /// </summary>
        public static readonly FieldType PrinterStatus = new FieldType(13, 5);

        /// <summary>
        /// The reply expiration.
        /// </summary>
        public static readonly FieldType ReplyExpiration = new FieldType(14, 2);

        /// <summary>
        /// The signature gcm
        /// </summary>
        public static readonly FieldType SignatureGcm = new FieldType(15, 12);

        /// <summary>
        /// The encrypted block.
        /// </summary>
        public static readonly FieldType EncryptedBlock = new FieldType(16, 16);

        /// <summary>
        /// The padding.
        /// </summary>
        public static readonly FieldType Padding = new FieldType(17, 16);

        /// <summary>
        /// The application flack ack.
        /// </summary>
        public static readonly FieldType ApplicationFlackAck = new FieldType(18, 5);

        /// <summary>
        /// The reserved.
        /// </summary>
        public static readonly FieldType Reserved = new FieldType(19, 0);

        /// <summary>
        /// The unknown.
        /// </summary>
        public static readonly FieldType Unknown = new FieldType(255, 0);

        /// <summary>
        /// The internal binary value.
        /// </summary>
        private readonly uint internalBinaryValue;

        /// <summary>
        /// The internal max length.
        /// </summary>
        private readonly int internalMaxLength;

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldType"/> class. 
        /// </summary>
        /// <param name="binaryValue">
        /// The binary value.
        /// </param>
        /// <param name="maxLength">
        /// The max length.
        /// </param>
        private FieldType(uint binaryValue, int maxLength)
        {
            // The constructor is private, so the static fields are the only instances. That is why
            // TLVEncoder and SignalResponse can compare field types with == by reference.
            this.internalBinaryValue = binaryValue;
            this.internalMaxLength = maxLength;
        }

        /// <summary>
        /// Gets the values.
        /// </summary>
        public static IEnumerable<FieldType> Values
        {
            get
            {
                // GetFieldType searches only this list, so a new field type must be added here or
                // it parses as Unknown. Binary values must stay unique, because the first match
                // wins.
                yield return Null;
                yield return Version;
                yield return CollectionId;
                yield return Command;
                yield return ReturnCode;
                yield return SignatureHmacSha256;
                yield return CloudPrinterId;
                yield return DeviceDescriptor;
                yield return EpocTimeLastValidReplyReceived;
                yield return EpocTimeCurrentReply;
                yield return CurrentEpocTime;
                yield return CollectionContent;
                yield return ApplicationFlags;
                yield return PrinterStatus;
                yield return ReplyExpiration;
                yield return SignatureGcm;
                yield return EncryptedBlock;
                yield return Padding;
                yield return ApplicationFlackAck;
                yield return Reserved;
                yield return Unknown;
            }
        }

        /// <summary>
        /// Gets the binary value.
        /// </summary>
        [CLSCompliant(false)]
        public uint BinaryValue
        {
            // The encoder shifts this value left by 3 into one header byte, so only values 0 to 31
            // survive in the five type bits.
            get
            {
                return this.internalBinaryValue;
            }
        }

        /// <summary>
        /// Gets the length.
        /// </summary>
        public int MaxLength
        {
            get
            {
                // TLVEncoder.GetKey enforces this limit for every type except EncryptedBlock. A
                // limit of 0 allows only an empty value.
                return this.internalMaxLength;
            }
        }

        /// <summary>
        /// The get field type.
        /// </summary>
        /// <param name="binaryValue">
        /// The binary value.
        /// </param>
        /// <returns>
        /// The <see cref="FieldType"/>.
        /// </returns>
        public static FieldType GetFieldType(int binaryValue)
        {
            // BinaryValue is a uint and binaryValue is an int, so both widen to long for the
            // comparison; a negative argument never matches and yields Unknown.
            foreach (FieldType value in Values)
            {
                if (value.BinaryValue == binaryValue)
                {
                    return value;
                }
            }

            return Unknown;
        }
    }

    /// <summary>
    /// A SignalResponse.
    /// </summary>
    public class SignalResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SignalResponse"/> class. 
        /// </summary>
        /// <param name="returnCode">
        /// The return code.
        /// </param>
        public SignalResponse(SignalReturnCode returnCode)
            : this()
        {
            // Chaining to this() guarantees CollectionBitmap exists. ReturnCode stays null unless
            // a ReturnCode field is parsed, and TLVParser relies on that null.
            this.ReturnCode = returnCode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SignalResponse"/> class. 
        /// </summary>
        public SignalResponse()
        {
            // The setter is private and only ever assigned here, so CollectionBitmap is never
            // null.
            this.CollectionBitmap = new Dictionary<int, byte[]>();
        }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the collection id.
        /// </summary>
        public string CollectionId { get; set; }

        /// <summary>
        /// Gets or sets the return code.
        /// </summary>
        public SignalReturnCode ReturnCode { get; set; }

        /// <summary>
        /// Gets or sets the reply timestamp.
        /// </summary>
        public long ReplyTimestamp { get; set; }

        /// <summary>
        /// Gets or sets the current time.
        /// </summary>
        public long CurrentTime { get; set; }

        /// <summary>
        /// Gets the collection bitmap.
        /// </summary>
        public IDictionary<int, byte[]> CollectionBitmap { get; private set; }

        /// <summary>
        /// Set member from field info.
        /// </summary>
        /// <param name="fieldInfo">
        /// The field info.
        /// </param>
        public void SetMemberFromFieldInfo(FieldInfo fieldInfo)
        {
            SignalingUtilities.CheckForNull(fieldInfo, "fieldInfo");
            FieldType type = fieldInfo.FieldType;

            // Field types not listed below are ignored here. The encrypted block, tag, flags and
            // content are collected by TLVParser instead.
            if (type == FieldType.Version)
            {
                this.Version = Encoding.UTF8.GetString(fieldInfo.Value);
            }
            else if (type == FieldType.CollectionId)
            {
                this.CollectionId = Encoding.UTF8.GetString(fieldInfo.Value);
            }
            else if (type == FieldType.EpocTimeCurrentReply)
            {
                // TLVParser later turns ReplyTimestamp back into 8 bytes for the decryption IV, so
                // this conversion must round-trip the value exactly.
                this.ReplyTimestamp = SignalingUtilities.ToLong(fieldInfo.Value);
            }
            else if (type == FieldType.CurrentEpocTime)
            {
                this.CurrentTime = SignalingUtilities.ToLong(fieldInfo.Value);
            }
            else if (type == FieldType.ReturnCode)
            {
                // An unrecognised code maps to Unknown rather than null, so any ReturnCode field
                // makes ReturnCode non-null.
                var returnCode = SignalReturnCode.GetReturnCode(SignalingUtilities.ToInt(fieldInfo.Value));
                this.ReturnCode = returnCode;
            }
        }
    }

    /// <summary>
    /// The signal return code.
    /// </summary>
    [ImmutableObject(true)]
    public class SignalReturnCode
    {
        /// <summary>
        /// Gets the OK.
        /// </summary>
        public static readonly SignalReturnCode Ok = new SignalReturnCode("OK", 1);

        /// <summary>
        /// Gets the no update.
        /// </summary>
        public static readonly SignalReturnCode NoUpdate = new SignalReturnCode("No_Update", 2);

        /// <summary>
        /// Gets the syntax error.
        /// </summary>
        public static readonly SignalReturnCode SyntaxError = new SignalReturnCode("Syntax_Error", 129);

        /// <summary>
        /// Gets the signature mismatch.
        /// </summary>
        public static readonly SignalReturnCode SignatureMismatch = new SignalReturnCode("Signature_Mismatch", 130);

        /// <summary>
        /// Gets the version unsupported.
        /// </summary>
        public static readonly SignalReturnCode VersionUnsupported = new SignalReturnCode("Version_Unsupported", 131);

        /// <summary>
        /// Gets the collection unknown.
        /// </summary>
        public static readonly SignalReturnCode CollectionUnknown = new SignalReturnCode("Collection_Unknown", 132);

        /// <summary>
        /// Gets the server unavailable.
        /// </summary>
        public static readonly SignalReturnCode ServerUnavailable = new SignalReturnCode("Server_Unavailable", 133);

        /// <summary>
        /// Gets the unknown cp id.
        /// </summary>
        public static readonly SignalReturnCode UnknownCpid = new SignalReturnCode("Unknown_CpId", 134);

        /// <summary>
        /// Gets the unknown.
        /// </summary>
        public static readonly SignalReturnCode Unknown = new SignalReturnCode("unknown", 255);

        /// <summary>
        /// The internal name.
        /// </summary>
        private readonly string internalName;

        /// <summary>
        /// The internal value.
        /// </summary>
        private readonly int internalValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="SignalReturnCode"/> class. 
        /// </summary>
        /// <param name="newName">
        /// The new name.
        /// </param>
        /// <param name="newValue">
        /// The new value.
        /// </param>
        private SignalReturnCode(string newName, int newValue)
        {
            this.internalName = newName;
            this.internalValue = newValue;
        }

        /// <summary>
        /// Gets the values.
        /// </summary>
        public static IEnumerable<SignalReturnCode> Values
        {
            get
            {
                yield return Ok;
                yield return NoUpdate;
                yield return SyntaxError;
                yield return SignatureMismatch;
                yield return VersionUnsupported;
                yield return CollectionUnknown;
                yield return ServerUnavailable;
                yield return UnknownCpid;
                yield return Unknown;
            }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name
        {
            get
            {
                return this.internalName;
            }
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public int Value
        {
            get
            {
                return this.internalValue;
            }
        }

        /// <summary>
        /// The get return code.
        /// </summary>
        /// <param name="binaryValue">
        /// The binary value.
        /// </param>
        /// <returns>
        /// The <see cref="SignalReturnCode"/>.
        /// </returns>
        public static SignalReturnCode GetReturnCode(int binaryValue)
        {
            // Unmatched values return Unknown, so a wire value of 255 and an unlisted value cannot
            // be told apart.
            foreach (SignalReturnCode value in Values)
            {
                if (value.Value == binaryValue)
                {
                    return value;
                }
            }

            return Unknown;
        }
    }

    /// <summary>
    /// The signal set.
    /// </summary>
    public class SignalSet
    {
        /// <summary>
        /// Gets or sets the signal type.
        /// </summary>
        [JsonProperty(PropertyName = "signal_type")]
        public string SignalType { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public bool Value { get; set; }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }
    }
}
