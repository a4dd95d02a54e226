using System;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.ActiveDirectory
{
    //======================================================================================
    // ADAttributeType
    // 
    /// <summary>
    /// An enumeration of the possible active directory attributes.
    /// </summary>
    //======================================================================================
    [Serializable]
    public enum ADAttributeType
    {
        /// <summary>
        /// Values are implicit, counting from 0 in declaration order. The enum is [Serializable],
        /// so inserting or reordering members changes the stored numbers.
        /// </summary>
        Comment,
        Location,
        Name,
        SAMAccountName,
        Sid,
        PortName,
        DnsHostName,
        DistinguishedName,
        ObjectGUID,
        UserAccountControlDisabled,
        OperatingSystem,
        OperatingSystemVersion,
        /// <summary>
        /// An attribute whose type has not been set.
        /// </summary>
        NotDefined,
        /// <summary>
        /// The LDAP "description" attribute, which a search result holds as Comment.
        /// </summary>
        Description = Comment
    }
}
