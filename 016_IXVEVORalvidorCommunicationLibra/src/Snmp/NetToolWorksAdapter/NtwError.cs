using System.Collections.Generic;
using NetToolWorks.Snmp;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter
{
    // An adapter for the NetToolsWorks error objects
    public class NtwError : ISnmpError
    {
        /// <summary>
        /// Translates this library's error statuses into the underlying library's; a status without
        /// an entry throws KeyNotFoundException on indexed lookup.
        /// </summary>
        internal static Dictionary<SnmpErrorStatus, NetToolWorks.Snmp.SnmpErrorStatus> ErrorStatusToNtwErrorStatus =
            new Dictionary<SnmpErrorStatus, NetToolWorks.Snmp.SnmpErrorStatus>
        {
            { SnmpErrorStatus.AuthorizationError, NetToolWorks.Snmp.SnmpErrorStatus.AuthorizationError },
            { SnmpErrorStatus.BadValue, NetToolWorks.Snmp.SnmpErrorStatus.BadValue },
            { SnmpErrorStatus.CommitFailed, NetToolWorks.Snmp.SnmpErrorStatus.CommitFailed },
            { SnmpErrorStatus.GeneralError, NetToolWorks.Snmp.SnmpErrorStatus.GeneralError },
            { SnmpErrorStatus.InconsistentName, NetToolWorks.Snmp.SnmpErrorStatus.InconsistentName },
            { SnmpErrorStatus.InconsistentValue, NetToolWorks.Snmp.SnmpErrorStatus.InconsistentValue },
            { SnmpErrorStatus.NoAccess, NetToolWorks.Snmp.SnmpErrorStatus.NoAccess },
            { SnmpErrorStatus.NoCreation, NetToolWorks.Snmp.SnmpErrorStatus.NoCreation },
            { SnmpErrorStatus.NoError, NetToolWorks.Snmp.SnmpErrorStatus.NoError },
            { SnmpErrorStatus.NoSuchName, NetToolWorks.Snmp.SnmpErrorStatus.NoSuchName },
            { SnmpErrorStatus.NotWritable, NetToolWorks.Snmp.SnmpErrorStatus.NotWritable },
            { SnmpErrorStatus.ReadOnly, NetToolWorks.Snmp.SnmpErrorStatus.ReadOnly },
            { SnmpErrorStatus.ResourceUnavailable, NetToolWorks.Snmp.SnmpErrorStatus.ResourceUnavailable },
            { SnmpErrorStatus.TooBig, NetToolWorks.Snmp.SnmpErrorStatus.TooBig },
            { SnmpErrorStatus.UndoFailed, NetToolWorks.Snmp.SnmpErrorStatus.UndoFailed },
            { SnmpErrorStatus.WrongEncoding, NetToolWorks.Snmp.SnmpErrorStatus.WrongEncoding },
            { SnmpErrorStatus.WrongLength, NetToolWorks.Snmp.SnmpErrorStatus.WrongLength },
            { SnmpErrorStatus.WrongType, NetToolWorks.Snmp.SnmpErrorStatus.WrongType },
            { SnmpErrorStatus.WrongValue, NetToolWorks.Snmp.SnmpErrorStatus.WrongValue }
        };

        /// <summary>
        /// The reverse of the mapping above; both tables must gain or lose entries together so a
        /// status survives a round trip.
        /// </summary>
        internal static Dictionary<NetToolWorks.Snmp.SnmpErrorStatus, SnmpErrorStatus> NtwErrorStatusToErrorStatus =
            new Dictionary<NetToolWorks.Snmp.SnmpErrorStatus, SnmpErrorStatus>
        {
            { NetToolWorks.Snmp.SnmpErrorStatus.AuthorizationError, SnmpErrorStatus.AuthorizationError },
            { NetToolWorks.Snmp.SnmpErrorStatus.BadValue, SnmpErrorStatus.BadValue },
            { NetToolWorks.Snmp.SnmpErrorStatus.CommitFailed, SnmpErrorStatus.CommitFailed },
            { NetToolWorks.Snmp.SnmpErrorStatus.GeneralError, SnmpErrorStatus.GeneralError },
            { NetToolWorks.Snmp.SnmpErrorStatus.InconsistentName, SnmpErrorStatus.InconsistentName },
            { NetToolWorks.Snmp.SnmpErrorStatus.InconsistentValue, SnmpErrorStatus.InconsistentValue },
            { NetToolWorks.Snmp.SnmpErrorStatus.NoAccess, SnmpErrorStatus.NoAccess },
            { NetToolWorks.Snmp.SnmpErrorStatus.NoCreation, SnmpErrorStatus.NoCreation },
            { NetToolWorks.Snmp.SnmpErrorStatus.NoError, SnmpErrorStatus.NoError },
            { NetToolWorks.Snmp.SnmpErrorStatus.NoSuchName, SnmpErrorStatus.NoSuchName },
            { NetToolWorks.Snmp.SnmpErrorStatus.NotWritable, SnmpErrorStatus.NotWritable },
            { NetToolWorks.Snmp.SnmpErrorStatus.ReadOnly, SnmpErrorStatus.ReadOnly },
            { NetToolWorks.Snmp.SnmpErrorStatus.ResourceUnavailable, SnmpErrorStatus.ResourceUnavailable },
            { NetToolWorks.Snmp.SnmpErrorStatus.TooBig, SnmpErrorStatus.TooBig },
            { NetToolWorks.Snmp.SnmpErrorStatus.UndoFailed, SnmpErrorStatus.UndoFailed },
            { NetToolWorks.Snmp.SnmpErrorStatus.WrongEncoding, SnmpErrorStatus.WrongEncoding },
            { NetToolWorks.Snmp.SnmpErrorStatus.WrongLength, SnmpErrorStatus.WrongLength },
            { NetToolWorks.Snmp.SnmpErrorStatus.WrongType, SnmpErrorStatus.WrongType },
            { NetToolWorks.Snmp.SnmpErrorStatus.WrongValue, SnmpErrorStatus.WrongValue }
        };

        /// <summary>
        /// Position of the variable that caused the error, as reported by the agent.
        /// </summary>
        public int Index { get; set; }

        public SnmpErrorStatus Status { get; set; }
    }
}
