#region Namespaces

using System;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

#endregion

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp
{
    /// <summary>
    /// Credential for SnmpV2 and SnmpV3
    /// </summary>
    [Serializable]
    public class SnmpV3Credential : Credential
    {
        private string userName;
        
        private string privPassword;
        
        private string authPassword;

        private SnmpV3AuthenticationProtocolType _authProtocolType;

        private SnmpV3PrivacyProtocolType _privacyProtocolType;

        /// <summary>
        /// Default context used whenever no context, or a null context, is supplied to a
        /// constructor.
        /// </summary>
        private string contextstring = "Jetdirect";

        public SnmpV3Credential()
        {
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="username"></param>
        /// <param name="authenticatedPassword"></param>
        /// <param name="privatePassword"></param>
        public SnmpV3Credential(String username, String authenticatedPassword, String privatePassword)
        {
            // The auth and privacy protocol types stay at their enum defaults unless the
            // six-argument constructor or the setters assign them.
            this.userName = username;
            this.privPassword = privatePassword;
            this.authPassword = authenticatedPassword;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="username"></param>
        /// <param name="authenticatedPassword"></param>
        /// <param name="privatePassword"></param>
        /// <param name="context"></param>
        public SnmpV3Credential(String username, String authenticatedPassword, String privatePassword,String context)
            :
            this(username, authenticatedPassword, privatePassword)
        {
            // A null context keeps the default rather than clearing it; the Context setter, by
            // contrast, does accept null.
            if (context != null)
            {
                this.contextstring = context;
            }
        }

        #region 
        /// <summary>
        /// 
        /// </summary>
        /// <param name="username"></param>
        /// <param name="authenticatedPassword"></param>
        /// <param name="privatePassword"></param>
        /// <param name="authProtocolType"></param>
        /// <param name="context"></param>
        /// <param name="privacyProtocolType"></param>
        public SnmpV3Credential(String username, String authenticatedPassword, String privatePassword, SnmpV3AuthenticationProtocolType authProtocolType, SnmpV3PrivacyProtocolType privacyProtocolType, String context)
            :
            this(username, authenticatedPassword, privatePassword, context)
        {
            this._authProtocolType = authProtocolType;
            this._privacyProtocolType = privacyProtocolType;
        }
        #endregion

        public string SnmpUsername
        {
            get { return userName; }
            set { userName = value; }
        }
        
        public string PrivPassword
        {
            get { return privPassword; }
            set { privPassword = value; }
        }
        
        public string AuthPassword
        {
            get { return authPassword; }
            set { authPassword = value; }
        }

        public string Context
        {
            get { return contextstring; }
            set { contextstring = value; }
        }

        public SnmpV3AuthenticationProtocolType AuthProtocolType
        {
            get { return _authProtocolType; }
            set { _authProtocolType = value; }
        }

        public SnmpV3PrivacyProtocolType PrivacyProtocolType
        {
            get { return _privacyProtocolType; }
            set { _privacyProtocolType = value; }
        }

        /// <summary>
        /// If the username, authenticated password and privacy password are
        /// the same, then the credentials are considered to be the same.
        /// </summary>
        /// <param name="obj">
        /// The target object to be compared.
        /// </param>
        /// <returns >      
        ///     <c>true</c> if the username, authenticated password, privacy password, context,
        ///     the protocol and privacy type for both SNMPv3 credential
        ///     objects are identical; <c>false</c> otherwise.
        /// </returns>
        public override bool Equals(object obj)
        {
            SnmpV3Credential tmpObj = obj as SnmpV3Credential;
            if (tmpObj != null)
            {
                // Every field is compared, with MUID first; any one difference makes the
                // credentials unequal.
                if (this.MUID != tmpObj.MUID)
                {
                    return false;
                }
                else if (this.userName != tmpObj.userName)
                {
                    return false;
                }
                else if (this.authPassword != tmpObj.authPassword)
                {
                    return false;
                }
                else if (this.privPassword != tmpObj.privPassword)
                {
                    return false;
                }
                else if (this.contextstring != tmpObj.contextstring)
                {
                    return false;
                }
                else if (this.AuthProtocolType != tmpObj.AuthProtocolType)
                {
                    return false;
                }

                else if (this.PrivacyProtocolType != tmpObj.PrivacyProtocolType)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Serves as a hash function for a particular type. We use the hashcode
        /// from the concatenated values of username, authenticated password, and
        /// privacy password for the object's hashcode.
        /// </summary>
        /// <returns>
        /// A hash code for the current concatenated values of username,
        /// authenticated password, and privacy password.
        /// </returns>
        public override int GetHashCode()
        {
            // The hash covers only the username and passwords, a subset of what Equals compares,
            // so equal objects still hash alike. Concatenation can collide, for example "ab"+"c"
            // and "a"+"bc" give the same string; that costs only hash spread, not correctness.
            // Null parts concatenate as empty strings.
            return (userName 
                + authPassword
                +privPassword).GetHashCode();
}
    }
}
