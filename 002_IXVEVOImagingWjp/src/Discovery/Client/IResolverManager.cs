/*
 * Declares the registry of resolver methods and the entry point that fills in details for a
 * NetworkNode. Methods can be listed by name or by Guid, fetched one at a time by Guid, or
 * selected by managed unit type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using OidType = IXVEVO.Imaging.Wjp.Sdk.Core.Framework.OidType;
using CredentialList = IXVEVO.Imaging.Wjp.Sdk.Core.Framework.CredentialList;

namespace IXVEVO.Imaging.Wjp.Discovery.Client
{
    //======================================================================================
    // IResolverManager
    // 
    /// <summary>
    /// An interface definition for directing and controlling Resolver.
    /// </summary>
    //======================================================================================
    public interface IResolverManager
    {
        List<string> GetResolverMethods();

        List<Guid> GetResolverMethodsByComponentID();

        IResolverMethod GetResolverMethod(Guid methodUuid);

        NetworkNode ResolveNode(NetworkNode node, CredentialList credentials);

        /// <summary>
        /// Adds the same OID dictionary and model list that the discovery manager's StartDiscovery
        /// accepts.
        /// </summary>
        NetworkNode ResolveNode(NetworkNode node, CredentialList credentials, IDictionary<string, OidType> oidCollection, IEnumerable<string> hpSupportedDeviceModelCollection);

        List<IResolverMethod> GetResolverMethodsForMut(Type managedUnitType);

        //
        // Property to disable external requests to client discovery installation for printqueue management
        //
        bool EnablePCConnectDiscovery { get; set; }
    }
}
