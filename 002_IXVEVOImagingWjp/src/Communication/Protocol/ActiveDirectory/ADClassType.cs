using System;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.ActiveDirectory
{
    //======================================================================================
    // ADClassType
    // 
    /// <summary>
    /// An enumeration that stores the possible active directory class types.
    /// </summary>
    //======================================================================================
    [Serializable]
    public enum ADClassType
    {
        /// <summary>
        /// Implicit values start at 0, making Domain the default. Adding members anywhere but the
        /// end shifts serialized numbers.
        /// </summary>
        Domain,
        Computer,
        Group,
        Location,
        OU,
        PrintQueue,
        TrustedDomain,
        User,
        UserGroup
    }
}
