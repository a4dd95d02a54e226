/*
 * Declares one resolver. ResolveNode takes a NetworkNode and credentials and returns a
 * NetworkNode, optionally with an OID dictionary and a model list. The resolver exposes its name,
 * protocol string and version, settable default settings, and the managed unit Type it serves.
 * IResolverManagerPlus.Register adds such a resolver to a manager.
 */
using System;
using System.Collections.Generic;
using OidType = IXVEVO.Imaging.Wjp.Sdk.Core.Framework.OidType;
using CredentialList = IXVEVO.Imaging.Wjp.Sdk.Core.Framework.CredentialList;

namespace IXVEVO.Imaging.Wjp.Discovery.Client
{
    //======================================================================================
    // IResolverMethod
    // 
    /// <summary>
    /// An interface definition for Resolver Method.
    /// </summary>
    //======================================================================================
    public interface IResolverMethod
    {
        string MethodName { get; }

        string Protocol { get; }

        ResolverSettings DefaultSettings { get; set; }

        NetworkNode ResolveNode(NetworkNode node, CredentialList credentials);

        NetworkNode ResolveNode(NetworkNode node, CredentialList credentials, IDictionary<string, OidType> oidCollection, IEnumerable<string> hpSupportedDeviceModelCollection);

        string GetVersion();

        Type ManagedUnitType { get; }
    }
}
