#region Namespaces

using System;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

#endregion

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp
{
    /// <summary>
    /// Equality needs both the same MUID and the same community name, yet the hash uses only the
    /// name, so equal objects always hash alike.
    /// </summary>
    [Serializable]
    public class SnmpV1GetCredential : Credential
    {
        private string communityName;

        public SnmpV1GetCredential()
        {
        }
        
        public SnmpV1GetCredential(string communityName)
        {
            this.communityName = communityName;
        }
        
        public string CommunityName
        {
            get { return communityName; }
            set { communityName = value; }
        }

        /// <summary>
        /// If the community name is the same, the credential is considered
        /// to be the same.
        /// </summary>
        /// <param name="obj">
        /// The target object to be compared.
        /// </param>
        /// <returns>
        ///     <c>true</c> if the community name for both SNMPv1 credential
        ///     objects are identical; <c>false</c> otherwise.
        /// </returns>
        public override bool Equals(object obj)
        {
            SnmpV1GetCredential tmpObj = obj as SnmpV1GetCredential;
            if (tmpObj != null)
            {
                // Two credentials with differing MUIDs are never equal, even with identical
                // community names.
                if (this.MUID != tmpObj.MUID)
                {
                    return false;
                }
                else if (this.communityName == tmpObj.communityName)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Serves as a hash function for a particular type. We use
        /// the community name's hashcode for the object's hashcode.
        /// </summary>
        /// <returns>
        /// A hash code for the current community name.
        /// </returns>
        public override int GetHashCode()
        {
            // A null community name hashes to 0, and two null names compare equal here.
            if (this.CommunityName == null)
            {
                return 0;
            }
            return this.CommunityName.GetHashCode();
        }
    }
}
