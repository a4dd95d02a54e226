/*
 * Declares one operation that resolves a network node using a credential list and returns a node
 * collection.
 */
using Microsoft.Win32;
using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Communication;
using IXVEVO.Imaging.Wjp.Communication.Protocol;
using IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Moab.Resolver.Manager
{
    public interface IDeviceMUMResolver
    {
        /// <summary>
        /// The list is passed by ref, so the caller's list reference may be replaced.
        /// </summary>
        NetworkNodeCollection ResolveNode(NetworkNode node, ref CredentialList creds);
    }
}
