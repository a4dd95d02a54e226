// Stand-in for NetToolWorks.Snmp: the error-status values of a PDU (RFC 3416).
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// PDU error status. ToString() is parsed by name into the callers' own error enums, so NoError (not its alias
    /// None) must be the name Mono's Enum.ToString gives for 0; the alias is declared first for that reason.
    /// </summary>
    public enum SnmpErrorStatus
    {
        None = 0,
        NoError = None,
        TooBig = 1,
        NoSuchName = 2,
        BadValue = 3,
        ReadOnly = 4,
        GeneralError = 5,
        NoAccess = 6,
        WrongType = 7,
        WrongLength = 8,
        WrongEncoding = 9,
        WrongValue = 10,
        NoCreation = 11,
        InconsistentValue = 12,
        ResourceUnavailable = 13,
        CommitFailed = 14,
        UndoFailed = 15,
        AuthorizationError = 16,
        NotWritable = 17,
        InconsistentName = 18
    }
}
