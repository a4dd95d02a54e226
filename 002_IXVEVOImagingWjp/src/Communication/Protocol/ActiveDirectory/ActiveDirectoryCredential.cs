using System;
using System.Security.Permissions;
using System.DirectoryServices;
using System.Diagnostics.CodeAnalysis;
using IXVEVO.Imaging.Wjp.Communication.Protocol.Windows;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;
using System.Security.Authentication;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.ActiveDirectory
{
    /// <summary>
    /// This class encapsulates a Domain credential which may be used for Active Directory query or for WMI query for WCOS devices.
    /// The credential consists of the username, password and the domain.
    /// </summary>
    [Serializable]
    public class ActiveDirectoryCredential : WindowsCredential
    {
        /// <summary>
        /// Constructs a new instance of the ActiveDirectory.ActiveDirectoryCredential class.
        /// </summary>
        public ActiveDirectoryCredential()
        {

        }

        /// <summary>
        /// Constructs a new instance of the ActiveDirectory.ActiveDirectoryCredential class.
        /// </summary>
        /// <param name="username">A user name with a permission to access Active Directory or WMI.</param>
        /// <param name="password">The user password.</param>
        public ActiveDirectoryCredential(string username, string password)
            : base(username, password)
        {

        }
    }

}
