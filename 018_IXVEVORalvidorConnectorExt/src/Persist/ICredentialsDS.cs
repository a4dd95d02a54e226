using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Connector.Ext.Credentials;
using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Connector.Ext.Persist
{
    /// <summary>
    /// Store for device credentials, keyed by the device's document id and credentials type; the
    /// store is disposable.
    /// </summary>
    public interface ICredentialsDS : System.IDisposable
    {
        /// <summary>
        /// Delete device credentials
        /// </summary>
        bool DeleteCredentials(int deviceDocumentId, DSCredentialsType credentialsType);

        /// <summary>
        /// Delete credentials for a particular device
        /// </summary>
        bool DeleteCredentials(int deviceDocumentId, DSCredentialsType credentialsType, CredentialType subtype);

        /// <summary>
        /// Create or update a credential store based on whether the credentials
        /// currently exist in our database or not.
        /// </summary>
        bool UpdateCredentials(DeviceDSCredentials credentials, bool isDeleteCredentials);

        /// <summary>
        /// Retrieve all of the credential stores in our database
        /// </summary>
        IReadOnlyCollection<DeviceDSCredentials> RetrieveCredentials();

        /// <summary>
        /// Retrieve credentials for a specific device
        /// </summary>
        IReadOnlyCollection<DeviceDSCredentials> RetrieveCredentials(int deviceDocumentId);

        /// <summary>
        /// Retrieve credentials for a specific device based on the type of credentials.
        /// </summary>
        DeviceDSCredentials RetrieveCredentials(int deviceDocumentId, DSCredentialsType dsCredentialsType);

        /// <summary>
        /// Retrieves an existing entropy key record or returns null
        /// </summary>
        DSEntropy RetrieveEntropy();

        /// <summary>
        /// Retrieve all device credentials
        /// </summary>
        IReadOnlyCollection<DeviceDSCredentials> RetrieveJamCredentials();

        /// <summary>
        /// Drop the credentials data store
        /// </summary>
        void DropCollection();
    }
}
