/*
 * Lists SNMP error statuses alphabetically. NoError sits in the middle, so the default value is
 * AuthorizationError rather than success, and the numeric values differ from the protocol's codes.
 */
namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    public enum SnmpErrorStatus
    {
        AuthorizationError,

        BadValue,

        CommitFailed,

        GeneralError,

        InconsistentName,

        InconsistentValue,

        NoAccess,

        NoCreation,

        NoError,

        NoSuchName,

        NotWritable,

        ReadOnly,

        ResourceUnavailable,

        TooBig,

        UndoFailed,

        WrongEncoding,

        WrongLength,

        WrongType,

        WrongValue
    }
}
