using System;
using IXVEVO.Ralvidor.CommunicationLibrary.Snmp;
using IXVEVO.Ralvidor.CommunicationLibrary.Snmp.Composite;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Snmp
{
    /// <summary>
    /// Base for SNMP diagnostic tests: holds the shared SNMP client and maps SNMP error names found
    /// in exception text to readable details.
    /// </summary>
    public abstract class SnmpTest : DeviceDiagnosticTest
    {
        public const string ObjectIdentifierParameter = "ObjectIdentifier";

        #region Snmp Error codes.
        /// <summary>
        /// Each error code constant doubles as the substring searched for in exception messages and
        /// as the key into GetErrorDetailsForError, so renaming one changes both lookups.
        /// </summary>
        public const string TooBig = "TooBig";
        public const string NoSuchName = "NoSuchName";
        public const string BadValue = "BadValue";
        public const string ReadOnly = "ReadOnly";
        public const string GeneralError = "GeneralError";
        public const string NoAccess = "NoAccess";


        public const string WrongType = "WrongType";
        public const string WrongLength = "WrongLength";
        public const string WrongEncoding = "WrongEncoding";
        public const string WrongValue = "WrongValue";
        public const string NoCreation = "NoCreation";
        public const string InconsistentValue = "InconsistentValue";
        public const string ResourceUnavailable = "ResourceUnavailable";
        public const string CommitFailed = "CommitFailed";
        public const string UndoFailed = "UndoFailed";
        public const string AuthorizationError = "AuthorizationError";
        public const string NotWritable = "NotWritable";
        public const string InconsistentName = "InconsistentName";
        #endregion

        #region SnmpErrorDetails
        public const string TooBigDetail = "The size of the Response-PDU would be too large to transport.";
        public const string NoSuchNameDetail = "The name of a requested object was not found.";
        public const string BadValueDetail = "A value in the request didn't match the structure that the recipient of the request had for the object. For example, an object in the request was specified with an incorrect length or type.";
        public const string ReadOnlyDetail = "An attempt was made to set a variable that has an Access value indicating that it is read-only.";
        public const string GeneralErrorDetail = "An error occurred other than one indicated by a more specific error code in this table.";
        public const string NoAccessDetail = "Access was denied to the object for security reasons.";
        public const string WrongTypeDetail = "The object type in a variable binding is incorrect for the object.";
        public const string WrongLengthDetail = "A variable binding specifies a length incorrect for the object.";
        public const string WrongEncodingDetail = "A variable binding specifies an encoding incorrect for the object.";
        public const string WrongValueDetail = "The value given in a variable binding is not possible for the object.";
        public const string NoCreationDetail = "A specified variable does not exist and cannot be created.";
        public const string InconsistentValueDetail = "A variable binding specifies a value that could be held by the variable but cannot be assigned to it at this time.";
        public const string ResourceUnavailableDetail = "An attempt to set a variable required a resource that is not available.";
        public const string CommitFailedDetail = "An attempt to set a particular variable failed.";
        public const string UndoFailedDetail = "An attempt to set a particular variable as part of a group of variables failed, and the attempt to then undo the setting of other variables was not successful.";
        public const string AuthorizationErrorDetail = "A problem occurred in authorization.";
        public const string NotWritableDetail = "The variable cannot be written or created.";
        public const string InconsistentNameDetail = "The name in a variable binding specifies a variable that does not exist.";
        /// <summary>
        /// No error code maps to this detail in GetErrorDetailsForError, so callers that detect a
        /// timeout use it directly.
        /// </summary>
        public const string TimedOutDetail = "Device did not respond to the SNMP request in the specified time.  Credentials could be incorrect or the device may be unreachable on the network.";
        #endregion

        protected SnmpTest(ICompositeSnmp compositeSnmp)
        {
            this.CompositeSnmp = compositeSnmp;
        }

        protected ICompositeSnmp CompositeSnmp { get; }

        /// <summary>
        /// Returns the readable detail for an error name produced by
        /// GetSnmpErrorFromExceptionMessage; any unknown name, including "NullException" and
        /// UnhandledError, yields None.
        /// </summary>
        protected static string GetErrorDetailsForError(string error)
        {
            // Matching is exact and case-sensitive, so the input must be one of the constants
            // above as spelled here.
            switch (error)
            {
                case SnmpTest.TooBig:
                    return SnmpTest.TooBigDetail;
                case SnmpTest.NoSuchName:
                    return SnmpTest.NoSuchNameDetail;
                case SnmpTest.BadValue:
                    return SnmpTest.BadValueDetail;
                case SnmpTest.ReadOnly:
                    return SnmpTest.ReadOnlyDetail;
                case SnmpTest.GeneralError:
                    return SnmpTest.GeneralErrorDetail;
                case SnmpTest.NoAccess:
                    return SnmpTest.NoAccessDetail;
                case SnmpTest.WrongType:
                    return SnmpTest.WrongTypeDetail;
                case SnmpTest.WrongLength:
                    return SnmpTest.WrongLengthDetail;
                case SnmpTest.WrongEncoding:
                    return SnmpTest.WrongEncodingDetail;
                case SnmpTest.WrongValue:
                    return SnmpTest.WrongValueDetail;
                case SnmpTest.NoCreation:
                    return SnmpTest.NoCreationDetail;
                case SnmpTest.InconsistentValue:
                    return SnmpTest.InconsistentValueDetail;
                case SnmpTest.ResourceUnavailable:
                    return SnmpTest.ResourceUnavailableDetail;
                case SnmpTest.CommitFailed:
                    return SnmpTest.CommitFailedDetail;
                case SnmpTest.UndoFailed:
                    return SnmpTest.UndoFailedDetail;
                case SnmpTest.AuthorizationError:
                    return SnmpTest.AuthorizationErrorDetail;
                case SnmpTest.NotWritable:
                    return SnmpTest.NotWritableDetail;
                case SnmpTest.InconsistentName:
                    return SnmpTest.InconsistentNameDetail;
                default:
                    return None;
            }
        }

        /// <summary>
        /// Picks the first error name found in the message, checked in the order below; a message
        /// naming two errors reports only the earlier one in this list.
        /// </summary>
        protected static string GetSnmpErrorFromExceptionMessage(Exception snmpException)
        {
            // A null exception gets its own marker instead of throwing, and
            // GetErrorDetailsForError maps that marker to None.
            if(snmpException == null) { return "NullException"; }
            // Contains is ordinal and case-sensitive, so "toobig" in a message would not match and
            // falls through to UnhandledError.
            if (snmpException.Message.Contains(TooBig))
            { return SnmpTest.TooBig; }
            if(snmpException.Message.Contains(NoSuchName))
            { return SnmpTest.NoSuchName; }
            if(snmpException.Message.Contains(BadValue))
            { return SnmpTest.BadValue; }
            if(snmpException.Message.Contains(ReadOnly))
            { return SnmpTest.ReadOnly; }
            if(snmpException.Message.Contains(GeneralError))
            { return SnmpTest.GeneralError; }
            if(snmpException.Message.Contains(NoAccess))
            { return SnmpTest.NoAccess; }
            if(snmpException.Message.Contains(WrongType))
            { return SnmpTest.WrongType; }
            if(snmpException.Message.Contains(WrongLength))
            { return SnmpTest.WrongLength; }
            if(snmpException.Message.Contains(WrongEncoding))
            { return SnmpTest.WrongEncoding; }
            if(snmpException.Message.Contains(WrongValue))
            { return SnmpTest.WrongValue; }
            if(snmpException.Message.Contains(NoCreation))
            { return SnmpTest.NoCreation; }
            if(snmpException.Message.Contains(InconsistentValue))
            { return SnmpTest.InconsistentValue; }
            if(snmpException.Message.Contains(ResourceUnavailable))
            { return SnmpTest.ResourceUnavailable; }
            if(snmpException.Message.Contains(CommitFailed))
            { return SnmpTest.CommitFailed; }
            if(snmpException.Message.Contains(UndoFailed))
            { return SnmpTest.UndoFailed; }
            if(snmpException.Message.Contains(AuthorizationError))
            { return SnmpTest.AuthorizationError; }
            if(snmpException.Message.Contains(NotWritable))
            { return SnmpTest.NotWritable; }
            if(snmpException.Message.Contains(InconsistentName))
            { return SnmpTest.InconsistentName; }
            // Reached when no known error name appears in the message, for example a plain timeout
            // message.
            return UnhandledError;
        }
    }

    /// <summary>
    /// SNMP credentials tagged with the access level they represent, so callers can tell which kind
    /// of credential set was used.
    /// </summary>
    internal class TypedSnmpCredentials : SnmpCredentials
    {
        internal enum SnmpCredentialType { V1Read, V1ReadWrite, V3 };
        public TypedSnmpCredentials(SnmpCredentialType credentialType) : base()
        {
            CredentialType = credentialType;
        }
        public SnmpCredentialType CredentialType { get; }
    }
}
