/*
 * Keeps a local LiteDB store of device records, keyed by model name plus intrinsic id, with their
 * credential sets encrypted at rest and decrypted on every read. Each public operation takes the
 * shared LiteDBLock.DbLock, opens a fresh LiteDatabase on the connector data file, and disposes it
 * before returning. Writes go through UpsertDeviceWithoutLock, which either inserts a new record
 * or has UpdateDevice merge the incoming device with the stored one. In that merge, fields the
 * caller left empty keep their stored values. The constructor must run first: it creates the
 * unique index and loads or creates the entropy that keys the shared Encryption instance. Database
 * errors on upsert are logged and also posted upstream as a server log work result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Caching;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Ext.Credentials;
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;
using LiteDB;
using MemoryCache = System.Runtime.Caching.MemoryCache;

namespace IXVEVO.Ralvidor.Connector.Ext.Persist
{
    /// <summary>
    /// The device data store.
    /// </summary>
    public class DeviceDS : IDeviceDS
    {
        private static readonly ITracer tracer = InstrumentationFactory.CreateTracer(typeof(DeviceDS));

        /// <summary>
        /// The object we will use as a lock for encryption work.
        /// </summary>
        private static readonly object encryptionLock = new object();

        /// <summary>
        /// Name of the LiteDB collection that holds one DSDevice document per device.
        /// </summary>
        private const string collectionName = "devices";
        /// <summary>
        /// Name of the collection holding the entropy record; RetrieveEntropy reads the first
        /// document here or creates one if the collection is empty.
        /// </summary>
        private const string entropyCollectionName = "entropy";
        /// <summary>
        /// Built once in the constructor from the stored entropy and reused for every encrypt and
        /// decrypt call this instance makes.
        /// </summary>
        private readonly Encryption encryption;
        /// <summary>
        /// Used only to post database error reports built by the error-report method further down.
        /// </summary>
        private readonly IWorkResultResponder responder;
        /// <summary>
        /// Supplies the connector id and guid that are attached to database error reports.
        /// </summary>
        private readonly ICloudProxyData cloudProxyData;

        /// <summary>
        /// Full path of the LiteDB file, taken from the dynamic config directory with the file name
        /// appended; every method opens a new LiteDatabase on it.
        /// </summary>
        private readonly string connectionString =
            DirectoryFinder.GetDynamicConfigDirectory("ConnectorData.db");

        /// <summary>
        /// Both dependencies must be non-null. Index creation runs first under the database lock.
        /// Then RetrieveEntropy takes the lock again to build the Encryption instance, so no read
        /// or write can run before the key exists.
        /// </summary>
        public DeviceDS(IWorkResultResponder responder, ICloudProxyData cloudProxyData)
        {
            Guard.ArgumentNotNull(responder, "responder");
            Guard.ArgumentNotNull(cloudProxyData, "cloudProxyData");

            this.responder = responder;
            this.cloudProxyData = cloudProxyData;

            // The same static lock object guards every database open in this class, so only one
            // LiteDatabase instance touches the file at a time from code that uses it.
            lock (LiteDBLock.DbLock)
            {
                using (LiteDatabase db = new LiteDatabase(this.connectionString))
                {
                    try
                    {
                        var devices = db.GetCollection<DSDevice>(collectionName);
                        // Makes IntrinsicAttribute a unique index. A second insert with the same
                        // model name and intrinsic id is then rejected by LiteDB with a
                        // LiteException, which the insert path catches and handles.
                        devices.EnsureIndex(x => x.IntrinsicAttribute, true);

                        tracer.VerboseMsg("Connection created.");
                    }
                    catch (LiteException lex)
                    {
                        // A failure here is only logged, and construction still goes on to load
                        // the entropy.
                        tracer.ErrorMsg("Exception thrown while initializing data store", lex);
                    }
                }
            }
            // The entropy string is persisted, so every DeviceDS built on the same file gets the
            // same key and can decrypt records written by another instance.
            this.encryption = new Encryption(RetrieveEntropy().Entropy);
        }

        /// <summary>
        /// Looks up by the LiteDB document id, not by any device identity field; returns null when
        /// no document has that id.
        /// </summary>
        public DSDevice GetDeviceByDocumentId(int id)
        {
            lock (LiteDBLock.DbLock)
            {
                using (LiteDatabase db = new LiteDatabase(this.connectionString))
                {
                    DSDevice device = db.GetCollection<DSDevice>(collectionName).FindById(id);
                    if (device != null)
                    {
                        // Stored credentials are encrypted, so they are decrypted in place on the
                        // loaded object before it is returned to the caller.
                        device = DecryptDSDeviceCredentials(device, this.encryption);
                    }
                    return device;
                }
            }
        }

        /// <summary>
        /// Matches the nullable cloud device id stored in DeviceIdentity; a null id matches records
        /// whose DeviceId is also null. The first match in collection order is returned.
        /// </summary>
        public DSDevice GetDeviceByDeviceId(long? id)
        {
            lock (LiteDBLock.DbLock)
            {
                using (LiteDatabase db = new LiteDatabase(this.connectionString))
                {
                    var dsDeviceCollection = db.GetCollection<DSDevice>(collectionName);
                    // The null-conditional operators turn a null collection or null result into a
                    // null device instead of an exception.
                    DSDevice device = dsDeviceCollection?.Find(d => d.DeviceIdentity.DeviceId == id)?.FirstOrDefault();
                    return device != null ? DecryptDSDeviceCredentials(device, this.encryption) : null;
                }
            }
        }

        /// <summary>
        /// Uses the same model-name plus intrinsic-id pair that the upsert path uses as its record
        /// key. Both strings must match exactly, so case differences give no match.
        /// </summary>
        public DSDevice GetDevice(string modelName, string intrinsicId)
        {
            lock (LiteDBLock.DbLock)
            {
                using (LiteDatabase db = new LiteDatabase(this.connectionString))
                {
                    ILiteCollection<DSDevice> col = db.GetCollection<DSDevice>(collectionName);
                    // The whole match set is materialized before the first element is taken; with
                    // the unique index there should be at most one.
                    List<DSDevice> results =
                        col.Find(d => d.IntrinsicAttribute.ModelName == modelName &&
                                      d.IntrinsicAttribute.IntrinsicId == intrinsicId).ToList();
                    DSDevice device = results.FirstOrDefault();
                    return device == null ? null : DecryptDSDeviceCredentials(device, this.encryption);
                }
            }
        }

        /// <summary>
        /// Same lookup as GetDeviceByDeviceId but takes a non-nullable id and returns null early
        /// when the collection cannot be obtained.
        /// </summary>
        public DSDevice GetDeviceByCloudId(long id)
        {
            lock (LiteDBLock.DbLock)
            {
                using (LiteDatabase db = new LiteDatabase(this.connectionString))
                {
                    var dsDeviceCollection = db.GetCollection<DSDevice>(collectionName);
                    if (dsDeviceCollection == null)
                    {
                        return null;
                    }

                    // Example: id 42 returns the first stored record whose DeviceIdentity.DeviceId
                    // is 42, with credentials decrypted.
                    List<DSDevice> results = dsDeviceCollection.Find(d => d.DeviceIdentity.DeviceId == id)?.ToList();
                    DSDevice device = results?.FirstOrDefault();
                    return device == null ? null : DecryptDSDeviceCredentials(device, this.encryption);
                }
            }
        }

        /// <summary>
        /// Two-stage search: LiteDB first narrows the set to records whose host name contains
        /// "wpp.". The CloudId() comparison then runs in memory on that list, because it is a
        /// method call on the addressing object.
        /// </summary>
        public DSDevice GetDeviceByWppDeviceCloudId(string id)
        {
            lock (LiteDBLock.DbLock)
            {
                using (LiteDatabase db = new LiteDatabase(this.connectionString))
                {
                    var dsDeviceCollection = db.GetCollection<DSDevice>(collectionName);
                    if (dsDeviceCollection == null)
                    {
                        return null;
                    }

                    // The Contains test is case-sensitive, so a host name with "WPP." is not
                    // picked up by this filter.
                    List<DSDevice> results = dsDeviceCollection.Find(d => d.Addressing.HostName.Contains("wpp.")).ToList(); ;
                    // List.Find returns the first element whose CloudId() equals id, or null when
                    // none does.
                    DSDevice device = results.Find(delegate (DSDevice d)
                       {
                           return d.Addressing.CloudId() == id;
                       });
                    return device == null ? null : DecryptDSDeviceCredentials(device, this.encryption);
                }
            }
        }

        /// <summary>
        /// Default upsert: stored cloud credentials win when the record has cloud credential sync
        /// disabled, and the call is not a credential delete.
        /// </summary>
        public bool UpsertDevice(DSDevice device)
        {
            return UpsertDevice(device, true, false);
        }

        /// <summary>
        /// Takes the database lock and then hands off to the lock-free upsert. It returns false
        /// only when the collection is missing or a LiteException was caught and reported.
        /// </summary>
        public bool UpsertDevice(DSDevice device, bool useExistingCredentials, bool isDeleteCredentialsRequest)
        {
            Guard.ArgumentNotNull(device, "device");
            lock (LiteDBLock.DbLock)
            {
                return UpsertDeviceWithoutLock(device, useExistingCredentials, isDeleteCredentialsRequest);
            }
        }

        /// <summary>
        /// Same as the three-flag overload, but resetLastGood true stops the stored last-good and
        /// last-good cross-pool credentials from being copied into the update.
        /// </summary>
        public bool UpsertDevice(DSDevice device, bool useExistingCredentials, bool isDeleteCredentialsRequest, bool resetLastGood)
        {
            Guard.ArgumentNotNull(device, "device");
            lock (LiteDBLock.DbLock)
            {
                return UpsertDeviceWithoutLock(device, useExistingCredentials, isDeleteCredentialsRequest, false, resetLastGood);
            }
        }

        /// <summary>
        /// Inserts or updates the given device. This method doesn't lock the database, so callers to this method should be inside a
        /// LiteDBLock.
        /// </summary>
        /// <param name="device">The device to insert or update.</param>
        /// <param name="useExistingCredentials">Whether the server-credentials in the device should be used.</param>
        /// /// <param name="isDeleteCredentials">If the IsDeleteDevicesRequest is true, we know the incoming credential blob is
        /// used for deleting the credentials and might have only part of them</param>
        /// <returns>True if the device was successfully upserted, false otherwise.</returns>
        private bool UpsertDeviceWithoutLock(DSDevice device, bool useExistingCredentials, bool isDeleteCredentials)
        {
            // Passes isDeleteReboot false, so a null Reboot, P9100Enabled or RFUEnabled on the
            // incoming device is refilled from the stored record.
            return UpsertDeviceWithoutLock(device, useExistingCredentials, isDeleteCredentials, false);
        }

        /// <summary>
        /// Copies only the three last-good credential store markers onto the stored record. The
        /// record is written without decrypting or re-encrypting, so its encrypted credential
        /// fields go back exactly as they were read. Nothing happens when no record has the same
        /// model name and intrinsic id.
        /// </summary>
        public void UpsertLastGoodCredStore(DSDevice device)
        {
            try
            {
                lock (LiteDBLock.DbLock)
                {
                    using (LiteDatabase db = new LiteDatabase(this.connectionString))
                    {
                        ILiteCollection<DSDevice> col = db.GetCollection<DSDevice>(collectionName);
                        if (col == null)
                        {
                            return;
                        }

                        // The lookup key is the incoming device's model name and intrinsic id, the
                        // same key the upsert path uses.
                        DSDevice existingDevice =
                            col.Find(
                                d =>
                                    d.IntrinsicAttribute.ModelName == device.IntrinsicAttribute.ModelName &&
                                    d.IntrinsicAttribute.IntrinsicId == device.IntrinsicAttribute.IntrinsicId)
                                ?.FirstOrDefault();

                        if (existingDevice == null)
                        {
                            return;
                        }

                        // Each marker is compared and written separately, so a record whose
                        // markers already match the incoming values causes no write at all.
                        if (!existingDevice.LastGoodCredStore.Equals(device.LastGoodCredStore))
                        {
                            existingDevice.LastGoodCredStore = device.LastGoodCredStore;
                            col.Update(existingDevice);
                        }
                        if (!existingDevice.LastGoodSnmpCredStore.Equals(device.LastGoodSnmpCredStore))
                        {
                            existingDevice.LastGoodSnmpCredStore = device.LastGoodSnmpCredStore;
                            col.Update(existingDevice);
                        }
                        if (!existingDevice.LastGoodAdminCredStore.Equals(device.LastGoodAdminCredStore))
                        {
                            existingDevice.LastGoodAdminCredStore = device.LastGoodAdminCredStore;
                            col.Update(existingDevice);
                        }
                    }
                }
            }
            catch (LiteException lex)
            {
                // LiteDB errors are logged and reported upstream but not rethrown, so callers get
                // no signal that the write failed.
                tracer.ErrorMsg("Exception while upserting device. Input model name = \"{0}\", input instrinsic ID = \"{1}\"", lex, device.IntrinsicAttribute?.ModelName ?? "null", device.IntrinsicAttribute?.IntrinsicId ?? "null");
                this.SplunkDbException(device, lex);
            }
        }

        /// <summary>
        /// Inserts or updates the given device. This method doesn't lock the database, so callers to this method should be inside a
        /// LiteDBLock.
        /// </summary>
        /// <param name="device">The device to insert or update.</param>
        /// <param name="useExistingCredentials">Whether the server-credentials in the device should be used.</param>/// 
        /// <param name="isDeleteCredentials">Whether IsDeleteCredentials is true which means the spooler only requests to delete credentials</param>/// 
        /// <returns>True if the device was successfully upserted, false otherwise.</returns>
        private bool UpsertDeviceWithoutLock(DSDevice device, bool useExistingCredentials, bool isDeleteCredentials, bool isDeleteReboot, bool resetLastGood = false)
        {
            // Callers must already hold LiteDBLock.DbLock; this method only opens and disposes its
            // own LiteDatabase.
            try
            {
                using (LiteDatabase db = new LiteDatabase(this.connectionString))
                {
                    var col = db.GetCollection<DSDevice>(collectionName);
                    if (col == null)
                    {
                        return false;
                    }

                    DateTime now = DateTime.UtcNow;
                    // Read straight from the collection, so existingDevice still carries encrypted
                    // credentials; UpdateDevice decrypts them before merging.
                    DSDevice existingDevice =
                    col.Find(
                        d =>
                            d.IntrinsicAttribute.ModelName == device.IntrinsicAttribute.ModelName &&
                            d.IntrinsicAttribute.IntrinsicId == device.IntrinsicAttribute.IntrinsicId)
                        ?.FirstOrDefault();

                    if (existingDevice == null)
                    {
                        // A new record gets the same UTC timestamp for insert and update time;
                        // these are set on the caller's object and so travel into the copy that is
                        // stored.
                        device.InsertTime = now;
                        device.UpdateTime = now;
                        // Encryption is applied to a new DSDevice built from the incoming device,
                        // and that new object is what gets inserted.
                        DSDevice data = EncryptDSDeviceCredentials(new DSDevice(device), this.encryption);
                        try
                        {
                            col.Insert(data);
                            // Copies the id assigned to the inserted record back onto the caller's
                            // device, so it can be used with GetDeviceByDocumentId.
                            device.Id = data.Id;

                            TraceUpsertMessage(device);
                        }
                        catch (LiteException)
                        {
                            // Excepiton happens during Insert when device with same modelname and intrinsicId already exist
                            // because of LiteDB bug. Manually find it again and update it.
                            IEnumerable<DSDevice> ddStores = col.FindAll();
                            // Fallback scan compares model name and intrinsic id in memory over
                            // every stored record. The first match is merged through UpdateDevice
                            // exactly as the normal update path would.
                            foreach (var ddStore in ddStores)
                            {
                                if (ddStore.IntrinsicAttribute.ModelName == device.IntrinsicAttribute.ModelName &&
                                    ddStore.IntrinsicAttribute.IntrinsicId == device.IntrinsicAttribute.IntrinsicId)
                                {
                                    tracer.InfoMsg("Found match manually " + ddStore.IntrinsicAttribute.ModelName + " && " + ddStore.IntrinsicAttribute.IntrinsicId);
                                    UpdateDevice(device, ddStore, useExistingCredentials, isDeleteCredentials, isDeleteReboot, resetLastGood, now, col);
                                    return true;
                                }
                            }
                        }
                        // Reached after a clean insert, and also when the fallback scan found no
                        // matching record; both report success.
                        return true;
                    }

                    // Record already exists: merge the incoming device into it and overwrite the
                    // stored document.
                    UpdateDevice(device, existingDevice, useExistingCredentials, isDeleteCredentials, isDeleteReboot, resetLastGood, now, col);
                    return true;
                }
            }
            catch (LiteException lex)
            {
                tracer.ErrorMsg("Exception while upserting device. Input model name = \"{0}\", input instrinsic ID = \"{1}\"", lex, device.IntrinsicAttribute?.ModelName ?? "null", device.IntrinsicAttribute?.IntrinsicId ?? "null");
                this.SplunkDbException(device, lex);
                // Any LiteException from opening, querying or updating lands here, is logged, is
                // reported upstream, and turns into a false result.
                return false;
            }
        }

        /// <summary>
        /// Merges a stored record into updateDevice and writes it. It keeps the stored id and
        /// insert time and refreshes the update time. Optional fields the incoming device left null
        /// are filled from the stored record. Credentials are merged under the delete, reset and
        /// sync flags, and the result is re-encrypted before col.Update. It mutates updateDevice,
        /// and, through decryption, existingDevice.
        /// </summary>
        private void UpdateDevice(DSDevice updateDevice, DSDevice existingDevice, bool useExistingCredentials, bool isDeleteCredentials, bool isDeleteReboot, bool resetLastGood, DateTime now, ILiteCollection<DSDevice> col)
        {
            // Keeping the stored id is what makes col.Update target the existing document; the
            // insert time is also preserved.
            updateDevice.InsertTime = existingDevice.InsertTime;
            updateDevice.UpdateTime = now;
            updateDevice.Id = existingDevice.Id;

            // An incoming device without a cloud device id keeps the one already stored, so a
            // later GetDeviceByDeviceId still finds it.
            if (!updateDevice.DeviceIdentity.DeviceId.HasValue)
            {
                updateDevice.DeviceIdentity.DeviceId = existingDevice.DeviceIdentity.DeviceId;
            }

            // When isDeleteReboot is true, these three fields are taken from updateDevice as
            // given. That is how RemoveDeviceMonitor persists a null Reboot instead of having it
            // refilled.
            if (!isDeleteReboot)
            {
                if (existingDevice.Reboot != null && updateDevice.Reboot == null)
                {
                    updateDevice.Reboot = existingDevice.Reboot;
                }

                if (existingDevice.P9100Enabled != null && updateDevice.P9100Enabled == null)
                {
                    updateDevice.P9100Enabled = existingDevice.P9100Enabled;
                }

                if (existingDevice.RFUEnabled != null && updateDevice.RFUEnabled == null)
                {
                    updateDevice.RFUEnabled = existingDevice.RFUEnabled;
                }

            }
            // if we are updating the device with a lostdevicestarttime, don't remove that date when a presence data update comes in.
            if (existingDevice.LostDeviceStartTime.HasValue)
            {
                if (!updateDevice.LostDeviceStartTime.HasValue)
                {
                    updateDevice.LostDeviceStartTime = existingDevice.LostDeviceStartTime;
                }
            }

            // The SDA id, protocols and model follow the same rule: a null incoming value never
            // clears a stored one.
            if (existingDevice.SdaDeviceId != null && updateDevice.SdaDeviceId == null)
            {
                updateDevice.SdaDeviceId = existingDevice.SdaDeviceId;
            }

            if (existingDevice.SdaProtocols != null && updateDevice.SdaProtocols == null)
            {
                updateDevice.SdaProtocols = existingDevice.SdaProtocols;
            }

            // update devices don't have BitronicsId so preserve existing ones
            if (!String.IsNullOrWhiteSpace(existingDevice.BitronicsId)
                && String.IsNullOrWhiteSpace(updateDevice.BitronicsId))
            {
                updateDevice.BitronicsId = existingDevice.BitronicsId;
            }

            if (existingDevice.SdaModel != null && updateDevice.SdaModel == null)
            {
                updateDevice.SdaModel = existingDevice.SdaModel;
            }

            // DecryptDSDeviceCredentials mutates existingDevice, so from here on all its
            // credential fields are plaintext. Fields carried over below are therefore plaintext
            // too, and get re-encrypted with the rest at the end.
            updateDevice.CloudCredentials = UpsertCredentials(DecryptDSDeviceCredentials(existingDevice, this.encryption).CloudCredentials,
                updateDevice.CloudCredentials, isDeleteCredentials);
            // When the stored record has cloud credential sync disabled and the caller asked to
            // use existing credentials, the merged result is thrown away. The stored, now
            // decrypted, cloud credentials and the disable flag are kept instead.
            if (existingDevice.DisableCloudCredentialSync & useExistingCredentials)
            {
                updateDevice.CloudCredentials = existingDevice.CloudCredentials;
                updateDevice.DisableCloudCredentialSync = existingDevice.DisableCloudCredentialSync;
            }

            // Update the DB with service's new local, last-good, and last-good xpool credentials only when the CloudData has new local, 
            // last-good and last-good xpool credentials, and Reset-LOC flag in cloud data is not set. 
            // Otherwise service's last-good, and last-good xpool credentials will remain the same from existingDevice.

            if (!isDeleteCredentials)
            {
                // Skipped for delete requests, so any of these three credential sets the incoming
                // device left null are not refilled from the stored record and end up null.
                if (existingDevice.LocalCredentials != null && updateDevice.LocalCredentials == null)
                {
                    updateDevice.LocalCredentials = existingDevice.LocalCredentials;
                }

                // Example: stored LastGoodCredentials set, incoming null, resetLastGood false
                // gives the stored value; with resetLastGood true the field stays null and is
                // cleared in the database.
                if (existingDevice.LastGoodCredentials != null && updateDevice.LastGoodCredentials == null && !resetLastGood)
                {
                    updateDevice.LastGoodCredentials = existingDevice.LastGoodCredentials;
                }

                if (existingDevice.LastGoodCrossPoolCredentials != null && updateDevice.LastGoodCrossPoolCredentials == null && !resetLastGood)
                {
                    updateDevice.LastGoodCrossPoolCredentials = existingDevice.LastGoodCrossPoolCredentials;
                }
            }
            // Re-encrypts a new DSDevice built from the merged device and overwrites the stored
            // document with it.
            DSDevice dbUpdate = EncryptDSDeviceCredentials(new DSDevice(updateDevice), this.encryption);
            col.Update(dbUpdate);
            TraceUpsertMessage(updateDevice);
        }

        /// <summary>
        /// Builds a server log message work result describing a database failure for the given
        /// device and posts it through the responder. It does not throw and does not alter the
        /// device.
        /// </summary>
        private void SplunkDbException(DSDevice device, Exception ex)
        {
            // A fresh correlation id per report, carried in the work result's custom data.
            Guid correlationId = Guid.NewGuid();
            var customData = new Dictionary<string, string>
            {
                { "CorrelationId", correlationId.ToString() }
            };

            ServerLogMessageResponse errorResponse = ServerLogMessageResponseBuilder.CreateServerLogMessageResponse("DDSE1",
                "Device Datastore exception", device.ToDeviceIdentifier());
            errorResponse.Exception = ex;

            // The connector id is formatted with the current culture when present, otherwise sent
            // as an empty string.
            errorResponse.AddCustomData("conn_id", this.cloudProxyData.ConnectorId?.ToString(CultureInfo.CurrentCulture) ?? string.Empty);
            errorResponse.AddCustomData("conn_guid", this.cloudProxyData.ConnectorGuid.ToString() ?? string.Empty);
            // Values are wrapped in literal quotes; a missing intrinsic attribute produces the
            // quoted text null, so an empty string stays distinguishable from a missing one.
            errorResponse.AddCustomData("input_model_name", string.Format("\"{0}\"", device.IntrinsicAttribute?.ModelName ?? "null"));
            errorResponse.AddCustomData("input_intrinsic_id", string.Format("\"{0}\"", device.IntrinsicAttribute?.IntrinsicId ?? "null"));

            WorkResult result = new WorkResult("wr.server_log_msg.default", customData, errorResponse);

            this.responder.PostResult(result);
        }

        /// <summary>
        /// Merges incoming cloud credentials into the persisted set and returns the result; null
        /// means no credentials. In delete mode, a member sent with all its secret fields null
        /// clears that member. In merge mode, each non-null incoming member replaces the stored
        /// one. The persisted object is changed in place when it exists.
        /// </summary>
        private static DeviceCredentials UpsertCredentials(DeviceCredentials persisted, DeviceCredentials incoming, bool isDeleteRequest)
        {
            // nothing incoming, nothing persisted
            if (persisted == null && incoming == null)
            {
                return null;
            }

            // SD only has admin user/pwd and snmp pwd; any other field is null
            // This is to delete credentials

            if (isDeleteRequest && persisted != null)
            {
                // A delete request carrying no credentials at all wipes the whole persisted set.
                if (incoming == null)
                {
                    // such credentials shouldn't exist        
                    persisted = null;
                }
                else
                {
                    // no change except for the nulls
                    // case 1 user name and password are null
                    if (incoming.Admin != null && incoming.Admin.Password == null && incoming.Admin.UserName == null)
                    {
                        // Example: persisted has Admin and SnmpV1V2Read; incoming Admin has null
                        // user name and password. Admin is cleared, SnmpV1V2Read stays, and the
                        // set survives with one member.
                        persisted.Admin = null;
                    }
                    if (incoming.SnmpV1V2Read != null && incoming.SnmpV1V2Read.Password == null)
                    {
                        persisted.SnmpV1V2Read = null;
                    }
                    if (incoming.SnmpV1V2ReadWrite != null && incoming.SnmpV1V2ReadWrite.Password == null)
                    {
                        persisted.SnmpV1V2ReadWrite = null;
                    }
                    // An SNMPv3 member counts as a delete only when every one of its six fields is
                    // null, as checked by SnmpV3Null.
                    if (incoming.SnmpV3 != null && SnmpV3Null(incoming.SnmpV3))
                    {
                        persisted.SnmpV3 = null;
                    }

                    // Once every member has been cleared, the empty shell is replaced by null, so
                    // no empty credentials object is stored.
                    if (persisted.Admin == null && persisted.SnmpV1V2Read == null && persisted.SnmpV1V2ReadWrite == null &&
                        persisted.SnmpV3 == null)
                    {
                        persisted = null;
                    }
                }
            }
            else if (incoming != null)
            {
                // Also reached for a delete request when nothing is persisted. Then any non-null
                // incoming members are stored as new credentials.
                if (persisted == null)
                {
                    persisted = new DeviceCredentials();
                }

                // Merge mode never removes a member. Example: persisted Admin plus incoming SnmpV3
                // gives both Admin and the new SnmpV3.
                if (incoming.Admin != null)
                {
                    persisted.Admin = incoming.Admin;
                }
                if (incoming.SnmpV1V2Read != null)
                {
                    persisted.SnmpV1V2Read = incoming.SnmpV1V2Read;
                }
                if (incoming.SnmpV1V2ReadWrite != null)
                {
                    persisted.SnmpV1V2ReadWrite = incoming.SnmpV1V2ReadWrite;
                }
                if (incoming.SnmpV3 != null)
                {
                    persisted.SnmpV3 = incoming.SnmpV3;
                }
            }
            // Returns the persisted instance or a new one; a non-delete request with null incoming
            // returns persisted unchanged.
            return persisted;
        }

        /// <summary>
        /// SDs send snmpv3 credential which only has pwd, all other member is null, even through the data member user name for this snmpv3 credential
        /// is not null, but we want to see it ass no credentials at all.
        /// </summary>
        /// <param name="creds"></param>
        /// <returns></returns>
        private static bool SnmpV3Null(SnmpV3 creds)
        {
            // True only when all six members are null, including the user name; any single
            // non-null field makes the credential count as present.
            return creds.AuthenticationPassword == null && creds.AuthenticationProtocol == null && creds.Context == null && creds.PrivacyPassword == null && creds.PrivacyProtocol == null && creds.UserName == null;
        }

        /// <summary>
        /// Writes a debug line after an insert or update. The SDA id segment is added only when
        /// that id is non-empty, and a missing UUID is printed as the default value of its type.
        /// </summary>
        private static void TraceUpsertMessage(DSDevice device)
        {
            string sdaIdString = string.Empty;
            if (!String.IsNullOrEmpty(device.SdaDeviceId))
            {
                sdaIdString = ", sdaId=" + device.SdaDeviceId;
            }
            // The null argument fills the tracer's exception slot; the remaining arguments feed
            // placeholders 0 through 5.
            tracer.DebugMsg("Updated device with id: {0}, deviceId: {1}, model: {2}, intrinsic id: {3}{4}, uuid={5}",
                null, device.Id, device.DeviceIdentity?.DeviceId, device.IntrinsicAttribute.ModelName, device.IntrinsicAttribute.IntrinsicId, sdaIdString, device.DeviceIntrinsicUuid.GetValueOrDefault().ToString());
        }

        /// <summary>
        /// Does not lock and return all the devices in the DB.
        /// </summary>
        /// <returns></returns>
        private IReadOnlyCollection<DSDevice> RetrieveDevicesWithoutLock()
        {
            // Caller must hold LiteDBLock.DbLock. Loads every record and returns a materialized
            // list with all credentials decrypted.
            using (LiteDatabase db = new LiteDatabase(this.connectionString))
            {
                var col = db.GetCollection<DSDevice>(collectionName);
                IEnumerable<DSDevice> devicesEnum = col.FindAll();
                // Counting here runs the query once and the Select below runs it again, so the
                // collection is read twice under the same lock.
                tracer.DebugMsg("Retrieved " + devicesEnum.Count() + " devices from database.");

                // The list is built before the database is disposed, so the returned devices no
                // longer depend on the open connection.
                return devicesEnum.Select(dsDevice => DecryptDSDeviceCredentials(dsDevice, this.encryption)).ToList();
            }
        }

        /// <summary>
        /// Locked wrapper around the full read; an empty store gives an empty list.
        /// </summary>
        public IReadOnlyCollection<DSDevice> RetrieveDevices()
        {
            lock (LiteDBLock.DbLock)
            {
                return RetrieveDevicesWithoutLock();
            }
        }

        /// <summary>
        /// Finds the first stored device matching the identifier by model name and serial number,
        /// attaches a reboot monitor, and writes it back. Returns false when no device matches. The
        /// result reports whether a match was found, not the upsert's outcome.
        /// </summary>
        public bool InsertRebootMonitor(DeviceIdentifier deviceIdentifier, IDictionary<string, string> correlationData, TimeSpan interval, TimeSpan timeout, WorkType monitorType)
        {
            // Parameter checking.
            Guard.ArgumentNotNull(deviceIdentifier, "deviceIdentifier");
            Guard.ArgumentNotNull(deviceIdentifier.DeviceIdentity, "deviceIdentifier.DeviceIdentity");
            Guard.ArgumentNotNull(correlationData, "correlationData");
            Guard.ArgumentNotNull(interval, "interval");
            Guard.ArgumentNotNull(timeout, "timeout");
            Guard.ArgumentNotNull(monitorType, "monitorType");

            // Do the insert.
            tracer.InfoMsg("Inserting a RebootMonitor for device with ModelName: " + deviceIdentifier.DeviceIdentity.ModelName +
                " and IntrinsicId: " + deviceIdentifier.DeviceIdentity.SerialNumber + ".");
            lock (LiteDBLock.DbLock)
            {
                // Devices come back decrypted. The upsert re-reads the stored record by model name
                // and intrinsic id and re-encrypts the merged result, so nothing is stored in
                // plaintext.
                IReadOnlyCollection<DSDevice> devices = RetrieveDevicesWithoutLock();

                // We need to update one record in DSDevice.Reboot. Find the one record and update it.
                var foundRecord = false;
                // Only the first matching device is changed; the break stops further matches from
                // being touched.
                foreach (DSDevice d in devices)
                {
                    if (DeviceMatch(d, deviceIdentifier))
                    {
                        // We found the matching device.
                        d.Reboot = new DeviceMonitorWork(correlationData, interval.TotalMilliseconds,
                            timeout.TotalMilliseconds, monitorType);
                        // Example: a 30 second interval and 2 minute timeout are stored as 30000
                        // and 120000 milliseconds in the DeviceMonitorWork.
                        UpsertDeviceWithoutLock(d, true, false);
                        foundRecord = true;
                        break;
                    }
                }

                tracer.InfoMsg("Insertion of a RebootMonitor for device with ModelName: " + deviceIdentifier.DeviceIdentity.ModelName +
                               " and IntrinsicId: " + deviceIdentifier.DeviceIdentity.SerialNumber + (foundRecord ? " succeeded." : " failed."));

                return foundRecord;
            }
        }

        /// <summary>
        /// Same find-first-and-upsert pattern as InsertRebootMonitor, storing value as the
        /// P9100Enabled string on the matching device.
        /// </summary>
        public bool InsertP9100EnabledValue(DeviceIdentifier deviceIdentifier, string value)
        {
            // Parameter checking.
            Guard.ArgumentNotNull(deviceIdentifier, "deviceIdentifier");
            Guard.ArgumentNotNull(value, "value");

            // Do the insert.
            tracer.InfoMsg("Inserting the P9100Enabled value for device with ModelName: " + deviceIdentifier.DeviceIdentity.ModelName +
                " and IntrinsicId: " + deviceIdentifier.DeviceIdentity.SerialNumber + ".");

            lock (LiteDBLock.DbLock)
            {
                IReadOnlyCollection<DSDevice> devices = RetrieveDevicesWithoutLock();
                // The list from RetrieveDevicesWithoutLock is always materialized, so this guard
                // only matters if that method changes.
                if (devices == null)
                {
                    return false;
                }

                // We need to update one record in DSDevice. Find the record and update it.
                var foundRecord = false;
                foreach (DSDevice d in devices)
                {
                    if (DeviceMatch(d, deviceIdentifier))
                    {
                        // We found the matching device.
                        d.P9100Enabled = value;
                        UpsertDeviceWithoutLock(d, true, false);
                        foundRecord = true;
                        break;
                    }
                }

                tracer.InfoMsg("Inserting the P9100Enabled value for device with ModelName: " + deviceIdentifier.DeviceIdentity.ModelName +
                               " and IntrinsicId: " + deviceIdentifier.DeviceIdentity.SerialNumber + (foundRecord ? " succeeded." : " failed."));

                return foundRecord;
            }
        }

        /// <summary>
        /// Same pattern again, setting RFUEnabled on the first device that matches the identifier.
        /// </summary>
        public bool InsertRFUEnabledValue(DeviceIdentifier deviceIdentifier, string value)
        {
            // Parameter checking.
            Guard.ArgumentNotNull(deviceIdentifier, "deviceIdentifier");
            Guard.ArgumentNotNull(value, "value");

            // Do the insert.
            tracer.InfoMsg("Inserting the RFU value for device with ModelName: " + deviceIdentifier.DeviceIdentity.ModelName +
                " and IntrinsicId: " + deviceIdentifier.DeviceIdentity.SerialNumber + ".");

            lock (LiteDBLock.DbLock)
            {
                IReadOnlyCollection<DSDevice> devices = RetrieveDevicesWithoutLock();

                // We need to update one record in DSDevice. Find the record and update it.
                var foundRecord = false;
                // An empty store skips the loop and returns false.
                foreach (DSDevice d in devices ?? Enumerable.Empty<DSDevice>())
                {
                    if (DeviceMatch(d, deviceIdentifier))
                    {
                        // We found the matching device.
                        d.RFUEnabled = value;
                        UpsertDeviceWithoutLock(d, true, false);
                        foundRecord = true;
                        break;
                    }
                }

                tracer.InfoMsg("Inserting the RFU value for device with ModelName: " + deviceIdentifier.DeviceIdentity.ModelName +
                               " and IntrinsicId: " + deviceIdentifier.DeviceIdentity.SerialNumber + (foundRecord ? " succeeded." : " failed."));

                return foundRecord;
            }
        }

        /// <summary>
        /// Marks the first matching device as lost and stamps the current UTC time as the start of
        /// the lost period. The update merge keeps that start time until RemoveLostDeviceWatcher
        /// clears it.
        /// </summary>
        public bool SetupLostDevice(DeviceIdentifier deviceIdentifier)
        {
            // Parameter checking.
            Guard.ArgumentNotNull(deviceIdentifier, "deviceIdentifier");

            // Do the insert.
            tracer.InfoMsg("Inserting the values for a lost device with ModelName: " + deviceIdentifier.DeviceIdentity.ModelName +
                " and IntrinsicId: " + deviceIdentifier.DeviceIdentity.SerialNumber + ".");


            lock (LiteDBLock.DbLock)
            {
                IReadOnlyCollection<DSDevice> devices = RetrieveDevicesWithoutLock();

                // We need to update one record in DSDevice. Find the record and update it.
                var foundRecord = false;
                foreach (DSDevice device in devices ?? Enumerable.Empty<DSDevice>())
                {
                    if (DeviceMatch(device, deviceIdentifier))
                    {
                        // IsLost and LostDeviceStartTime are set on the decrypted copy before the
                        // upsert merges it with the stored record.
                        device.IsLost = true;
                        device.LostDeviceStartTime = DateTime.UtcNow;
                        // We found the matching device.
                        UpsertDeviceWithoutLock(device, true, false);
                        foundRecord = true;
                        break;
                    }
                }

                tracer.InfoMsg("Inserting the values for a lost device with ModelName: " + deviceIdentifier.DeviceIdentity.ModelName +
                               " and IntrinsicId: " + deviceIdentifier.DeviceIdentity.SerialNumber + (foundRecord ? " succeeded." : " failed."));

                return foundRecord;
            }
        }

        /// <summary>
        /// Clears the reboot monitor on the first matching device. It sets isDeleteReboot, so the
        /// null Reboot is written instead of being refilled from the stored record.
        /// </summary>
        public bool RemoveDeviceMonitor(DeviceIdentifier deviceIdentifier)
        {
            // Parameter checking.
            Guard.ArgumentNotNull(deviceIdentifier, "deviceIdentifier");

            // Do the insert.
            tracer.InfoMsg("Removing the values for a device monitor with ModelName: " + deviceIdentifier.DeviceIdentity.ModelName +
                " and IntrinsicId: " + deviceIdentifier.DeviceIdentity.SerialNumber + ".");

            lock (LiteDBLock.DbLock)
            {
                IReadOnlyCollection<DSDevice> devices = RetrieveDevicesWithoutLock();

                // We need to update one record in DSDevice. Find the record and update it.
                var foundRecord = false;
                foreach (DSDevice device in devices ?? Enumerable.Empty<DSDevice>())
                {
                    if (DeviceMatch(device, deviceIdentifier))
                    {
                        device.Reboot = null;
                        // We found the matching device.
                        UpsertDeviceWithoutLock(device, true, false, true);
                        foundRecord = true;
                        break;
                    }
                }

                tracer.InfoMsg("Inserting the values for a lost device with ModelName: " + deviceIdentifier.DeviceIdentity.ModelName +
                               " and IntrinsicId: " + deviceIdentifier.DeviceIdentity.SerialNumber + (foundRecord ? " succeeded." : " failed."));
                return foundRecord;
            }
        }

        /// <summary>
        /// Ends lost-device tracking for the first matching device. It sets both enable flags to
        /// the text "True", clears the start time and the lost flag, then upserts.
        /// </summary>
        public bool RemoveLostDeviceWatcher(DeviceIdentifier deviceIdentifier)
        {
            // Parameter checking.
            Guard.ArgumentNotNull(deviceIdentifier, "deviceIdentifier");

            // Do the insert.
            tracer.InfoMsg("Removing lost device values for device with ModelName: " + deviceIdentifier.DeviceIdentity.ModelName +
                " and IntrinsicId: " + deviceIdentifier.DeviceIdentity.SerialNumber + ".");

            lock (LiteDBLock.DbLock)
            {
                IReadOnlyCollection<DSDevice> devices = RetrieveDevicesWithoutLock();

                // We need to update one record in DSDevice. Find the record and update it.
                var foundRecord = false;
                foreach (DSDevice device in devices ?? Enumerable.Empty<DSDevice>())
                {
                    if (DeviceMatch(device, deviceIdentifier))
                    {
                        // P9100Enabled and RFUEnabled are strings, so Boolean.TrueString stores
                        // the text "True".
                        device.P9100Enabled = Boolean.TrueString;
                        device.RFUEnabled = Boolean.TrueString;
                        // Clearing is allowed here because the stored start time is only carried
                        // over when the incoming one is null. The merge then copies the stored
                        // value back in: for LostDeviceStartTime it does that whenever the
                        // incoming value is missing.
                        device.LostDeviceStartTime = null;
                        device.IsLost = false;
                        // We found the matching device.
                        UpsertDeviceWithoutLock(device, true, false);
                        foundRecord = true;
                        break;
                    }
                }

                tracer.InfoMsg("Removing lost device values for device with ModelName: " + deviceIdentifier.DeviceIdentity.ModelName +
                               " and IntrinsicId: " + deviceIdentifier.DeviceIdentity.SerialNumber + (foundRecord ? " succeeded." : " failed."));
                return foundRecord;
            }
        }

        /// <summary>
        /// Compares two devices based on the Device Identifier.
        /// </summary>
        /// <param name="d">The first device.</param>
        /// <param name="deviceIdentifier">The second device.</param>
        /// <returns>true if they match - false otherwise.</returns>
        private static bool DeviceMatch(DSDevice d, DeviceIdentifier deviceIdentifier)
        {
            // Model names are compared through CommunicationHelper, which also receives the
            // make-and-model name. Serial numbers must match ignoring case, so "ab12" matches
            // "AB12". These are the identity fields, not the intrinsic attribute key used by the
            // upsert.
            return CommunicationHelper.CompareModelNames(d.DeviceIdentity.ModelName, d.MakeAndModelName, deviceIdentifier.DeviceIdentity.ModelName) &&
                   String.Compare(d.DeviceIdentity.SerialNumber, deviceIdentifier.DeviceIdentity.SerialNumber,
                       StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Returns the cloud credentials of every device that has a cloud device id and at least
        /// one non-null credential member, keyed by that id.
        /// </summary>
        public Dictionary<long, DeviceCredentials> RetrieveDevicesWithCloudCredentials()
        {
            IReadOnlyCollection<DSDevice> devices = RetrieveDevices();
            // A device whose CloudCredentials object exists but has all four members null is left
            // out.
            IList<DSDevice> localDevices = devices.ToList().FindAll(x => x.CloudCredentials != null && ((x.CloudCredentials.Admin != null) || (x.CloudCredentials.SnmpV1V2Read != null) || (x.CloudCredentials.SnmpV1V2ReadWrite != null) || (x.CloudCredentials.SnmpV3 != null)));

            // Devices without a cloud id are dropped. ToDictionary throws ArgumentException if two
            // devices share the same cloud id.
            return localDevices.Where(device => device.DeviceIdentity.DeviceId != null).ToDictionary(device => device.DeviceIdentity.DeviceId.Value, device => device.CloudCredentials);
        }

        /// <summary>
        /// Deletes every record with the device's model name and intrinsic id and logs whether
        /// anything was removed; it does not throw when nothing matched.
        /// </summary>
        public void RemoveDevice(DSDevice device)
        {
            Guard.ArgumentNotNull(device, "device");

            lock (LiteDBLock.DbLock)
            {
                using (LiteDatabase db = new LiteDatabase(this.connectionString))
                {
                    ILiteCollection<DSDevice> col = db.GetCollection<DSDevice>(collectionName);
                    var result =
                        col.DeleteMany(
                            d =>
                                d.IntrinsicAttribute.ModelName == device.IntrinsicAttribute.ModelName &&
                                d.IntrinsicAttribute.IntrinsicId == device.IntrinsicAttribute.IntrinsicId);
                    // DeleteMany returns the number removed; Convert.ToBoolean turns 0 into false
                    // and any other count into true.
                    if (!Convert.ToBoolean(result))
                    {
                        tracer.ErrorMsg("Failed to remove device with model: {0}, intrinsic id: {1}", null, device.IntrinsicAttribute.ModelName, device.IntrinsicAttribute.IntrinsicId);
                    }
                    else
                    {
                        tracer.InfoMsg("Removed device with model: {0}, intrinsic id: {1}", null, device.IntrinsicAttribute.ModelName, device.IntrinsicAttribute.IntrinsicId);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the whole device collection. The entropy collection stays, so records written
        /// later are still encrypted with the same key.
        /// </summary>
        public void DropCollection()
        {
            lock (LiteDBLock.DbLock)
            {
                using (LiteDatabase db = new LiteDatabase(this.connectionString))
                {
                    db.DropCollection(collectionName);
                }
            }
        }

        /// <summary>
        /// Retrieves the entropy for encryption from the database.
        /// </summary>
        /// <returns>The stored entropy record.</returns>
        private DSEntropy RetrieveEntropy()
        {
            // Returns the single entropy record, creating and saving a random one the first time.
            // It returns null if LiteDB throws, and the constructor passes the result straight to
            // Encryption.
            lock (LiteDBLock.DbLock)
            {
                try
                {
                    using (LiteDatabase db = new LiteDatabase(this.connectionString))
                    {
                        tracer.VerboseMsg("Retrieving Entropy from database.");
                        var col = db.GetCollection<DSEntropy>(entropyCollectionName);
                        IEnumerable<DSEntropy> matches = col.FindAll();
                        // Only an empty collection triggers generation; when several records exist
                        // the first one returned is used.
                        if (matches == null || !matches.Any())
                        {
                            // Random bytes from Encryption.GenerateRandomEntropy are stored as
                            // Base64 text so they fit a string field.
                            DSEntropy entropy = new DSEntropy
                            {
                                Entropy = Convert.ToBase64String(Encryption.GenerateRandomEntropy())
                            };
                            col.Insert(entropy);
                            tracer.InfoMsg("New Entropy added");
                            return entropy;
                        }
                        return matches.FirstOrDefault();
                    }
                }
                catch (LiteException ex)
                {
                    tracer.ErrorMsg("LiteException occurred", ex);
                }
            }
            // Reached only after a LiteException was logged inside the lock.
            return null;
        }

        /// <summary>
        /// Encrypts the credentials in the device.
        /// </summary>
        /// <param name="dsDevice">The device whose credentials we should encrypt.</param>
        /// <param name="encryption">The encryption object to use to encrypt the credentials.</param>
        /// <returns>The device with encrypted credentials.</returns>
        public static DSDevice EncryptDSDeviceCredentials(DSDevice dsDevice, Encryption encryption)
        {
            // Encrypts each non-null credential set on the given device in place and returns the
            // same object, under the static encryption lock.
            Guard.ArgumentNotNull(dsDevice, "dsDevice");
            Guard.ArgumentNotNull(encryption, "encryption");

            // The lock is static, so encryption and decryption calls from every DeviceDS instance
            // run one at a time.
            lock (encryptionLock)
            {
                if (dsDevice.CloudCredentials != null)
                {
                    dsDevice.CloudCredentials = CredentialStore.EncryptCredentials(dsDevice.CloudCredentials, encryption);
                }
                if (dsDevice.DeviceCredentials != null)
                {
                    dsDevice.DeviceCredentials = CredentialStore.EncryptCredentials(dsDevice.DeviceCredentials, encryption);
                }
                if (dsDevice.LastGoodCredentials != null)
                {
                    dsDevice.LastGoodCredentials = CredentialStore.EncryptCredentials(dsDevice.LastGoodCredentials, encryption);
                }
                if (dsDevice.LastGoodCrossPoolCredentials != null)
                {
                    dsDevice.LastGoodCrossPoolCredentials = CredentialStore.EncryptCredentials(dsDevice.LastGoodCrossPoolCredentials, encryption);
                }
                if (dsDevice.LocalCredentials != null)
                {
                    dsDevice.LocalCredentials = CredentialStore.EncryptCredentials(dsDevice.LocalCredentials, encryption);
                }
                
                // The returned object is the argument itself, now holding encrypted credentials.
                return dsDevice;
            }
        }

        /// <summary>
        /// Decrypts the credentials in the device.
        /// </summary>
        /// <param name="dsDevice">The device whose credentials we should decrypt.</param>
        /// <param name="encryption">The encryption object to use to decrypt the credentials.</param>
        /// <returns>The device with decrypted credentials.</returns>
        public static DSDevice DecryptDSDeviceCredentials(DSDevice dsDevice, Encryption encryption)
        {
            // Mirror of EncryptDSDeviceCredentials: decrypts each non-null credential set in place
            // under the same static lock and returns the argument.
            Guard.ArgumentNotNull(dsDevice, "dsDevice");
            Guard.ArgumentNotNull(encryption, "encryption");

            lock (encryptionLock)
            {
                // Null credential sets are skipped, so a device without some set decrypts without
                // error.
                if (dsDevice.CloudCredentials != null)
                {
                    dsDevice.CloudCredentials = CredentialStore.DecryptCredentials(dsDevice.CloudCredentials, encryption);
                }
                if (dsDevice.DeviceCredentials != null)
                {
                    dsDevice.DeviceCredentials = CredentialStore.DecryptCredentials(dsDevice.DeviceCredentials, encryption);
                }
                if (dsDevice.LastGoodCredentials != null)
                {
                    dsDevice.LastGoodCredentials = CredentialStore.DecryptCredentials(dsDevice.LastGoodCredentials, encryption);
                }
                if (dsDevice.LastGoodCrossPoolCredentials != null)
                {
                    dsDevice.LastGoodCrossPoolCredentials = CredentialStore.DecryptCredentials(dsDevice.LastGoodCrossPoolCredentials, encryption);
                }
                if (dsDevice.LocalCredentials != null)
                {
                    dsDevice.LocalCredentials = CredentialStore.DecryptCredentials(dsDevice.LocalCredentials, encryption);
                }
                // Callers that keep using the argument see the decrypted values, which
                // UpdateDevice relies on when it copies stored credentials.
                return dsDevice;
            }
        }

        /// <summary>
        /// Serializes cache refreshes across all instances, because MemoryCache.Default is
        /// process-wide.
        /// </summary>
        private static readonly object CacheLock = new object();
        /// <summary>
        /// Returns the device list from the in-process cache, reloading it from the database when
        /// absent, expired or when forceFreshData is true. The cached collection holds decrypted
        /// devices, and the same instance is handed to every caller until it is replaced.
        /// </summary>
        public IReadOnlyCollection<DSDevice> GetCachedDevices(bool forceFreshData)
        {
            IReadOnlyCollection<DSDevice> result =
                MemoryCache.Default.Get("JamcDevices") as IReadOnlyCollection<DSDevice>;

            // Fast path without locking for the common case of a warm cache.
            if (result != null && !forceFreshData)
            {
                return result;
            }

            lock (CacheLock)
            {
                // Checked again inside the lock so threads that waited do not all reload after the
                // first one has refilled the cache.
                result = MemoryCache.Default.Get("JamcDevices") as IReadOnlyCollection<DSDevice>;

                if (result != null && !forceFreshData)
                {
                    return result;
                }

                result = RetrieveDevices();

                // Absolute expiry five minutes after the load, so changes made through the upsert
                // methods can take up to five minutes to appear here unless forceFreshData is
                // used.
                var policy = new CacheItemPolicy
                {
                    AbsoluteExpiration =
                    new DateTimeOffset(DateTime.Now.AddMinutes(5))
                };
                // Set replaces any existing entry and restarts the five minute window.
                MemoryCache.Default.Set("JamcDevices", result, policy);

                return result;
            }
        }

        /// <summary>
        /// Reset all last good device csredential fields in DB to null.
        /// </summary>
        public void ResetAllLastGood()
        {
            // Counted outside the try so the finally block can log how many records were
            // processed, even if an exception stops the loop.
            int deviceCount = 0;
            try
            {
                lock (LiteDBLock.DbLock)
                {
                    IReadOnlyCollection<DSDevice> devices = RetrieveDevicesWithoutLock();
                    foreach (var device in devices)
                    {
                        // Clears the last-good fields on the decrypted copy before it is written
                        // back.
                        device.ResetLastGood();
                        // Passing isDeleteCredentials true stops UpdateDevice from copying the
                        // stored last-good, cross-pool and local credentials back in, so the reset
                        // values are what get stored. Cloud credentials go through delete mode
                        // with their own full set, so only members whose secrets are all null are
                        // dropped.
                        UpsertDeviceWithoutLock(device, true, true);
                        deviceCount++;
                    }
                }
            }
            finally
            {
                // Runs whether or not the loop finished, reporting the number of records upserted
                // before any failure.
                tracer.InfoMsg(string.Format("Reset all last good fields for {0} device records.", deviceCount));
            }
        }
    }
}
