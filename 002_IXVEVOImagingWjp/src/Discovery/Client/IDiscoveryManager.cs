/*
 * Declares the entry point for network discovery. QuickFind looks up one device by address or host
 * name and returns a NetworkNode, while StartDiscovery launches a run identified by a
 * caller-supplied Guid. That same Guid is the key for StopDiscovery, GetDiscoverySettings and
 * GetDiscoveryState, and GetDiscoveries lists those ids.
 */
using System;
using System.Collections;
using System.Net;
using OidType = IXVEVO.Imaging.Wjp.Sdk.Core.Framework.OidType;
using CredentialList = IXVEVO.Imaging.Wjp.Sdk.Core.Framework.CredentialList;
using System.Collections.Generic;

namespace IXVEVO.Imaging.Wjp.Discovery.Client
{
    //======================================================================================
    // IDiscoveryManager
    // 
    /// <summary>
    /// An interface definition for directing and controlling Discovery.
    /// </summary>
    //======================================================================================
    public interface IDiscoveryManager
    {
        string QuickFindMethodName { get; }

        /// <summary>
        /// Each QuickFind form has a twin that adds a Guid reason. Apart from that, the address and
        /// host-name forms take the same credentials and managedUnitType.
        /// </summary>
        NetworkNode QuickFind(IPAddress address, CredentialList credentials, Type managedUnitType);

        NetworkNode QuickFind(IPAddress address, CredentialList credentials, Type managedUnitType, Guid reason);

        NetworkNode QuickFind(string hostname, CredentialList credentials, Type managedUnitType);

        NetworkNode QuickFind(string hostname, CredentialList credentials, Type managedUnitType, Guid reason);

        ArrayList GetDiscoveryMethods();

        IDiscoveryMethod GetDiscoveryMethod(Guid methodName);

        void StartDiscovery(DiscoverySettingsCollection settings, Guid id, CredentialList credentials);

        /// <summary>
        /// The OID dictionary maps each OID string to an SDK OidType.
        /// </summary>
        void StartDiscovery(DiscoverySettingsCollection settings, Guid id, CredentialList credentials, IDictionary<string, OidType> oidCollection, IEnumerable<string> hpSupportedDeviceModelCollection);

        void StopDiscovery(Guid discoveryId);

        Guid[] GetDiscoveries();

        DiscoverySettingsCollection GetDiscoverySettings(Guid id);

        IListenerDiscovery[] GetListenerDiscoveries();

        DiscoveryState GetDiscoveryState(Guid id);

        void SetProtocol(Protocol protocol, bool enabled);

        bool GetProtocol(Protocol protocol);

        void DeleteNetworkNode(IPAddress ipv4Addr);
    }
}
