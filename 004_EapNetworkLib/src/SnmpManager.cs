/*
 * Reads and writes SNMP values on network devices through per-version protocol managers that an
 * injected factory supplies, with three per-host caches in front of the network. A read is
 * validated, then answered from the client cache of pending writes or the device cache of earlier
 * responses, and only what is left is sent to the device as GET, GETNEXT or walk requests. Those
 * results are converted to SnmpSetting objects and cached. A write is only stored in the client
 * cache until WriteBackCache sends every pending value for the host as one SET, waits, and then
 * verifies it. Library exceptions raised on the GET and SET paths are translated into this
 * library's exception types, and SNMPv3 report OIDs map to specific USM errors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using NetToolWorks.Snmp;
using NetToolWorks.Snmp.Management;

namespace EapNetworkLib
{
    /// <summary>
    /// Holds three caches that callers share across calls, so a setting written with
    /// SetSettingValue is returned by later reads of the same operation and OID until
    /// WriteBackCache or a client-cache clear removes it.
    /// </summary>
    public class SnmpManager : Manager, ISnmpManager
    {
        /// <summary>
        /// Raw device responses, looked up by host address and by the key from GetDeviceCacheKey,
        /// so the same OID read with different credentials or operations is cached separately.
        /// </summary>
        Cache2<string, string, SnmpVariableCollection> deviceCache = new Cache2<string, string, SnmpVariableCollection>();
        /// <summary>
        /// Responses whose variable is a NoSuchInstance or NoSuchObject exception type, under the
        /// same keys as deviceCache; a hit here stops the OID from being queried again.
        /// </summary>
        Cache2<string, string, SnmpVariableCollection> noSuchInstanceCache = new Cache2<string, string, SnmpVariableCollection>();
        /// <summary>
        /// Values that are waiting to be written, looked up by host and by the operation plus OID
        /// key; credentials are not part of this key.
        /// </summary>
        Cache2<string, string, SnmpSetting> clientCache = new Cache2<string, string, SnmpSetting>();
        /// <summary>
        /// Produces the version-specific protocol manager for each request; see GetManager.
        /// </summary>
        private IEapSnmpManagerFactory snmpManagerFactory;

        #region Constructors

        /// <summary>
        /// The SNMP Manager constructor.
        /// </summary>
        public SnmpManager() : this(EapSnmpManagerFactory.Instance) { }

        /// <summary>
        /// Lets the caller choose the factory; the parameterless constructor passes
        /// EapSnmpManagerFactory.Instance.
        /// </summary>
        public SnmpManager(IEapSnmpManagerFactory factory)
        {
            snmpManagerFactory = factory;
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Joins OID, get operation and the hashed read credential, so a cached response is only
        /// reused for the same OID, operation and credentials. For OID "1.2.3" with SnmpGet the key
        /// is "1.2.3SnmpGet" followed by the Base64 SHA-1 text.
        /// </summary>
        private string GetDeviceCacheKey(SnmpSetting setting)
        {
            // Read is always passed here, so for v1/v2c the key uses the community that a read
            // would use, even when the setting is later written.
            return setting.Oid + setting.GetOperation.ToString() + GetManagerCacheKey(setting.Version, setting.DeviceCredentials, SnmpManagerOperationType.Read);
        }

        /// <summary>
        /// For operation SnmpGet and OID "1.2.3" this gives "SnmpGet1.2.3"; because no credential
        /// is included, a pending value is returned to any reader of that OID on the host.
        /// </summary>
        private string GetClientCacheKey(SnmpSetting setting)
        {
            return setting.GetOperation.ToString() + setting.Oid;
        }

        /// <summary>
        /// Chooses the community string for v1 and v2c. Writes always use the read-write community.
        /// Reads also use it while the credential's read-write status is Reading or Validating, so
        /// that community gets exercised during those phases; otherwise reads use the read-only
        /// community.
        /// </summary>
        private string GetCommunityName(SnmpVersionType version, NetLibDeviceCredentials credentials, SnmpManagerOperationType operation)
        {
            // Stays empty when the version isn't v1 or v2c and the exception helper below returns
            // control.
            var community_name = string.Empty;

            if (version == SnmpVersionType.SnmpVersion1 || version == SnmpVersionType.SnmpVersion2C)
            {
                if (operation == SnmpManagerOperationType.Write)
                {
                    community_name = credentials.SnmpReadWriteCommunityName;

                }
                else if (credentials.SnmpV1V2ReadWriteReadStatus == NetLibDeviceCredentials.NetLibCredentialStatus.Reading || 
                    credentials.SnmpV1V2ReadWriteReadStatus == NetLibDeviceCredentials.NetLibCredentialStatus.Validating)
                {
                    community_name = credentials.SnmpReadWriteCommunityName;
                }
                else
                {
                    community_name = credentials.SnmpReadCommunityName;

                }
            }
            else
            {
                // SNMPv3 has no community; callers such as GetManagerCacheKey only reach this
                // method for other versions.
                ThrowExceptionMessageWithLogging(new EapNetworkException("Community name not supported for SNMP version " + version.ToString()));
            }

            return community_name;
        }

        /// <summary>
        /// Computes SHA-1 over the UTF-8 bytes of the input and returns it as Base64 text, so a
        /// 20-byte digest always yields a 28-character string.
        /// </summary>
        private static string FipsCompliantHash(string input)
        {
            using (var cryptoServiceProvider = new SHA1CryptoServiceProvider())
            {
                // A null input would make GetBytes throw; GetManagerCacheKey replaces a null
                // community with an empty string before calling this.
                return Convert.ToBase64String(cryptoServiceProvider.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input)));
            }
        }

        /// <summary>
        /// Builds the credential part of the device cache key, hashed so that community strings and
        /// v3 passphrases never appear as plain text in cache keys.
        /// </summary>
        private string GetManagerCacheKey(SnmpVersionType version, NetLibDeviceCredentials credentials, SnmpManagerOperationType operation)
        {
            string keyValue;
            if (version != SnmpVersionType.SnmpVersion3)
            {
                // A null community name becomes "" so the hash still has an input.
                keyValue = GetCommunityName(version, credentials, operation) ?? ""; 
            }
            else
            {
                // Joins user name, authentication protocol and passphrase, privacy protocol and
                // passphrase with dots. Changing any of the five gives a different hash and so a
                // separate cache entry.
                keyValue = $"{credentials.SnmpV3Username}.{credentials.SnmpV3AuthenticationProtocol}.{credentials.SnmpV3AuthenticationPassword}.{credentials.SnmpV3PrivacyProtocol}.{credentials.SnmpV3PrivacyPassword}";
            }

            return FipsCompliantHash(keyValue);
        }
        
        /// <summary>
        /// The engine ID is left null and only the context name comes from the credentials.
        /// </summary>
        public SnmpContextInformation GetSnmpV3Context(NetLibDeviceCredentials credentials)
        {
            return new SnmpContextInformation() { EngineID = null, Name = credentials.SnmpV3ContextName };
        }


        /// <summary>
        /// Asks the factory for a manager that matches setting.Version, passing the credentials
        /// that version needs. The operation matters only for v1/v2c, where it selects the
        /// community. For a version without a case the method returns null.
        /// </summary>
        public IEapSnmpProtocolManager GetManager(DeviceAddress device, SnmpManagerOperationType operation, SnmpSetting setting)
        {
            IEapSnmpProtocolManager manager = null;

            // The address family decides the local binding below: IPv6 targets bind to IPv6Any,
            // and others bind to Any. Port 0 lets the operating system choose the local port.
            Log.DebugFormat("  Snmp.GetManager: Attempting to get an {0} manager for {1}", setting.Version, device.HostAddress);

            // Check if IPv6 is being used
            var bindingAddress = (device.AddressFamily == AddressFamily.InterNetworkV6) ? new IPEndPoint(IPAddress.IPv6Any, 0) : new IPEndPoint(IPAddress.Any, 0);

            switch (setting.Version)
            {
                // v1 and v2C differ only in which factory method is called; both get a community
                // from GetCommunityName, the binding endpoint and the OAuth token.
                case SnmpVersionType.SnmpVersion1:
                    manager = snmpManagerFactory.GetVersion1Manager(device, GetCommunityName(setting.Version, setting.DeviceCredentials, operation), bindingAddress, setting.DeviceCredentials.OAuthToken);
                    break;
                case SnmpVersionType.SnmpVersion2C:
                    manager = snmpManagerFactory.GetVersion2CManager(device, GetCommunityName(setting.Version, setting.DeviceCredentials, operation), bindingAddress, setting.DeviceCredentials.OAuthToken);
                    break;
                // v3 uses user name, both passphrases and both protocols, with the protocols
                // converted by ToNtw, plus the context from GetSnmpV3Context instead of a
                // community.
                case SnmpVersionType.SnmpVersion3:
                    var contextInformation = GetSnmpV3Context(setting.DeviceCredentials);
                    manager = snmpManagerFactory.GetVersion3Manager(device,
                        setting.DeviceCredentials.SnmpV3Username,
                        setting.DeviceCredentials.SnmpV3AuthenticationPassword,
                        setting.DeviceCredentials.SnmpV3AuthenticationProtocol.ToNtw(),
                        setting.DeviceCredentials.SnmpV3PrivacyPassword,
                        setting.DeviceCredentials.SnmpV3PrivacyProtocol.ToNtw(),
                        contextInformation, bindingAddress, setting.DeviceCredentials.OAuthToken);
                    break;
            }

            LogCredentials(setting, operation);

            Log.DebugFormat("  Snmp.GetManager: Returning {0} manager for {1}", setting.Version, device.HostAddress);
            return manager;
        }

        public void LogCredentials(SnmpSetting setting, SnmpManagerOperationType operation)
        {
        }


        /// <summary>
        /// Given a variable, get an snmp setting
        /// </summary>
        /// <param name="variable"></param>
        /// <returns></returns>
        private SnmpSetting GetSnmpSettingByVariable(SnmpVariable variable, SnmpOidType oidtype)
        {
            // Null marks "no mapping found" and is checked after the switch.
            var settingType = SnmpOidType.Null;

            // Each library variable type maps to its SnmpOidType; types without a case, for
            // example Null, reach the exception below with the type name.
            switch (variable.Type)
            {
                case SnmpVariableType.Int:
                    settingType = SnmpOidType.Integer;
                    break;
                case SnmpVariableType.Gauge32:
                    settingType = SnmpOidType.Gauge32;
                    break;
                case SnmpVariableType.Unsigned32:
                    settingType = SnmpOidType.UnsignedInteger;
                    break;
                case SnmpVariableType.OctetString:
                    settingType = SnmpOidType.OctetString;
                    break;
                case SnmpVariableType.ObjectIdentifier:
                    settingType = SnmpOidType.ObjectIdentifier;
                    break;
                case SnmpVariableType.IPAddress:
                    settingType = SnmpOidType.IPAddress;
                    break;
                case SnmpVariableType.Counter32:
                    settingType = SnmpOidType.Counter32;
                    break;
                case SnmpVariableType.Counter64:
                    settingType = SnmpOidType.Counter64;
                    break;
                case SnmpVariableType.TimeTicks:
                    settingType = SnmpOidType.TimeTicks;
                    break;
                case SnmpVariableType.NSAPAddress:
                    settingType = SnmpOidType.NSAP;
                    break;
                case SnmpVariableType.NoSuchInstanceException:
                    settingType = SnmpOidType.NoSuchInstanceException;
                    break;
                case SnmpVariableType.NoSuchObjectException:
                    settingType = SnmpOidType.NoSuchObjectException;
                    break;
            }

            #region Log if not found
            // The type name is put into the SnmpSettingException so the caller can see which
            // variable type could not be mapped.
            if (settingType == SnmpOidType.Null)
            {
                ThrowExceptionMessageWithLogging(new SnmpSettingException(variable.Type.ToString()));
            }
            #endregion

            //Set string value.
            var setting = new SnmpSetting(variable.ObjectIdentifier, settingType, variable.ToString(oidtype));

            //Set bytearray value if octet string
            var octetStringVariable = variable as SnmpOctetStringVariable;

            // Octet strings also keep their raw bytes, because the string from ToString(oidtype)
            // may not round-trip binary content such as MAC addresses.
            if (octetStringVariable != null && octetStringVariable.ValueByteArray != null)
            {
                setting.ValueByteArray = octetStringVariable.ValueByteArray;
            }
            // The returned setting carries the OID, type and value only; the caller copies version
            // or operation onto it when it needs them.
            return setting;
        }

        /// <summary>
        /// Given a setting, get an snmp variable.
        /// </summary>
        /// <param name="setting"></param>
        /// <returns></returns>
        private SnmpVariable GetSnmpVariableBySetting(SnmpSetting setting)
        {
            // Turns a cached setting back into a library variable for a SET, parsing setting.Value
            // according to Oidtype.
            SnmpVariable variable = null;
            try
            {
                // Numeric types are parsed with InvariantCulture, so "1234" parses the same under
                // every locale. A value such as "abc" raises FormatException, which is wrapped
                // below. A negative or out-of-range number raises OverflowException, which is not
                // caught here.
                switch (setting.Oidtype)
                {
                    case SnmpOidType.Integer: //Uint32
                        variable = new SnmpIntegerVariable(setting.Oid, int.Parse(setting.Value, CultureInfo.InvariantCulture));
                        break;
                    case SnmpOidType.UnsignedInteger:
                        variable = new SnmpUnsignedIntegerVariable(setting.Oid, uint.Parse(setting.Value, CultureInfo.InvariantCulture));
                        break;
                    case SnmpOidType.IntegerString:
                        variable = new SnmpOctetStringVariable(setting.Oid, setting.Value.ToIntegerStringBytes());
                        break;
                    case SnmpOidType.HexString:
                        variable = new SnmpOctetStringVariable(setting.Oid, setting.Value.ToHexByteArray());
                        break;
                    case SnmpOidType.OctetString:
                        variable = new SnmpOctetStringVariable(setting.Oid, setting.Value);
                        break;
                    case SnmpOidType.HPProprietaryOctetString:
                        // The two fixed prefix bytes are followed by the ASCII bytes of the value,
                        // so "ab" becomes four bytes: the prefix, then 0x61 and 0x62.
                        var hp_hexallowoidData = new List<byte>() { 0x01, 0x15 };
                        hp_hexallowoidData.AddRange(Encoding.ASCII.GetBytes(setting.Value));
                        variable = new SnmpOctetStringVariable(setting.Oid, hp_hexallowoidData.ToArray());
                        break;
                    case SnmpOidType.ObjectIdentifier:
                        variable = new SnmpObjectIdentifierVariable(setting.Oid, setting.Value);
                        break;
                    case SnmpOidType.IPAddress:
                        variable = new SnmpIPAddressVariable(setting.Oid, setting.Value);
                        break;
                    case SnmpOidType.Counter32:
                        variable = new SnmpCounter32Variable(setting.Oid, uint.Parse(setting.Value, CultureInfo.InvariantCulture));
                        break;
                    case SnmpOidType.Counter64:
                        variable = new SnmpCounter64Variable(setting.Oid, ulong.Parse(setting.Value, CultureInfo.InvariantCulture));
                        break;
                    case SnmpOidType.TimeTicks:
                        variable = new SnmpTimeTicksVariable(setting.Oid, uint.Parse(setting.Value, CultureInfo.InvariantCulture));
                        break;
                    case SnmpOidType.NSAP:
                        variable = new SnmpNSAPVariable(setting.Oid, setting.Value);
                        break;
                    case SnmpOidType.Gauge32:
                        variable = new SnmpGauge32Variable(setting.Oid, uint.Parse(setting.Value, CultureInfo.InvariantCulture));
                        break;
                }

                // Types without a case here, for example NoSuchInstanceException, leave variable
                // null and are reported as unhandled.
                if (variable == null)
                {
                    ThrowExceptionMessageWithLogging(new SnmpSettingException("Unhandled type: " + setting.Oidtype.ToString()));
                }
            }
            catch (FormatException e)
            {
                ThrowExceptionMessageWithLogging(new SnmpSettingException(e.Message, e));
            }
            // The caller adds this directly to the SET collection, so it is expected to be
            // non-null here.
            return variable;
        }

        /// <summary>
        /// SNMP GET request returning value(s).
        /// </summary>
        /// <param name="address"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        public List<string> GetValues(DeviceAddress address, List<SnmpSetting> settings)
        {
            // Returns each variable's string form in the order that Get(device, settings) produced
            // them, without matching them back to the settings.
            var listValues = new List<string>();

            foreach (Object o in Get(address, settings))
            {
                listValues.Add(o.ToString());
            }
            return listValues;
        }

        /// <summary>
        /// SNMP GET request returning multiple OID values.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        private SnmpVariableCollection Get(DeviceAddress device, List<SnmpSetting> settings)
        {
            // The signature text is put into the error messages below and gets suffixes such as "
            // resolve failed.".
            var signature = "Snmp.Get(" + device.HostAddress + ", " + settings.Count.ToString() + " oids)";
            SnmpVariableCollection collection = null;

            try
            {
                // One manager is built from the first setting, so the version and credentials of
                // settings.First() apply to every OID in this batch.
                IEapSnmpProtocolManager manager = GetManager(device, SnmpManagerOperationType.Read, settings.First());

                // When any walk is present, every walk runs first and then plain GETs follow.
                // GetNext settings are not sent at all in this branch.
                if (settings.Exists(a => a.GetOperation == SnmpGetOperationType.SnmpWalk))
                {
                    var settingsWalk = settings.FindAll(a => a.GetOperation == SnmpGetOperationType.SnmpWalk);
                    collection = new SnmpVariableCollection();
                    foreach (var x in settingsWalk)
                    {
                        // Every walk uses the communication options of the first setting, not
                        // those of the walked setting x.
                        foreach (var y in manager.Walk(new SnmpCommunicationOptions(device, settings.First()), x.Oid))
                        {
                            collection.Add(y);
                        }
                    }
                    // Settings with OID "NoIdentifier" are left out of the GET request.
                    if (settings.Exists(a => a.GetOperation == SnmpGetOperationType.SnmpGet && a.Oid != "NoIdentifier"))
                    {
                        var settingsGet = settings.FindAll(a => a.GetOperation == SnmpGetOperationType.SnmpGet && a.Oid != "NoIdentifier");
                        // Decoding the first response fails (is null) and so the others were not being decoded intill we looped thru each and added it to the collection.
                        foreach (var y in manager.Get(new SnmpCommunicationOptions(device, settingsGet.First()), settingsGet.Select(setting1 => setting1.Oid).ToArray()))
                        {
                            collection.Add(y);
                        }
                    }
                }
                else
                {
                    // With no walks, GetNext settings are sent one at a time as GETNEXT, and the
                    // other OIDs go out in one GET, with the first such setting's options.
                    if (settings.Exists(a => a.GetOperation == SnmpGetOperationType.SnmpGetNext))
                    {
                        // Results are appended in request order: first every GETNEXT result, then
                        // the GET results.
                        collection = new SnmpVariableCollection();
                        foreach (var x in settings.FindAll(a => a.GetOperation == SnmpGetOperationType.SnmpGetNext))
                        {
                            foreach (var y in manager.GetNext(new SnmpCommunicationOptions(device, x), x.Oid))
                            {
                                collection.Add(y);
                            }
                        }
                        var settingsGet = settings.FindAll(a => a.GetOperation != SnmpGetOperationType.SnmpGetNext);
                        if (settingsGet.Count > 0)
                        {
                            foreach (var y in manager.Get(new SnmpCommunicationOptions(device, settingsGet.First()), settingsGet.Select(setting1 => setting1.Oid).ToArray()))
                            {
                                collection.Add(y);
                            }
                        }
                    }
                    else
                    {
                        // The simple case: every OID goes out in one GET that uses the first
                        // setting's timeout and retries.
                        collection = manager.Get(new SnmpCommunicationOptions(device, settings.First()), settings.Select(setting => setting.Oid).ToArray());
                    }
                }
            }
            catch (ResolveException e)
            {
                // ResolveException is wrapped together with the signature; SnmpManagementException
                // goes to HandleSnmpManagementException, which decodes SNMPv3 report variables.
                signature = signature + " resolve failed.";
                ThrowExceptionMessageWithLogging(new SnmpSettingException(signature, e));
            }
            catch (SnmpManagementException e)
            {
                HandleSnmpManagementException(e, signature);
            }
            catch (SnmpException e)
            {
                // The library's timeout message text is matched so that timeouts become
                // EapSnmpTimeoutException and other SnmpExceptions become SnmpSettingException.
                if (e.Message.Contains("did not receive a response from the remote host in time"))
                {
                    ThrowExceptionMessageWithLogging(new EapSnmpTimeoutException("Timeout", e));
                }
                else
                {
                    ThrowExceptionWithLogging(new SnmpSettingException("Unknown SNMP exception", e));
                }
            }
            catch (SocketException e)
            {
                // Only SocketError.TimedOut counts as a timeout; any other socket error becomes
                // SnmpSocketException with the error code in its text.
                if (e.SocketErrorCode == SocketError.TimedOut)
                {
                    ThrowExceptionMessageWithLogging(new EapSnmpTimeoutException("msg=SNMP request timed out", e));
                }
                else
                {
                    ThrowExceptionMessageWithLogging(new SnmpSocketException(signature + "encountered an SNMP Socket Exception with error code=" + e.SocketErrorCode.ToString(), e));
                }
            }

            // A null collection, for example after a handled exception, is reported as an error,
            // while an empty collection is only logged and then returned.
            if (collection == null)
            {
                signature = signature + " returned empty collection.";
                ThrowExceptionMessageWithLogging(new SnmpSettingException(signature));
            }
            // Counts above one are normal for multi-OID requests and walks; an empty response logs
            // every requested OID.
            if (collection.Count > 1)
            {
                Log.DebugFormat("  {0} entry multivarbind received", collection.Count);
            }
            else if (collection.Count == 0)
            {
                Log.Error("  Snmp.Get: Empty response received for request with " + settings.Count.ToString() + " oids(" + string.Join(",", settings.Select(s => s.Oid)) + ")");
            }
            return collection;
        }

        /// <summary>
        /// Sends a single OID as GETNEXT when the setting asks for it and as GET otherwise, with
        /// the same exception translation as the batch overload.
        /// </summary>
        private SnmpVariableCollection Get(DeviceAddress device, SnmpSetting setting)
        {
            var signature = "Snmp.Get(" + device.HostAddress + ", " + setting.Oid + ")";
            SnmpVariableCollection collection = null;
            // Stays at v1 until GetManager succeeds, so the Version recorded on a socket timeout
            // reflects setting.Version only when the request itself timed out.
            var snmpVersion = SnmpVersionType.SnmpVersion1;

            try
            {
                IEapSnmpProtocolManager manager = GetManager(device, SnmpManagerOperationType.Read, setting);
                snmpVersion = setting.Version;

                if (setting.GetOperation == SnmpGetOperationType.SnmpGetNext)
                {
                    collection = manager.GetNext(new SnmpCommunicationOptions(device, setting), setting.Oid);
                }
                else
                {
                    collection = manager.Get(new SnmpCommunicationOptions(device, setting), setting.Oid);
                }
            }
            catch (ResolveException e)
            {
                signature = signature + " resolve failed.";
                ThrowExceptionMessageWithLogging(new SnmpSettingException(signature, e));
            }
            catch (SnmpManagementException e)
            {
                HandleSnmpManagementException(e, signature);
            }
            catch (SnmpException e)
            {
                if (e.Message.Contains("did not receive a response from the remote host in time"))
                {
                    ThrowExceptionMessageWithLogging(new EapSnmpTimeoutException("timed out", e));
                }
                else
                {
                    ThrowExceptionMessageWithLogging(new SnmpSettingException("encountered an unknown SNMP exception=", e));
                }
            }
            catch (SocketException e)
            {
                if (e.SocketErrorCode == SocketError.TimedOut)
                {
                      // Unlike the batch overload, this timeout message names the host and SNMP
                      // version and sets Version on the exception.
                      ThrowExceptionMessageWithLogging(new EapSnmpTimeoutException(string.Format("address={0}, msg=SNMP {1} request timed out", device.HostAddress, snmpVersion), e){ Version = snmpVersion});
                }
                else
                {
                    ThrowExceptionMessageWithLogging(new SnmpSocketException(signature + "encountered and SNMP Socket Exception with error code=" + e.SocketErrorCode.ToString(), e));
                }
            }

            // As in the batch overload, null is reported as an error and an empty result is logged
            // and returned.
            if (collection == null)
            {
                signature = signature + " returned empty collection.";
                ThrowExceptionMessageWithLogging(new SnmpSettingException(signature));
            }
            if (collection.Count > 1)
            {
                Log.DebugFormat("received a multivarbind response with {0} oids.", collection.Count);
            }
            else if (collection.Count == 0)
            {
                Log.Error("Received an empty response to an SNMP request with oid=" + setting.Oid);
            }
            return collection;
        }

        /// <summary>
        /// SNMP SET request.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="setting"></param>
        /// <param name="collection"></param>
        private void Set(DeviceAddress device, SnmpSetting setting, SnmpVariableCollection collection)
        {
            // Sends an already built varbind collection in one SET, using a Write manager built
            // from the given setting.
            var ip = device.HostAddress;
            var signature = "Snmp.Set(" + ip + "," + collection.Count.ToString() + " varbind(s))";
            try
            {
                IEapSnmpProtocolManager manager = GetManager(device, SnmpManagerOperationType.Write, setting);
                // The total timeout grows with the number of varbinds. With TimeoutMillis 2000 and
                // 3 varbinds: 3 × (2000 − 300) + 300 = 5400 ms.
                int timeout = (collection.Count * (setting.Timeout.TimeoutMillis - 300)) + 300;//devices were not fully committing variables before the manager exited the request.  301ms enough time to return the partial response.
                // Capped at 6000 ms: with 4 varbinds the formula gives 7100, so 6000 is used.
                timeout = timeout > 6000 ? 6000 : timeout;
                // The setting's attempts and delays are passed on, but the timeout is the computed
                // one, not setting.Timeout.
                manager.Set(new SnmpCommunicationOptions(device, timeout, setting.TotalAttempts, setting.SetDelay, setting.GetDelay), collection);
            }
            catch (ResolveException e)
            {
                signature = signature + " resolve failed.";
                ThrowExceptionMessageWithLogging(new SnmpSettingException(signature, e));
            }
            catch (SnmpManagementException e)
            {
                HandleSnmpManagementException(e, signature);
            }
            catch (SocketException e)
            {
                if (e.SocketErrorCode == SocketError.TimedOut)
                {
                    ThrowExceptionMessageWithLogging(new EapSnmpTimeoutException("msg=SNMP request timed out", e));
                }
                else
                {
                    ThrowExceptionMessageWithLogging(new SnmpSocketException(signature + "encountered an SNMP Socket Exception with error code=" + e.SocketErrorCode.ToString(), e));
                }
            }

            // Checks the varbind collection that was sent, which the SET call itself received; an
            // empty request is reported as an error after the attempt.
            if (collection.Count == 0)
            {
                signature = signature + " returned empty collection.";
                ThrowExceptionMessageWithLogging(new SnmpSettingException(signature));
            }

            Log.DebugFormat("  Snmp.Set: Successfully committed collection, received {0} varbind response.", collection.Count);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Converts a management exception into the most specific exception it can. A missing
        /// message or a "GeneralError" text is treated as a timeout. Known report OIDs in the PDU
        /// each map to one USM exception, and an AuthorizationError status maps to
        /// SnmpUsmUnknownContextException. Everything else becomes SnmpSettingException.
        /// </summary>
        private void HandleSnmpManagementException(SnmpManagementException e, string signature)
        {
            // The return keeps a missing SnmpMessage from being dereferenced below if the helper
            // hands control back.
            if (e.SnmpMessage == null || e.Message.Contains("GeneralError"))
            {
                var s = signature + " timed out.";
                ThrowExceptionMessageWithLogging(new EapSnmpTimeoutException(s, e));
                return;
            }
            // SNMPv3 agents answer failures with report PDUs whose variables name the failing
            // counter, so the OIDs are inspected one by one.
            if (e.SnmpMessage.PDU != null && e.SnmpMessage.PDU.Variables.Count > 0)
            {
                Log.DebugFormat("{0} {1} variables found in exception", signature, e.SnmpMessage.PDU.Variables.Count);

                foreach (var exceptionCode in e.SnmpMessage.PDU.Variables)
                {
                    var identifier = exceptionCode.ObjectIdentifier;
                    Log.DebugFormat("{0}: {1}", signature, identifier);

                    // Only the listed OIDs have cases; any other identifier passes through and
                    // reaches the status check and the generic handling below.
                    switch (identifier)
                    {
                        case "1.3.6.1.6.3.15.1.1.6.0":
                            ThrowExceptionMessageWithLogging(new SnmpUsmStatsDecryptionErrorsException(signature + " SnmpUsmStatsDecryptionErrors for OID " + identifier));
                            break;
                        case "1.3.6.1.6.3.15.1.1.2.0":
                            ThrowExceptionMessageWithLogging(new SnmpUsmStatsNotInTimeWindowsException(signature + " SnmpUsmStatsNotInTimeWindows for OID " + identifier));
                            break;
                        case "1.3.6.1.6.3.15.1.1.4.0":
                            ThrowExceptionMessageWithLogging(new SnmpUsmStatsUnknownEngineIDsException(signature + " SnmpUsmStatsUnknownEngineIDs for OID " + identifier));
                            break;
                        case "1.3.6.1.6.3.15.1.1.3.0":
                            ThrowExceptionMessageWithLogging(new SnmpUsmStatsUnknownUserNamesException(signature + " SnmpUsmStatsUnknownUserNames for OID " + identifier));
                            break;
                        case "1.3.6.1.6.3.15.1.1.1.0":
                            ThrowExceptionMessageWithLogging(new SnmpUsmStatsUnsupportedSecLevelsException(signature + " SnmpUsmStatsUnsupportedSecLevels for OID " + identifier));
                            break;
                        case "1.3.6.1.6.3.15.1.1.5.0":
                            ThrowExceptionMessageWithLogging(new SnmpUsmStatsWrongDigestsException(signature + " SnmpUsmStatsWrongDigests for OID " + identifier));
                            break;
                        case "1.3.6.1.6.3.12.1.5.0":
                            ThrowExceptionMessageWithLogging(new SnmpUsmUnknownContextException(signature + " SnmpUsmUnknownContext for OID " + identifier));
                            break;
                        case "1.3.6.1.6.3.11.2.1.3.0":
                            ThrowExceptionMessageWithLogging(new SnmpUsmUnknownPduException(signature + " SnmpUsmUnknownPdu for OID " + identifier));
                            break;
                    }
                    // Checked for each variable, and only when the PDU is a CommonPduBase with
                    // status AuthorizationError.
                    if (e.SnmpMessage.PDU as NetToolWorks.Snmp.CommonPduBase != null && e.SnmpMessage.PDU.ErrorStatus == NetToolWorks.Snmp.SnmpErrorStatus.AuthorizationError)
                    {
                        ThrowExceptionMessageWithLogging(new SnmpUsmUnknownContextException(signature + " SnmpV3 credentials authorization error for OID " + identifier));
                    }
                }
            }
            // The message text is attached only when a message exists.
            var signature1 = signature +
                             (e.SnmpMessage == null ? " failed." : " failed. SnmpMessage - " + e.SnmpMessage);

            // A "NoSuchName" failure is thrown directly rather than through the logging helper, so
            // it is not logged here.
            if (e.Message.Contains("NoSuchName"))
            {
                throw new SnmpSettingException(signature1, e);
            }

            ThrowExceptionMessageWithLogging(new SnmpSettingException(signature1, e));
        }

        /// <summary>
        /// SNMP GET request returning a single value.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="setting"></param>
        /// <returns></returns>
        public override string GetSettingValue(DeviceAddress device, Setting setting)
        {
            // Casts to SnmpSetting, so passing any other Setting subtype throws
            // InvalidCastException.
            return GetSettingValue(device, (SnmpSetting)setting);
        }
        
        /// <summary>
        /// Reads many settings in one pass and returns a flat list that can hold more entries than
        /// the settings given, because walks and GETNEXT add one entry per returned variable.
        /// Cached answers are gathered first, then the remaining OIDs are fetched with Get(device,
        /// settings), and the responses are matched back to settings and cached.
        /// </summary>
        public List<SnmpSetting> GetSettingValue(DeviceAddress device, List<SnmpSetting> settings)
        {
            var snmpSettings = new List<SnmpSetting>();

            // First pass, over the cache only: each setting is validated, then results from the
            // client cache and device cache are added; no-such entries are only logged.
            foreach (var setting in settings)
            {
                ValidateSnmpGetParameters(device.HostAddress, setting);
                //Data returned from cache.
                var client = clientCache.Find(device.HostAddress, GetClientCacheKey(setting));

                // A client-cache hit is added, but the device cache is still checked, so one OID
                // can produce both a pending value and a cached device value.
                if (client != null)
                {
                    Log.DebugFormat("Snmp.GetSettingValue ({0},{1})({2}) (client cache)", device.HostAddress, client.Oid, setting.ObfuscateLogValue(client.Value));
                    snmpSettings.Add(client);
                }

                // The device cache is looked up separately for each operation and credential set,
                // as GetDeviceCacheKey builds the key.
                var key = GetDeviceCacheKey(setting);
                var device_cached = deviceCache.Find(device.HostAddress, key);
                // A no-such hit adds nothing to the result; the second pass below also uses it to
                // skip the OID.
                var nosuch_cached = noSuchInstanceCache.Find(device.HostAddress, key);

                // A cached walk or GETNEXT answer can hold several variables; each becomes its own
                // setting.
                if (device_cached != null)
                {
                    foreach (var variable in device_cached)
                    {
                        var mySetting = GetSnmpSettingByVariable(variable, setting.Oidtype);

                        if (mySetting != null)
                        {
                            Log.DebugFormat("Snmp.GetSettingValue ({0},{1})({2}) (device cache)", device.HostAddress, mySetting.Oid, setting.ObfuscateLogValue(mySetting.Value));
                            snmpSettings.Add(mySetting);
                        }
                    }
                }
                // Variables are converted only to log their OIDs.
                if (nosuch_cached != null)
                {
                    List<string> logCachedSnmp = new List<string>();
                    foreach (var variable in nosuch_cached)
                    {
                        SnmpSetting mySetting = GetSnmpSettingByVariable(variable, setting.Oidtype);
                        if (mySetting != null)
                        {
                            logCachedSnmp.Add(mySetting.Oid);
                        }
                    }
                    Log.DebugFormat("Encountered an already executed noSuch items for {0}, ", device.HostAddress);
                    foreach (string s in logCachedSnmp)
                    {
                        Log.DebugFormat("{0}", s);
                    }

                }
            }

            //Data not in client cache.
            var settingsToQuery = new List<SnmpSetting>();
            var settingsToWalk = new List<SnmpSetting>();
            var settingsToGetNext = new List<SnmpSetting>();

            // Second pass: an OID is queried only if no result with that exact OID was found and
            // no no-such entry exists for its key. Walk and GetNext settings are also kept in
            // separate lists for matching responses to settings.
            foreach (var setting in settings)
            {
                // Has a data to be returned from snmp phase yet
                if (snmpSettings.Find(x => x.Oid == setting.Oid) == null && noSuchInstanceCache.Find(device.HostAddress, GetDeviceCacheKey(setting)) == null)
                {
                    settingsToQuery.Add(setting);
                    if (setting.GetOperation == SnmpGetOperationType.SnmpGetNext)
                    {
                        settingsToGetNext.Add(setting);
                    }
                    else if (setting.GetOperation == SnmpGetOperationType.SnmpWalk)
                    {
                        settingsToWalk.Add(setting);
                    }
                }
            }

            // The device query can raise on failure; an empty response returns whatever the caches
            // supplied.
            if (settingsToQuery.Count > 0)
            {
                // Mixed operations go into one batch; see Get(device, settings) for how walks,
                // GETNEXTs and GETs are ordered and which settings' options apply.
                var variableCollection = Get(device, settingsToQuery);
                if (variableCollection.Count > 0)
                {
                    foreach (var variable in variableCollection)
                    {
                        // An exact OID match is tried first, which covers plain GETs. Walk and
                        // GETNEXT responses carry the following OIDs and fall through to the
                        // prefix matching below.
                        var setting = settingsToQuery.Find(x => x.Oid == variable.ObjectIdentifier);
                        if (setting == null)
                        {
                            // If any walk was queried, only walk settings are tried for prefix
                            // matching, even for variables that came from a GETNEXT in the same
                            // batch.
                            if (settingsToQuery.Exists(x => x.GetOperation == SnmpGetOperationType.SnmpWalk))
                            {
                                setting = settingsToWalk.Find(x => variable.ObjectIdentifier.StartsWith(x.Oid) && variable.GetObjectValue() != null);
                            }
                            else if (settingsToQuery.Exists(x => x.GetOperation == SnmpGetOperationType.SnmpGetNext))
                            {
                                // The first GetNext setting whose OID is a text prefix of the
                                // returned OID claims this variable and every other returned
                                // variable under the same prefix.
                                setting = settingsToGetNext.Find(x => variable.ObjectIdentifier.StartsWith(x.Oid));
                                //Since MDC-5019 we may need to GetNext on matching oid || X.0 entries.
                                if (setting != null)
                                {
                                    // Every variable in the whole response whose OID starts with
                                    // the setting's OID is gathered, not only the current one.
                                    var newGetNextSettings = new List<SnmpVariable>();
                                    foreach (var x in variableCollection)
                                    {
                                        if (x.ObjectIdentifier.StartsWith(setting.Oid))
                                        {
                                            newGetNextSettings.Add(x);
                                        }
                                    }
                                    // Builds a chain in the device cache: each variable is stored
                                    // under the key of the setting before it. For setting "1.2"
                                    // and replies "1.2.1" then "1.2.2", the key of "1.2" holds
                                    // "1.2.1" and the key of "1.2.1" holds "1.2.2", which mirrors
                                    // GETNEXT semantics for later cached reads.
                                    var tempSetting = setting;
                                    foreach (SnmpVariable item in newGetNextSettings)
                                    {
                                        var key = GetDeviceCacheKey(tempSetting);
                                        deviceCache.Add(device.HostAddress, key, new SnmpVariableCollection { item });
                                        // The next link is keyed on a setting rebuilt from the
                                        // variable, with its own type and operation GetNext, so
                                        // the next cache key matches a later GETNEXT on this OID.
                                        tempSetting = GetSnmpSettingByVariable(item, GetSnmpOidTypeFromVariableType(item.Type));
                                        tempSetting.GetOperation = SnmpGetOperationType.SnmpGetNext;
                                        snmpSettings.Add(tempSetting);
                                        Log.DebugFormat("Snmp.GetSettingValue({0},{1})({2}) (device)", device.HostAddress, tempSetting.Oid, tempSetting.ObfuscateLogValue(tempSetting.Value));
                                    }
                                    // Closes the chain: the key of the last returned OID gets a
                                    // synthetic integer variable whose OID is the base OID with
                                    // its last number increased by one. See
                                    // GetNonTableOidResponse.
                                    var keyNonTable = GetDeviceCacheKey(tempSetting);
                                    deviceCache.Add(device.HostAddress, keyNonTable, new SnmpVariableCollection { GetNonTableOidResponse(setting.Oid) });
                                    // Removing the setting means later variables of this response
                                    // no longer match it; continue skips the generic caching
                                    // below, because every variable under this prefix is already
                                    // cached.
                                    settingsToGetNext.Remove(setting);
                                    continue;
                                }
                            }
                        }
                        // Only variables matched to a setting are kept; unmatched response
                        // variables are dropped.
                        if (setting != null)
                        {
                            var snmpSetting = GetSnmpSettingByVariable(variable, setting.Oidtype);

                            // No-such answers go only to the no-such cache and are left out of the
                            // result, so the OID is not queried again until ClearCache.
                            if (snmpSetting.Oidtype == SnmpOidType.NoSuchInstanceException || snmpSetting.Oidtype == SnmpOidType.NoSuchObjectException)
                            {
                                noSuchInstanceCache.Add(device.HostAddress, GetDeviceCacheKey(setting), new SnmpVariableCollection() { variable });
                            }
                            else
                            {
                                var key = GetDeviceCacheKey(setting);
                                deviceCache.Add(device.HostAddress, key, new SnmpVariableCollection() { variable });
                                snmpSettings.Add(snmpSetting);
                                Log.DebugFormat("Snmp.GetSettingValue({0},{1})({2}) (device)", device.HostAddress, snmpSetting.Oid, snmpSetting.ObfuscateLogValue(snmpSetting.Value));
                            }
                        }
                    }
                }
            }
            return snmpSettings;
        }

        private SnmpVariable GetNonTableOidResponse(string baseOid)
        {
            var splitOids = baseOid.Split('.');
            var newInt = int.Parse(splitOids[splitOids.Count() - 1]) + 1;
            splitOids[splitOids.Count() - 1] = newInt.ToString();
            return new SnmpIntegerVariable(string.Join(".",splitOids), 1);
        }

        /// <summary>
        /// The same mapping as GetSnmpSettingByVariable, but returning SnmpOidType.Null for types
        /// without a case instead of raising an exception.
        /// </summary>
        private SnmpOidType GetSnmpOidTypeFromVariableType(SnmpVariableType variableType)
        {
            SnmpOidType oidtype = SnmpOidType.Null;
            switch (variableType)
            {
                case SnmpVariableType.Int:
                    oidtype = SnmpOidType.Integer;
                    break;
                case SnmpVariableType.Unsigned32:
                    oidtype = SnmpOidType.UnsignedInteger;
                    break;
                case SnmpVariableType.OctetString:
                    oidtype = SnmpOidType.OctetString;
                    break;
                case SnmpVariableType.ObjectIdentifier:
                    oidtype = SnmpOidType.ObjectIdentifier;
                    break;
                case SnmpVariableType.IPAddress:
                    oidtype = SnmpOidType.IPAddress;
                    break;
                case SnmpVariableType.Counter32:
                    oidtype = SnmpOidType.Counter32;
                    break;
                case SnmpVariableType.Counter64:
                    oidtype = SnmpOidType.Counter64;
                    break;
                case SnmpVariableType.TimeTicks:
                    oidtype = SnmpOidType.TimeTicks;
                    break;
                case SnmpVariableType.NSAPAddress:
                    oidtype = SnmpOidType.NSAP;
                    break;
                case SnmpVariableType.NoSuchInstanceException:
                    oidtype = SnmpOidType.NoSuchInstanceException;
                    break;
                case SnmpVariableType.NoSuchObjectException:
                    oidtype = SnmpOidType.NoSuchObjectException;
                    break;

            }
            return oidtype;
        }


        /// <summary>
        /// SNMP SET request.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="setting"></param>
        public override void SetSettingValue(DeviceAddress device, Setting setting)
        {
            // Casts like GetSettingValue above; the call only caches the value, it does not
            // contact the device.
            SetSettingValue(device, (SnmpSetting)setting);
        }
        #endregion

        #region ISnmpManager Members

        /// <summary>
        /// SNMP GET request returning a single value.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="setting"></param>
        /// <returns></returns>
        public string GetSettingValue(DeviceAddress device, SnmpSetting setting)
        {
            // Throws NullReferenceException when GetSetting returns null, which happens on an
            // empty device response.
            return GetSetting(device, setting).Value;
        }

        /// <summary>
        /// Reads one setting. A pending client value is returned first, then the device cache, and
        /// only otherwise the device is asked. No-such answers are cached and reported as
        /// NoSuchName errors, both when they are first received and on every later call.
        /// </summary>
        public SnmpSetting GetSetting(DeviceAddress device, SnmpSetting setting)
        {
            var ip = device.HostAddress;
            SnmpSetting snmpSetting = null;

            ValidateSnmpGetParameters(ip, setting);

            //Data returned from cache.
            var client = clientCache.Find(ip, GetClientCacheKey(setting));
            // Looked up before any query so a remembered no-such answer prevents another request.
            var noSuchCache = noSuchInstanceCache.Find(ip, GetDeviceCacheKey(setting));

            // A pending value from SetSettingValue is returned as the same object that was stored,
            // without contacting the device.
            if (client != null)
            {
                Log.DebugFormat("Snmp.GetSettingValue ({0},{1})({2}) (client cache)", ip, setting.Oid, setting.ObfuscateLogValue(client.Value));
                return client;
            }

            string method = "device cache";
            string key = GetDeviceCacheKey(setting);
            var collection = deviceCache.Find(ip, key);

            // The device is queried only when neither cache has an entry for this key; a no-such
            // hit skips the query and is reported below.
            if (collection == null && noSuchCache == null)
            {
                collection = Get(device, setting);
                if (collection.Count > 0)
                {
                    // Only the first variable is checked, as a single-OID request is expected to
                    // return one.
                    if (collection[0].Type == SnmpVariableType.NoSuchObjectException || collection[0].Type == SnmpVariableType.NoSuchInstanceException)
                    {
                        noSuchInstanceCache.Add(ip, key, collection);
                        ThrowExceptionMessageWithLogging(new SnmpSettingException("Error Type=" + "NoSuchName" + " Error Index=" + 1 + ", oid=" + collection[0].ObjectIdentifier));

                    }
                    // Reached for normal answers; an empty response is not cached and comes back
                    // as null from this method.
                    deviceCache.Add(ip, key, collection);
                }
                method = "device"; 
            }
            // Reports a no-such answer that was cached on an earlier call.
            if (noSuchCache != null && noSuchCache.Count > 0)
            {
                Log.Debug("Encountered an already executed noSuch items");
                ThrowExceptionMessageWithLogging(new SnmpSettingException("Error Type=" + "NoSuchName" + " Error Index=" + 1 + ", oid=" + noSuchCache[0].ObjectIdentifier));
            }

            // Only the first variable is converted; extra variables of a multi-variable answer
            // stay in the cache but are not returned.
            if (collection.Count > 0)
            {
                snmpSetting = GetSnmpSettingByVariable(collection[0], setting.Oidtype);
                // The version is copied because GetSnmpSettingByVariable builds a setting without
                // it.
                snmpSetting.Version = setting.Version;
            }
            Log.DebugFormat("Snmp.GetSettingValue ({0},{1}) = {2} ({3})", ip, setting.Oid, snmpSetting == null ? "NOVALUE" : setting.ObfuscateLogValue(snmpSetting.Value), method);
            return snmpSetting;
        }


        #region ISnmpManager Members

        /// <summary>
        /// Doesn't contact the device: the setting is validated and stored in the client cache,
        /// where reads return it and WriteBackCache later sends it. The value must therefore be
        /// complete and valid at this point.
        /// </summary>
        public void SetSettingValue(DeviceAddress device, SnmpSetting setting)
        {
            var ip = device.HostAddress;
            ValidateSnmpSetParameters(ip, setting);

            //Cache stores setting value.
            clientCache.Add(ip, GetClientCacheKey(setting), setting);

            // For octet strings the raw bytes are decoded with Encoding.Default just for the log
            // line, so ValueByteArray must be set for this type.
            if (setting.Oidtype == SnmpOidType.OctetString)
            {
                Log.DebugFormat("Snmp.SetSettingValue (" + ip + ", " + setting.Oid + ", " + setting.ObfuscateLogValue(Encoding.Default.GetString(setting.ValueByteArray))?.ToString() + ") (cached)");
                return;
                
            }
            Log.DebugFormat("Snmp.SetSettingValue (" + ip + ", " + setting.Oid + ", " + setting.ObfuscateLogValue(setting.Value)?.ToString() + ") (cached)");
        }

        /// <summary>
        /// Drops cached device answers and no-such answers for one host. Pending writes in the
        /// client cache are kept, so they are still committed by WriteBackCache.
        /// </summary>
        public void ClearCache(DeviceAddress device)
        {
            Log.Verbose("Snmp.ClearCache - SNMP cache size: " + deviceCache.Count + " - Attempting to remove " + device.HostAddress + " from the SNMP device cache.");
            // The size logged before and after is the count reported by the device cache, so the
            // two lines show how much was removed.
            deviceCache.Clear(device.HostAddress);
            noSuchInstanceCache.Clear(device.HostAddress);
            Log.Verbose("Snmp.ClearCache - SNMP cache size: " + deviceCache.Count + " - Removed " + device.HostAddress + " from the SNMP device cache.");
        }

        /// <summary>
        /// Clears all device caches.
        /// </summary>
        public void ClearCache()
        {
            // Clears every host's device and no-such entries; the client cache of pending writes
            // is left as it is.
            deviceCache.Clear();
            noSuchInstanceCache.Clear();
        }

        /// <summary>
        /// Commits every pending write for the host as one SET, waits for the longest SetDelay, and
        /// checks the results with VerifySettings. Failures of the SET go to HandleException, and
        /// settings that don't verify are reported together in one SnmpSettingVerifyException.
        /// </summary>
        public void WriteBackCache(DeviceAddress device)
        {
            var ip = device.HostAddress;
            Validate(ip, new SnmpSettingException("Host was not specified."));

            int settingDelay = 0;
            // Fetches the per-host table of pending settings; the host's values are taken from it.
            var clientSettings = clientCache.Find(ip);
            List<SnmpSetting> settings = null;

            if (clientSettings != null && clientSettings.Count > 0)
            {
                settings = clientSettings.Values.ToList();
            }

            // With no pending settings nothing is sent and the caches are left untouched.
            if (settings == null)
            {
                return;
            }
            Log.DebugFormat("Snmp.WriteBackCache: Clearing client and device caches for {0}", ip);
            // Both caches are cleared before sending, so the pending values are not read back from
            // the client cache and no earlier device answers are reused.
            clientCache.Clear(ip);

            deviceCache.Clear(ip);

            var collection = new SnmpVariableCollection();

            // Every pending value becomes one varbind of the same SET; one unparsable value raises
            // an exception before anything is sent.
            foreach (var setting in settings)
            {
                Log.Debug("Snmp.WriteBackCache: Adding setting (" + setting.Oid + ", " + setting.Oidtype + ", " + setting.ObfuscateLogValue(setting.Value)?.ToString() + ") to collection");
                collection.Add(GetSnmpVariableBySetting(setting));
                // The wait after the commit is the largest SetDelay among the settings: delays 0,
                // 2 and 5 give 5.
                settingDelay = Math.Max(settingDelay, setting.SetDelay);
            }

            // The last setting supplies the version, write credentials, timeout and attempts for
            // the whole SET, so every pending setting for a host is expected to share them.
            var lastSetting = settings.Last();
            if (lastSetting == null)
            {
                ThrowExceptionMessageWithLogging(new SnmpSettingException("Last setting in SNMP cache is not valid"));
            }

            //Can't use covariance so we must convert it ourselves (VS 2010).
            var settingsList = settings.ConvertAll(x => (Setting)x);

            // A failed SET goes to HandleException, which receives the list by reference;
            // verification then runs on the list as HandleException leaves it.
            try
            {
                Set(device, lastSetting, collection);
            }
            catch (Exception e)
            {
                // Exceptions are not thrown directly from here; whatever HandleException does
                // decides whether the wait and verification still run.
                HandleException(ref settingsList, e);
            }

            Log.DebugFormat("Snmp.WriteBackCache: Waiting {0} seconds after commit...", settingDelay);

            // The sleep length comes from GetMilliseconds applied to the largest SetDelay.
            Thread.Sleep(GetMilliseconds(settingDelay));
            Log.Debug("Snmp.WriteBackCache: Verifying settings");
            // Clears the host's device cache once more right before VerifySettings runs, so any
            // entry cached for this host during the wait is dropped.
            deviceCache.Clear(ip);
            // Each setting that fails verification is collected, and a non-empty result raises one
            // exception that lists all of them.
            var failedList = VerifySettings(device, settingsList);
            if (failedList.Any())
            {
                ThrowExceptionMessageWithLogging(new SnmpSettingVerifyException("Failed to set " + failedList.Count + " requested objects", failedList));
            }
            Log.DebugFormat("Snmp.WriteBackCache: Successfully committed {0} cached settings on {1}", settings.Count, ip);
        }
        #endregion

        #endregion

        #region Validation

        /// <summary>
        /// Checks host, setting, OID and credentials for every version; for SNMPv3 the user name,
        /// both passphrases and the context name must also be given.
        /// </summary>
        public void ValidateSnmpGetParameters(string host, SnmpSetting setting)
        {
            Validate(host, new SnmpSettingException("Host was not specified."));
            Validate(setting, new SnmpSettingException("Snmp setting not specified."));
            Validate(setting.Oid, new SnmpSettingException("Snmp setting Oid not specified."));
            Validate(setting.DeviceCredentials, new SnmpSettingException("Credentials not specified"));

            // Only v3 adds these checks; v1/v2c community names are not validated here.
            if(setting.Version == SnmpVersionType.SnmpVersion3)
            {
                Validate(setting.DeviceCredentials.SnmpV3Username, new SnmpSettingException("SNMPv3 username not specified"));
                Validate(setting.DeviceCredentials.SnmpV3AuthenticationPassword, new SnmpSettingException("SNMPv3 authentication passphrase not specified"));
                Validate(setting.DeviceCredentials.SnmpV3PrivacyPassword, new SnmpSettingException("SNMPv3 privacy passphrase not specified"));
                Validate(setting.DeviceCredentials.SnmpV3ContextName, new SnmpSettingException("SNMPv3 context name not specified"));
            }
        }

        /// <summary>
        /// Writes need everything a read needs, plus the OID type and value used later by
        /// GetSnmpVariableBySetting.
        /// </summary>
        public void ValidateSnmpSetParameters(string host, SnmpSetting setting)
        {
            ValidateSnmpGetParameters(host, setting);

            Validate(setting.Oidtype, new SnmpSettingException("Snmp setting Oidtype not specified."));
            Validate(setting.Value, new SnmpSettingException("Snmp setting Value not specified."));
        }

        /// <summary>
        /// Gets the Engine ID from the SNMP Response Packet (SYN Phase) 
        /// </summary>
        /// <param name="address">IP/Hostname</param>
        /// <param name="snmpSetting">SNMP Settings</param>
        /// <returns></returns>
        public byte[] GetEngineID(DeviceAddress address, SnmpSetting snmpSetting)
        {
            byte[] engineID = null;
            try
            {
                // Builds a GET with RequestID 1 and no variables; the agent's reply to it carries
                // the authoritative engine ID in the header.
                NetToolWorks.Snmp.GetPdu getPdu = new NetToolWorks.Snmp.GetPdu { RequestID = 1 };

                NetToolWorks.Snmp.SnmpVersion3 snmpVersion3 = new NetToolWorks.Snmp.SnmpVersion3 { PDU = getPdu };
                // Only the Reportable flag is set, without authentication or privacy, so the agent
                // can answer before user credentials are used.
                snmpVersion3.Header.MessageFlags = NetToolWorks.Snmp.SnmpMessageFlags.Reportable;

                // It's a new connection so try to get the EngineID
                if (new EapNetworkLib.SnmpUdp.SnmpUdpClient().Request(address.HostAddress, snmpVersion3.Encode(), snmpSetting.Timeout.TimeoutMillis, snmpSetting.TotalAttempts, snmpSetting.GetDelay) is byte[] response)
                {
                    // The reply is decoded into the same message object, and the engine ID is read
                    // from its header.
                    snmpVersion3.Decode(response);
                    engineID = snmpVersion3.Header.AuthoritiveEngineInformation.EngineID;
                    EapLog.EapNetworkLibLog.Debug("src=SnmpManager, method=GetEngineID, message=Retrieved engine id=" + BitConverter.ToString(engineID).Replace("-", string.Empty));
                }
            }
            catch (Exception e)
            {
                // Any failure, including timeouts or decoding errors, is logged and gives null
                // instead of an exception.
                engineID = null;
                Log.Error($"src=SnmpManager, method=GetEngineID, message=Caught exception {e.GetType()} " +
                    "with message:" + e.Message + " attempting to retrieve engine id.\n\nStack=" + e.StackTrace + "\n\n");
            }
            // Null also comes back when Request returns something that isn't a byte array.
            return engineID;
        }

        #endregion
    }
}
