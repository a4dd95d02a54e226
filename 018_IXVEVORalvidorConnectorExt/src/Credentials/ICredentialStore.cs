using System.Collections.Generic;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Connector.Ext.Persist;

namespace IXVEVO.Ralvidor.Connector.Ext.Credentials
{
    /// <summary>
    /// Also serves as the key for storing and looking up a device's credentials. New members go at
    /// the end so existing numeric values stay the same.
    /// </summary>
    public enum DSCredentialsType
    {
        Local,
        Cloud,
        LastGood,
        Global,
        Device,
        GlobalCloud,
        IsvCallback,
        OAuth,
        Default,
        None,
        LastGoodCrossPool
    }

    /// <summary>
    /// Credentials are keyed by the int device document id together with the credential type.
    /// </summary>
    public interface ICredentialStore
    {
        /// <summary>
        /// Deletes a credentials for the device for a given credentials type
        /// </summary>
        /// <param name="deviceDocumentId"></param>
        /// <param name="credentialType"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        bool DeleteCredentials(int deviceDocumentId, DSCredentialsType credentialType, DeviceCredentialsRequest request);

        /// <summary>
        /// Retrieves a stored credential for the device based on the credentials type
        /// </summary>
        /// <param name="deviceDocumentId"></param>
        /// <param name="credentialType"></param>
        /// <returns></returns>
        DeviceCredentials GetCredentials(int deviceDocumentId, DSCredentialsType credentialType);

        /// <summary>
        /// Gets the current cross pool credentials
        /// </summary>
        /// <returns></returns>
        Dictionary<long, DeviceCredentials> GetJamCredentials();

        /// <summary>
        /// Retrieves all stored credentials for the device
        /// </summary>
        /// <param name="deviceDocumentId"></param>
        /// <returns></returns>
        IReadOnlyCollection<DeviceCredentials> GetCredentials(int deviceDocumentId);

        /// <summary>
        /// Stores a given credentials for the device
        /// </summary>
        /// <param name="deviceDocumentId"></param>
        /// <param name="deviceCredentials"></param>
        /// <param name="credentialType"></param>
        /// <returns></returns>
        bool StoreCredentials(int deviceDocumentId, DeviceCredentials deviceCredentials, DSCredentialsType credentialType);

        /// <summary>
        /// Handles storing among pools and jam db
        /// </summary>
        /// <param name="deviceDocumentId"></param>
        /// <param name="incomingDevice"></param>
        /// <returns></returns>
        bool StoreCrossPoolCredentials(int deviceDocumentId, DSDevice incomingDevice);
    }
}
