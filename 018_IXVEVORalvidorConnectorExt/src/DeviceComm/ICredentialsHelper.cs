using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Connector.Ext.Credentials;
using IXVEVO.Ralvidor.Connector.Ext.Persist;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    public interface ICredentialsHelper
    {
        void ProcessVerifyItems(
            InternalDeviceResponse internalDeviceResponse,
            DeviceCredentials deviceCredentials,
            DSCredentialsType credentialType);

        // If passed JAM device then this will a) store to local device pool store, and b) store to JAM device pool
        void StoreLastGoodCredentials(DSDevice dsDevice, string deviceHostOrIp, DSCredentialsType key, DeviceCredentials credentials);

        /// <summary>
        /// Takes both a DSCredentialsType store key and a CredentialType; these are two distinct
        /// enums.
        /// </summary>
        void StoreLastGoodCrossPoolCredentials(DSDevice dsDevice, DSCredentialsType credentialStoreType, DeviceCredentials credentials, CredentialType credentialType, string traceData);

        /// <summary>
        /// Setup the credentials for a device action
        /// </summary>
        /// <param name="dsDevice">The device record from DM based on the request, with a URI</param>
        /// <param name="hasVerifyRequests">If the request should go through punchcard/verification processing </param>
        IList<DSCredentialsType> SetupCredentialsPrecedence(DSDevice dsDevice, bool hasVerifyRequests, DeviceIdentifier deviceIdentifier);

        /// <summary>
        /// Gets the credentials for a given request
        /// </summary>
        /// <param name="deviceIdentifier"></param>
        /// <param name="dsDevice"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        Task<DeviceCredentials> GetCredentialsForRequest(DeviceIdentifier deviceIdentifier, DSDevice dsDevice, DSCredentialsType type);

        /// <summary>
        /// Gets the supplied credentials per the credential precedence
        /// </summary>
        /// <param name="dsDevice"></param>
        /// <param name="hasVerifyRequests"></param>
        /// <param name="deviceIdentifier"></param>
        /// <returns></returns>
        Task<Dictionary<DSCredentialsType, DeviceCredentials>> GetCredentials(DSDevice dsDevice, bool hasVerifyRequests, DeviceIdentifier deviceIdentifier);
    }
}
