/*
 * Lists SNMP error conditions, with values counting up from NoError = 0.
 */
using System;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp
{
    //======================================================================================
    // SnmpErrorType Enum
    //
    /// <summary>
    /// Snmp error types.
    /// </summary>
    //======================================================================================
    public enum SnmpErrorType
    {
        /// <summary>
        /// Values 0 through 18 follow the SNMP error-status numbering, so TooBig is 1, GeneralError
        /// is 5 and InconsistentName is 18. BadOid continues at 19.
        /// </summary>
        NoError = 0,
        TooBig, 
        NoSuchName,
        BadValue,
        ReadOnly,
        GeneralError,
        NoAccess,
        WrongType,
        WrongLength,
        WrongEncoding,
        WrongValue,
        NoCreation,
        InconsistentValue,
        ResourceUnavailable,
        CommitFailed,
        UndoFailed,
        AuthorizationError,
        NotWritable,
        InconsistentName,
        BadOid
    }
}
