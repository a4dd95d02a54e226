/*
 * Declares the contract for resolving a network node over SNMP. Each operation has a version 1
 * form that takes a community name or v1 credential and a version 3 form that takes a v3
 * credential. The resolve methods return a node collection, and the TryGet methods return a bool
 * with the query result passed back through an out parameter.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Runtime.ConstrainedExecution;

using NetToolWorks.Snmp;

using IXVEVO.Imaging.Wjp.Communication;
using IXVEVO.Imaging.Wjp.Communication.Protocol;
using IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp;
using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Moab.Resolver
{
    public interface ISnmpResolver
    {

        bool IsOneWattCheckNeeded { set; get; }
        bool TryGet(IPV4Address address, string oid, string communityName, out SnmpResults snmpResults);

        NetworkNodeCollection ResolveNodeV1(NetworkNode node, SnmpV1GetCredential v1Cred);
        NetworkNodeCollection ResolveNodeV3(NetworkNode node, SnmpV3Credential v3Cred);

        /// <summary>
        /// These overloads also take an OID-to-type map and a list of model strings.
        /// </summary>
        NetworkNodeCollection ResolveNodeV1(NetworkNode node, SnmpV1GetCredential v1Cred, IDictionary<string, OidType> oidCollection, IEnumerable<string> hpSupportedDeviceModelCollection);
        NetworkNodeCollection ResolveNodeV3(NetworkNode node, SnmpV3Credential v3Cred, IDictionary<string, OidType> oidCollection, IEnumerable<string> hpSupportedDeviceModelCollection);

        bool TryGet(IPV4Address address, string oid, SnmpV3Credential v3Credential, out SnmpResults snmpResults);

    }
}
