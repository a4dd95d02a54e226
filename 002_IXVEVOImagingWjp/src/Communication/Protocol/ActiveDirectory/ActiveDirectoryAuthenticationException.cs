using System;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;
using System.Collections.Specialized;
using System.DirectoryServices;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.ActiveDirectory
{
    /// <summary>
    /// An exception that is thrown when the ActiveDirectoryCredential is not authenticated against the Windows domain
    /// </summary>
    [Serializable]
    public class ActiveDirectoryAuthenticationException : WjpException
    {
        #region Members
        /// <summary>
        /// Fixed key for the domain list in Exception.Data; changing it loses access to data stored
        /// by other builds.
        /// </summary>
        private const string domainCollectionKey = "98A6C024-A41A-40d1-8483-DC1A738DF319";
        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a new instance of the <see cref="ActiveDirectoryAuthenticationException"/> class.
        /// </summary>
        /// <param name="domainCollection">The StringCollection containing all Domain names the user login attempt against.</param>
        public ActiveDirectoryAuthenticationException(StringCollection domainCollection)
            : base("Logon failure: unknown user name or bad password.")
        {
            // Data.Add throws if the key already exists; each constructor adds it exactly once.
            this.Data.Add(domainCollectionKey, domainCollection);
        }

        /// <summary>
        /// Constructs a exception with a specific message.
        /// </summary>
        /// <param name="domainCollection">The StringCollection containing all Domain names the user login attempt against.</param>
        /// <param name="message">Additional exception message to be included.</param>
        public ActiveDirectoryAuthenticationException(StringCollection domainCollection, string message)
            : base(message)
        {
            this.Data.Add(domainCollectionKey, domainCollection);
        }

        /// <summary>
        /// Constructs a exception with an additional exception data.
        /// </summary>
        /// <param name="domainCollection">The StringCollection containing all Domain names the user login attempt against.</param>
        /// <param name="message">Additional exception message to be included.</param>
        /// <param name="e">An exception the occurred while login was performed.</param>
        public ActiveDirectoryAuthenticationException(StringCollection domainCollection, string message, Exception e)
            : base(message, e)
        {
            this.Data.Add(domainCollectionKey, domainCollection);
        }

        /// <summary>
        /// Remoting constructor
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected ActiveDirectoryAuthenticationException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
        #endregion

        /// <summary>
        /// Gets the DomainCollection that is saved with the exception.
        /// </summary>
        public StringCollection DomainCollection
        {
            get 
            { 
                // Exceptions built through the serialization constructor may lack the key, so an
                // empty collection is returned instead of null.
                if ( this.Data.Contains(domainCollectionKey) ) 
                {
                    return (StringCollection)this.Data[domainCollectionKey];
                }
                else
                {
                    return new StringCollection();
                }
            }
        }
    }
}
