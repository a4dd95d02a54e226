/*
 * Reads, writes and deletes device credentials, choosing where to go by the device document id.
 * The local and global ids go to the credentials data source, where passwords are kept protected:
 * writes pass through EncryptCredentials and reads through DecryptCredentials, both using the one
 * Encryption built in the constructor from the data source's entropy. Any other id is looked up as
 * a device record in the device data source. Its slots (cloud, local, device, last-good,
 * cross-pool last-good) are read or replaced directly and the record is then upserted. Deletes and
 * most stores first reset last-good credentials, either on one device or on all devices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Ext.Persist;

namespace IXVEVO.Ralvidor.Connector.Ext.Credentials
{
    public class CredentialStore : ICredentialStore
    {
        private readonly ICredentialsDS credentialsDS;
        private readonly IDeviceDS deviceDS;
        /// <summary>
        /// Static, but assigned on each constructor call, so all instances share whichever tracer
        /// was created last.
        /// </summary>
        private static ITracer tracer;
        /// <summary>
        /// Built once per instance from the stored entropy; every encrypt and decrypt call made by
        /// this class passes this instance.
        /// </summary>
        private readonly Encryption encryption;

        public CredentialStore(ICredentialsDS credentialsDS, IDeviceDS deviceDS)
        {

            Guard.ArgumentNotNull(credentialsDS, "credsDS");
            Guard.ArgumentNotNull(deviceDS, nameof(deviceDS));
            tracer = InstrumentationFactory.CreateTracer(typeof(CredentialStore));
            this.credentialsDS = credentialsDS;
            this.deviceDS = deviceDS;

            // Construction itself reads the entropy record from the credentials data source,
            // before any credential call is made.
            DSEntropy dsEntropy = credentialsDS.RetrieveEntropy();
            Guard.ArgumentNotNull(dsEntropy, nameof(dsEntropy));
            encryption = new Encryption(dsEntropy.Entropy);
        }
        public Dictionary<long, DeviceCredentials> GetJamCredentials()
        {
            // Every jam credential row is decrypted and keyed by its device document id. The
            // dictionary is presized to the row count, and two rows with the same id make
            // Dictionary.Add throw ArgumentException.
            IReadOnlyCollection<DeviceDSCredentials> allJamCredentials = credentialsDS.RetrieveJamCredentials();
            var jamCredentials = new Dictionary<long, DeviceCredentials>(allJamCredentials.Count);
            foreach (DeviceDSCredentials dsCredentials in allJamCredentials)
            {
                var cred = DecryptCredentials(new DeviceCredentials(dsCredentials), encryption);
                jamCredentials.Add(dsCredentials.DeviceDocumentId, cred);
            }
            return jamCredentials;
        }

        /// <summary>
        /// Clears credentials for one target and returns whether the final data-source write
        /// succeeded. The two local branches and the global branch reset last-good on every device
        /// before touching the credentials data source. A device id instead resets only that
        /// device, edits its record in place and upserts it.
        /// </summary>
        public bool DeleteCredentials(int deviceDocumentId, DSCredentialsType credentialType, DeviceCredentialsRequest request)
        {
            if (deviceDocumentId == DSDevice.DeviceDocIdLocal && request != null)
            {
                // A list of credentials for all devices will probably not be in the cache when doing a delete. 
                // We don't have a deviceDocId, but we know it's not Cloud and not Global.
                // Passing at least the CredType lets us handle the cache.
                deviceDS.ResetAllLastGood();
                // Deletes only the local entry of the requested kind (for example SNMP v3) and
                // leaves the other local kinds in place.
                return credentialsDS.DeleteCredentials(deviceDocumentId, DSCredentialsType.Local, request.CredType);
            }

            if (deviceDocumentId == DSDevice.DeviceDocIdLocal)
            {
                // A list of credentials for all devices will probably not be in the cache when doing a delete. 
                // We don't have a deviceDocId, so all possible should be removed, therefore need to reset all device cache 
                // but still don't know the CredType
                deviceDS.ResetAllLastGood();
                // With no request there is no kind to narrow by, so every local entry for this id
                // is deleted.
                return credentialsDS.DeleteCredentials(deviceDocumentId, DSCredentialsType.Local);
            }

            if (deviceDocumentId == DSDevice.DeviceDocIdGlobal)
            {
                // The global case writes request.Credentials under credentialType's name through
                // UpdateCredentials instead of removing a row. The reset runs before request is
                // checked.
                deviceDS.ResetAllLastGood();
                Guard.ArgumentNotNull(request, nameof(request));

                return credentialsDS.UpdateCredentials(new DeviceDSCredentials(DSDevice.DeviceDocIdGlobal,
                    request.Credentials, credentialType.ToString()), true);
            }

            // Any other id is a device record. A missing record is logged as a warning and
            // reported as false without any write.
            DSDevice dsDevice = deviceDS.GetDeviceByDocumentId(deviceDocumentId);
            if (dsDevice == null)
            {
                tracer.WarningMsg("DeleteCredentials() for deviceDocumentId={0} returned Null dsDevice", null, deviceDocumentId);
                return false;
            }
            // The reset runs before the slots change, whichever branch follows.
            dsDevice.ResetLastGood();

            // A Cloud delete clears only the cloud slot; local and device credentials stay.
            if (credentialType == DSCredentialsType.Cloud)
            {
                dsDevice.CloudCredentials = null;
            }
            else if (string.IsNullOrWhiteSpace(credentialType.ToString()))
            {
                dsDevice.CloudCredentials = null;
                dsDevice.DeviceCredentials = null;
                dsDevice.LocalCredentials = null;
            }
            else
            {
                // cheap hack to remove global local creds.
                if (request != null && dsDevice.LocalCredentials != null)
                {
                    // Clears only the local slot that matches the requested kind. WHP maps to the
                    // Admin slot, and kinds not listed here change nothing.
                    switch (request.CredType)
                    {
                        case CredentialType.WHP:
                            dsDevice.LocalCredentials.Admin = null;
                            break;
                        case CredentialType.SnmpV1V2Read:
                            dsDevice.LocalCredentials.SnmpV1V2Read = null;
                            break;
                        case CredentialType.SnmpV1V2ReadWrite:
                            dsDevice.LocalCredentials.SnmpV1V2ReadWrite = null;
                            break;
                        case CredentialType.SnmpV3:
                            dsDevice.LocalCredentials.SnmpV3 = null;
                            break;
                        default:
                            break;
                    }

                    // Once all four slots are empty, the whole local set is dropped. Example:
                    // local holds only SnmpV3 and the request is for SnmpV3; after the switch
                    // every slot is null, so LocalCredentials becomes null.
                    if (dsDevice.LocalCredentials.Admin == null &&
                        dsDevice.LocalCredentials.SnmpV1V2Read == null &&
                        dsDevice.LocalCredentials.SnmpV1V2ReadWrite == null &&
                        dsDevice.LocalCredentials.SnmpV3 == null)
                    {
                        dsDevice.LocalCredentials = null;
                    }
                }
                else
                {
                    // With no request, or no local set to narrow, the whole local set is cleared.
                    dsDevice.LocalCredentials = null;
                }
                // Every non-Cloud branch also clears the device credentials.
                dsDevice.DeviceCredentials = null;
            }
            // Each device-level delete ends in the same upsert, with both flags set to true.
            return deviceDS.UpsertDevice(dsDevice, true, true);
        }

        /// <summary>
        /// Returns every credential set known for the id, or null. Local and global ids read rows
        /// from the data source and decrypt each one. A device id collects its non-null slots in
        /// the fixed order cloud, last-good, cross-pool last-good, device, local, exactly as held
        /// on the record. A missing device, a null row set or an empty result each give null, never
        /// an empty list.
        /// </summary>
        public IReadOnlyCollection<DeviceCredentials> GetCredentials(int deviceDocumentId)
        {
            var result = new List<DeviceCredentials>();
            //for global or local credential only, lets read it directly from source.
            if (deviceDocumentId == DSDevice.DeviceDocIdLocal || deviceDocumentId == DSDevice.DeviceDocIdGlobal)
            {
                var creds = credentialsDS.RetrieveCredentials(deviceDocumentId);
                if (creds == null)
                {
                    return null;
                }
                result.AddRange(creds.Select(dsCredentials => DecryptCredentials(new DeviceCredentials(dsCredentials), encryption)));
            }
            else
            {
                DSDevice device = deviceDS.GetDeviceByDocumentId(deviceDocumentId);
                if (device == null)
                {
                    return null;
                }

                if (device.CloudCredentials != null)
                {
                    result.Add(device.CloudCredentials);
                }
                if (device.LastGoodCredentials != null)
                {
                    result.Add(device.LastGoodCredentials);
                }
                if (device.LastGoodCrossPoolCredentials != null)
                {
                    result.Add(device.LastGoodCrossPoolCredentials);
                }
                if (device.DeviceCredentials != null)
                {
                    result.Add(device.DeviceCredentials);
                }
                if (device.LocalCredentials != null)
                {
                    result.Add(device.LocalCredentials);
                }
            }

            if (result.Count == 0)
            {
                tracer.WarningMsg("RetrieveCredentials() No credentials for deviceDocumentId={0}", null, deviceDocumentId);
                return null;
            }
            return result;
        }

        /// <summary>
        /// Returns one credential set by type. Local and global ids read and decrypt the single
        /// matching row. Device ids map LastGood, LastGoodCrossPool, Local and Cloud to the
        /// record's slots; any other type, such as GlobalCloud or IsvCallback, returns null.
        /// </summary>
        public DeviceCredentials GetCredentials(int deviceDocumentId, DSCredentialsType credentialType)
        {
            Guard.ArgumentNotNull(credentialType, nameof(credentialType));
            DSDevice device;
            DeviceCredentials credentials;
            if (deviceDocumentId == DSDevice.DeviceDocIdLocal || deviceDocumentId == DSDevice.DeviceDocIdGlobal)
            {
                //for global or local credential only, lets read it directly from source.
                DeviceDSCredentials dsCredentials = credentialsDS.RetrieveCredentials(deviceDocumentId, credentialType);
                if (dsCredentials != null)
                {
                    return DecryptCredentials(new DeviceCredentials(dsCredentials), encryption);
                }
                return null;
            }

            device = deviceDS.GetDeviceByDocumentId(deviceDocumentId);
            if (device == null)
            {
                // A missing device is logged as an error and gives null.
                tracer.ErrorMsg("dsDevice was null");
                return null;
            }

            tracer.DebugMsg("GetCredentials for credential type={0} device={1}", null, credentialType, deviceDocumentId);
            credentials = null;

            switch (credentialType)
            {
                case DSCredentialsType.LastGood:
                {
                    credentials = device.LastGoodCredentials;

                    break;
                }
                case DSCredentialsType.LastGoodCrossPool:
                {
                    credentials = device.LastGoodCrossPoolCredentials;
                    break;
                }
                case DSCredentialsType.Local:
                {
                    credentials = device.LocalCredentials;
                    break;
                }
                case DSCredentialsType.Cloud:
                {
                    credentials = device.CloudCredentials;
                    break;
                }
            }
            // note default is handled outside, callers don't want to care about exceptions
            return credentials;
        }

        /// <summary>
        /// Saves a credential set and returns whether the write succeeded. A set whose Admin, SNMP
        /// v1/v2 read, read-write and v3 slots are all null counts as empty and acts as a delete.
        /// </summary>
        public bool StoreCredentials(int deviceDocumentId, DeviceCredentials deviceCredentials, DSCredentialsType credentialType)
        {
            Guard.ArgumentNotNull(deviceCredentials, nameof(deviceCredentials));
            Guard.ArgumentNotNull(credentialType, nameof(credentialType));
            var isDeviceCredentialsEmpty = deviceCredentials.Admin == null && deviceCredentials.SnmpV1V2Read == null && 
                                            deviceCredentials.SnmpV1V2ReadWrite == null && deviceCredentials.SnmpV3 == null;

            if (deviceDocumentId == DSDevice.DeviceDocIdLocal || deviceDocumentId == DSDevice.DeviceDocIdGlobal)
            {
                // Local and global writes reset last-good on every device first. Non-empty sets
                // are encrypted before they reach the data source.
                deviceDS.ResetAllLastGood();
                if (!isDeviceCredentialsEmpty)
                {
                    return credentialsDS.UpdateCredentials(new DeviceDSCredentials(deviceDocumentId, EncryptCredentials(deviceCredentials, encryption), credentialType.ToString()), false);
                }
                // An empty set deletes the entry for the id and type that were passed.
                return credentialsDS.DeleteCredentials(deviceDocumentId, credentialType);
            }

            DSDevice dsDevice = deviceDS.GetDeviceByDocumentId(deviceDocumentId);

            if (dsDevice == null)
            {
                // Should never get here as anybody requesting a store would need to know the device
                // documentId, e.g. wouldn't have it if device doesn't exist
                tracer.ErrorMsg("dsDevice was null");
                return false;
            }

            // For device ids, an empty set is stored as null, which clears the chosen slot.
            if (isDeviceCredentialsEmpty)
            {
                // Overwriting existing credentials, so wipe them
                deviceCredentials = null;
            }
            // Only LastGood, Local and Cloud pick a slot. LastGood does not reset last-good, while
            // Local and Cloud reset it after assigning. Any other type leaves the slots unchanged
            // but still upserts the record.
            if (credentialType == DSCredentialsType.LastGood)
            {
                dsDevice.LastGoodCredentials = deviceCredentials;
            }
            else if (credentialType == DSCredentialsType.Local)
            {
                dsDevice.LocalCredentials = deviceCredentials;
                dsDevice.ResetLastGood();
            }
            else if (credentialType == DSCredentialsType.Cloud)
            {
                dsDevice.CloudCredentials = deviceCredentials;
                dsDevice.ResetLastGood();
            }
            // note default is handled outside, callers don't want to care about exceptions
            if (isDeviceCredentialsEmpty)
            {
                // Clearing a slot upserts with both flags true, the same call DeleteCredentials
                // makes.
                return deviceDS.UpsertDevice(dsDevice, true, true);
            }
            // A non-empty store passes true as the last argument for every type except LastGood.
            return deviceDS.UpsertDevice(dsDevice, true, false, (credentialType != DSCredentialsType.LastGood));
        }

        /// <summary>
        /// Copies cross-pool last-good state from an incoming device record onto the stored one.
        /// The two cred-store types are saved by their own upsert first. The cross-pool set is then
        /// assigned, stripped of the parts whose store type is IsvCallback, and saved with the full
        /// device upsert.
        /// </summary>
        public bool StoreCrossPoolCredentials(int deviceDocumentId, DSDevice incomingDevice)
        {
            Guard.ArgumentNotNull(incomingDevice, nameof(incomingDevice));

            DSDevice dsDevice = deviceDS.GetDeviceByDocumentId(deviceDocumentId);
            if (dsDevice == null)
            {
                // Should never get here as anybody requesting a store would need to know the device
                // documentId, e.g. wouldn't have it if device doesn't exist
                tracer.ErrorMsg("dsDevice was null");
                return false;
            }
            
            dsDevice.ResetLastGood();
            dsDevice.LastGoodAdminCredStore = incomingDevice.LastGoodAdminCredStore;
            dsDevice.LastGoodSnmpCredStore = incomingDevice.LastGoodSnmpCredStore;
            deviceDS.UpsertLastGoodCredStore(dsDevice);

            dsDevice.LastGoodCrossPoolCredentials = incomingDevice.LastGoodCrossPoolCredentials;
            // If the last good admin credstore type is IsvCallback then we don't want to set the password
            if (incomingDevice.LastGoodAdminCredStore == DSCredentialsType.IsvCallback && dsDevice.LastGoodCrossPoolCredentials != null)
            {
                // Skipped when the incoming cross-pool credentials are null.
                dsDevice.LastGoodCrossPoolCredentials.Admin = null;
            }

            // If the last good snmp credstore type is IsvCallback then we don't want to set any of the snmp creds
            if (incomingDevice.LastGoodSnmpCredStore == DSCredentialsType.IsvCallback && dsDevice.LastGoodCrossPoolCredentials != null)
            {
                // The three SNMP slots are cleared together, and only when the SNMP store type is
                // IsvCallback; the admin slot depends only on the admin store type.
                dsDevice.LastGoodCrossPoolCredentials.SnmpV3 = null;
                dsDevice.LastGoodCrossPoolCredentials.SnmpV1V2ReadWrite = null;
                dsDevice.LastGoodCrossPoolCredentials.SnmpV1V2Read = null;
            }

            return deviceDS.UpsertDevice(dsDevice); 
        }

        /// <summary>
        /// Builds a copy with DSDevice.CopyCredentials, then replaces each non-null password on
        /// that copy with encryption.Protect of the matching input password. Only password fields
        /// change. A null SnmpV3 ends the work early, because its two passwords are the last ones
        /// left.
        /// </summary>
        public static DeviceCredentials EncryptCredentials(DeviceCredentials deviceCredentials, Encryption encryption)
        {
            Guard.ArgumentNotNull(deviceCredentials, nameof(deviceCredentials));
            Guard.ArgumentNotNull(encryption, nameof(encryption));
            var encryptedCredentials = DSDevice.CopyCredentials(deviceCredentials);

            if (deviceCredentials.Admin?.Password != null)
            {
                encryptedCredentials.Admin.Password = encryption.Protect(deviceCredentials.Admin.Password);
            }
            if (deviceCredentials.SnmpV1V2Read?.Password != null)
            {
                encryptedCredentials.SnmpV1V2Read.Password = encryption.Protect(deviceCredentials.SnmpV1V2Read.Password);
            }
            if (deviceCredentials.SnmpV1V2ReadWrite?.Password != null)
            {
                encryptedCredentials.SnmpV1V2ReadWrite.Password = encryption.Protect(deviceCredentials.SnmpV1V2ReadWrite.Password);
            }
            if (deviceCredentials.SnmpV3 == null)
            {
                return encryptedCredentials;
            }
            if (deviceCredentials.SnmpV3.AuthenticationPassword != null)
            {
                encryptedCredentials.SnmpV3.AuthenticationPassword = encryption.Protect(deviceCredentials.SnmpV3.AuthenticationPassword);
            }
            if (deviceCredentials.SnmpV3.PrivacyPassword != null)
            {
                encryptedCredentials.SnmpV3.PrivacyPassword = encryption.Protect(deviceCredentials.SnmpV3.PrivacyPassword);
            }
            return encryptedCredentials;
        }

        /// <summary>
        /// Mirrors EncryptCredentials: the same five password fields are handled, and each non-null
        /// one is replaced with encryption.Unprotect of the input value.
        /// </summary>
        public static DeviceCredentials DecryptCredentials(DeviceCredentials deviceCredentials, Encryption encryption)
        {
            Guard.ArgumentNotNull(deviceCredentials, nameof(deviceCredentials));
            Guard.ArgumentNotNull(encryption, nameof(encryption));
            var decryptedCredentials = DSDevice.CopyCredentials(deviceCredentials);

            if (deviceCredentials.Admin?.Password != null)
            {
                decryptedCredentials.Admin.Password = encryption.Unprotect(deviceCredentials.Admin.Password);
            }
            if (deviceCredentials.SnmpV1V2Read?.Password != null)
            {
                decryptedCredentials.SnmpV1V2Read.Password = encryption.Unprotect(deviceCredentials.SnmpV1V2Read.Password);
            }
            if (deviceCredentials.SnmpV1V2ReadWrite?.Password != null)
            {
                decryptedCredentials.SnmpV1V2ReadWrite.Password = encryption.Unprotect(deviceCredentials.SnmpV1V2ReadWrite.Password);
            }
            if (deviceCredentials.SnmpV3 == null)
            {
                return decryptedCredentials;
            }
            if (deviceCredentials.SnmpV3.AuthenticationPassword != null)
            {                
                decryptedCredentials.SnmpV3.AuthenticationPassword = encryption.Unprotect(deviceCredentials.SnmpV3.AuthenticationPassword);
            }
            if (deviceCredentials.SnmpV3.PrivacyPassword != null)
            {
                decryptedCredentials.SnmpV3.PrivacyPassword = encryption.Unprotect(deviceCredentials.SnmpV3.PrivacyPassword);
            }
            return decryptedCredentials;
        }
    }
}
