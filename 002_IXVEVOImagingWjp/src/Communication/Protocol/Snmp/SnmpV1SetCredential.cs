#region Namespaces

using System;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

#endregion

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp
{
    /// <summary>
    /// Equality needs both the same MUID and the same community name; the hash uses only the name,
    /// which keeps equal objects hashing alike.
    /// </summary>
    [Serializable]
    public class SnmpV1SetCredential : Credential
    {
        private string communityName;

        public SnmpV1SetCredential()
        {
        }

        public SnmpV1SetCredential(string communityName)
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
            SnmpV1SetCredential tmpObj = obj as SnmpV1SetCredential;
            if (tmpObj != null)
            {
                // Differing MUIDs always make the credentials unequal, whatever the community
                // name.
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
            // A null community name hashes to 0, matching Equals treating two nulls as equal.
            if (this.CommunityName == null)
            {
                return 0;
            }
            return this.CommunityName.GetHashCode();
        }
    }
}
