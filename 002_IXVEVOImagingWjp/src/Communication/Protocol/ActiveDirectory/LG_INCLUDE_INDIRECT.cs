using System;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.ActiveDirectory
{
    //======================================================================================
    // LG_INCLUDE_INDIRECT
    // 
    /// <summary>
    /// The flags of NetUserGetLocalGroups: whether groups the user belongs to indirectly
    /// (through a global group) are returned too.
    /// </summary>
    //======================================================================================
    public enum LG_INCLUDE_INDIRECT
    {
        DISABLED = 0,
        ENABLED = 1
    }
}
