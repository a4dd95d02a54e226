/*
 * Sends SNMPv3 get, get-next, set and walk requests through a manager built by the shared
 * NetToolWorks factory, and passes each request through one wrapper. The wrapper turns a
 * reflection failure raised while a cryptography algorithm is being created into a logged
 * EapSnmpV3FipsComplianceException. All other exceptions pass up unchanged.
 */
using NetToolWorks.Snmp;
using NetToolWorks.Snmp.Management;
using System;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;

namespace EapNetworkLib
{
    /// <summary>
    /// Snmp Protocol Version 3 implementation of the generic Snmp manager.
    /// </summary>
    public class SnmpNtwV3Manager : SnmpNtwManagerBase, IEapSnmpProtocolManager
    {
        public SnmpNtwV3Manager(
            string username,
            string authenticationPassword,
            SnmpAuthenticationAlgorithm authenticationAlgorithm,
            string privacyPassword,
            SnmpPrivacyAlgorithm privacyAlgorithm,
            SnmpContextInformation context,
            IPEndPoint localEndPoint)
        {
            // The manager is built once here with the user, passwords, algorithms and context.
            // Every request on this object reuses it, and the base class reads it through the
            // protected Manager field.
            Manager =
                Factory.GetVersion3Manager(
                                          username,
                                          authenticationPassword,
                                          authenticationAlgorithm,
                                          privacyPassword,
                                          privacyAlgorithm,
                                          context,
                                          localEndPoint);
        }

        public override SnmpVariableCollection Get(SnmpCommunicationOptions snmpCommunicationOptions, string oid)
        {
            return SnmpOperation(() => base.Get(snmpCommunicationOptions, oid));
        }

        public override SnmpVariableCollection Get(SnmpCommunicationOptions snmpCommunicationOptions, string[] oids)
        {
            return SnmpOperation(() => base.Get(snmpCommunicationOptions, oids));
        }

        public override SnmpVariableCollection GetNext(SnmpCommunicationOptions snmpCommunicationOptions, string oid)
        {
            return SnmpOperation(() => base.GetNext(snmpCommunicationOptions, oid));
        }

        public override SnmpVariableCollection Set(SnmpCommunicationOptions snmpCommunicationOptions, SnmpVariableCollection variables)
        {
            return SnmpOperation(() => base.Set(snmpCommunicationOptions, variables));
        }

        public override SnmpVariableCollection Walk(SnmpCommunicationOptions snmpCommunicationOptions, string oid)
        {
            // The base walk calls Manager.GetNext directly rather than the overridden GetNext, so
            // the whole walk is wrapped once. A failure partway through discards the variables
            // gathered so far.
            return SnmpOperation(() => base.Walk(snmpCommunicationOptions, oid));
        }

        private static SnmpVariableCollection SnmpOperation(Func<SnmpVariableCollection> snmpOperation)
        {
            try
            {
                return snmpOperation();
            }
            catch (TargetInvocationException e)
            {
                // Searches the stack trace of the reflection exception itself, not of its inner
                // exception. For a frame containing Cryptography.MD5.Create( the match is that
                // text, and removing .Create( leaves Cryptography.MD5 for the message.
                var regexMatch = Regex.Match(e.StackTrace, @"Cryptography\..*\.Create\(");
                if (!regexMatch.Success)
                {
                    // Rethrows with the original stack trace, so unrelated reflection failures
                    // reach callers unchanged.
                    throw;
                }

                var exceptionMessage = $"src=SnmpNtwV3Manager, method=SnmpOperation, message=Attempted to use a non-FIPS compliant SNMPv3 algorithm[{regexMatch.Value.Replace(".Create(", "")}] on a host in FIPS mode.";
                EapLog.EapNetworkLibLog.Error(exceptionMessage);
                throw new EapSnmpV3FipsComplianceException(exceptionMessage);
            }
        }
    }
}
