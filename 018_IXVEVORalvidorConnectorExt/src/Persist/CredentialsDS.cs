/*
 * Keeps device credential records and one entropy record in a LiteDB file, both in the same
 * database. Each public method takes LiteDBLock.DbLock, opens a new LiteDatabase on the stored
 * connection string, does its work and disposes it, so no connection is held between calls. A
 * record is found by device document id plus the credentials type stored as a string. It holds
 * four credential slots: Admin, SnmpV1V2Read, SnmpV1V2ReadWrite and SnmpV3. A record whose slots
 * are all null is deleted rather than kept. Apart from DropCollection, the methods log a
 * LiteException and return false or null instead of throwing it.
 */
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using LiteDB;
using System.IO;
using IXVEVO.Ralvidor.Connector.Ext.Credentials;
using IXVEVO.Ralvidor.Common.Api.Proxy;

namespace IXVEVO.Ralvidor.Connector.Ext.Persist
{
  public class CredentialsDS : ICredentialsDS, IDisposable
  {
    /// <summary>
    /// The tracer for exceptions.
    /// </summary>
    private static readonly ITracer tracer = InstrumentationFactory.CreateTracer(typeof(CredentialsDS));

		/// <summary>
		/// Name of the collection holding DeviceDSCredentials; DropCollection removes only this
		/// one.
		/// </summary>
		private const string collectionName = "credentials";
    /// <summary>
    /// Separate collection in the same file, holding the single DSEntropy record.
    /// </summary>
    private const string entropyCollectionName = "entropy";

		private readonly string connectionString;

		public CredentialsDS()
		{
			// Path.Combine with one argument returns the file name unchanged, so DirectoryFinder
			// alone decides where ConnectorData.db lives.
			this.connectionString = DirectoryFinder.GetDynamicConfigDirectory(Path.Combine("ConnectorData.db"));
      // Serializes opening the file with any other code that takes the same static lock.
      lock (LiteDBLock.DbLock)
      {
        using (var db = new LiteDatabase(connectionString))
        {
          try
          {
            var collection = db.GetCollection<DeviceDSCredentials>(collectionName);
            // The second argument makes these indexes non-unique, since one device can have
            // several records of different credential types.
            collection.EnsureIndex(x => x.DeviceDocumentId, false);
            collection.EnsureIndex(x => x.DSCredentialsType, false);
            tracer.VerboseMsg("Connection created.");
          }
          catch (LiteException e)
          {
            // A failure here is only logged; the object is still built and each later call opens
            // the database again on its own.
            tracer.ErrorMsg("Exception thrown while initializing data store", e);
          }
        }
      }
		}

    public bool DeleteCredentials(int deviceDocumentId, DSCredentialsType credentialsType)
    {
      try
      {
        lock (LiteDBLock.DbLock)
        {
          using (var db = new LiteDatabase(connectionString))
          {
            var collection = db.GetCollection<DeviceDSCredentials>(collectionName);
            // Delete all credentials for the device id and credentialsType.
            collection.DeleteMany(x => x.DeviceDocumentId == deviceDocumentId && x.DSCredentialsType == credentialsType.ToString());
            return true;
          }
        }
      }
      catch (LiteException e)
      {
        tracer.ErrorMsg("LiteException occurred", e);
        return false;
      }
    }

    public bool DeleteCredentials(int deviceDocumentId, DSCredentialsType credentialsType, CredentialType subtype)
    {
      try
      {
        lock (LiteDBLock.DbLock)
        {
          using (var db = new LiteDatabase(connectionString))
          {
            var collection = db.GetCollection<DeviceDSCredentials>(collectionName);
            // Only the first matching record is edited; any further duplicates for the same device
            // and type are left untouched.
            var persisted = collection.Find(x => x.DeviceDocumentId == deviceDocumentId && x.DSCredentialsType == credentialsType.ToString()).FirstOrDefault();
            if (persisted == null)
            {
              // Nothing stored for this device and type counts as a successful removal.
              return true;
            }
            // A subtype not listed here clears nothing, but the record is still written back
            // below.
            switch (subtype)
            {
              case CredentialType.AdminCredentials:
                persisted.Admin = null;
                break;
              case CredentialType.SnmpV1V2Read:
                persisted.SnmpV1V2Read = null;
                break;
              case CredentialType.SnmpV1V2ReadWrite:
                persisted.SnmpV1V2ReadWrite = null;
                break;
              case CredentialType.SnmpV3:
                persisted.SnmpV3 = null;
                break;
            }
            // Once the last slot is cleared the whole record is removed, so empty records never
            // stay in the collection.
            if (persisted.SnmpV3 == null && persisted.SnmpV1V2ReadWrite == null && persisted.SnmpV1V2Read == null && persisted.Admin == null)
            {
              collection.Delete(persisted.Id);
            }
            else
            {
              collection.Update(persisted);
            }
            return true;
          }
        }
      }
      catch (LiteException e)
      {
        tracer.ErrorMsg("LiteException occurred", e);
        return false;
      }
    }

    /// <summary>
    /// Persist the credentials to DB.
    /// </summary>
    /// <param name="credentials">The <see cref="DeviceDSCredentials"/> to persist.</param>
    /// <param name="isDeleteCredentials">If true, only the given items in the DSCredentials object will be deleted.  If false, the given item will be updated or created as new.</param>
    public bool UpdateCredentials(DeviceDSCredentials credentials, bool isDeleteCredentials)
    {
      Guard.ArgumentNotNull(credentials, collectionName);

      try
      {
        lock (LiteDBLock.DbLock)
        {
          using (var db = new LiteDatabase(connectionString))
          {
            var collection = db.GetCollection<DeviceDSCredentials>(collectionName);

            // Check if there is any persisted credentials for the spcified device.
            var entities = collection.Find(x => x.DeviceDocumentId == credentials.DeviceDocumentId && x.DSCredentialsType == credentials.DSCredentialsType);
            if (entities == null || !entities.Any())
            {
              // A delete request for a record that does not exist is a no-op that still returns
              // true.
              if (!isDeleteCredentials)
              {
                collection.Insert(credentials);
              }
            }
            else
            {
              var persisted = entities.FirstOrDefault();
              if (persisted == null)
              {
                tracer.ErrorMsg($"No persisted credential for credential to update.");
                return true;
              }
              // The merge edits the stored record in place and returns it, or null when a delete
              // left every slot empty.
              credentials = UpsertCredentials(persisted, credentials, isDeleteCredentials);
              if (credentials == null)
              {
                collection.Delete(persisted.Id);
              }
              else
              {
                // The merged object gets the stored document's Id so Update replaces that document
                // and not one keyed by whatever Id the caller passed.
                credentials.Id = persisted.Id;
                collection.Update(credentials);
              }
            }
            return true;
          }
        }
      }
      catch (LiteException e)
      {
        tracer.ErrorMsg("LiteException occurred", e);
        return false;
      }
    }

    /// <summary>
    /// In delete mode only the first non-null slot of incoming is cleared, checked in the order
    /// Admin, Read, ReadWrite, SnmpV3. For example, incoming with both Admin and SnmpV3 set clears
    /// only Admin. In update mode each non-null incoming slot overwrites the stored one, and a null
    /// slot leaves the stored value unchanged, so update mode cannot blank a slot.
    /// </summary>
    private static DeviceDSCredentials UpsertCredentials(DeviceDSCredentials persisted, DeviceDSCredentials incoming, bool isDeleteRequest)
    {
      if (isDeleteRequest && incoming != null)
      {
        if (incoming.Admin != null)
        {
          persisted.Admin = null;
        }
        else if (incoming.SnmpV1V2Read != null)
        {
          persisted.SnmpV1V2Read = null;
        }
        else if (incoming.SnmpV1V2ReadWrite != null)
        {
          persisted.SnmpV1V2ReadWrite = null;
        }
        else if (incoming.SnmpV3 != null)
        {
          persisted.SnmpV3 = null;
        }
        if (persisted.SnmpV3 == null && persisted.SnmpV1V2ReadWrite == null && persisted.SnmpV1V2Read == null && persisted.Admin == null)
        {
          // Null tells UpdateCredentials to delete the record instead of updating it.
          persisted = null;
        }
      }
      else
      {
        if (incoming?.Admin != null)
        {
          persisted.Admin = incoming.Admin;
        }
        if (incoming?.SnmpV1V2Read != null)
        {
          persisted.SnmpV1V2Read = incoming.SnmpV1V2Read;
        }
        if (incoming?.SnmpV1V2ReadWrite != null)
        {
          persisted.SnmpV1V2ReadWrite = incoming.SnmpV1V2ReadWrite;
        }
        if (incoming?.SnmpV3 != null)
        {
          persisted.SnmpV3 = incoming.SnmpV3;
        }
      }
      return persisted;
    }

    /// <summary>
    /// Get the DSCredentials
    /// </summary>
    /// <returns>The <see cref="DeviceDSCredentials"/></returns>
    public IReadOnlyCollection<DeviceDSCredentials> RetrieveCredentials()
    {
      // Stays null only if the query throws; an empty collection yields an empty list.
      List<DeviceDSCredentials> retVal = null;
      try
      {
        lock (LiteDBLock.DbLock)
        {
          using (var db = new LiteDatabase(connectionString))
          {
            var collection = db.GetCollection<DeviceDSCredentials>(collectionName);
            var entities = collection.FindAll();
            retVal = entities.ToList();
          }
        }
      }
      catch (LiteException e)
      {
        tracer.ErrorMsg("LiteException occurred", e);
      }
      return retVal;
    }

    /// <summary>
    /// Get the DSCredentials for without decrypting
    /// </summary>
    /// <returns>The <see cref="DeviceDSCredentials"/></returns>
    public DeviceDSCredentials RetrieveCredentials(int deviceDocumentId, DSCredentialsType dsCredentialsType)
    {
      // dsCredentialsType is an enum value, so boxing it never gives null.
      Guard.ArgumentNotNull(dsCredentialsType, nameof(dsCredentialsType));

      try
      {
        lock (LiteDBLock.DbLock)
        {
          using (var db = new LiteDatabase(connectionString))
          {
            var collection = db.GetCollection<DeviceDSCredentials>(collectionName);
            var entities = collection.Find(x => x.DeviceDocumentId == deviceDocumentId && x.DSCredentialsType == dsCredentialsType.ToString());
            // An empty match gives null, the same result a LiteException gives, so callers cannot
            // tell the two cases apart.
            if (entities == null || !entities.Any())
            {
              return null;
            }
            return entities.FirstOrDefault();
          }
        }
      }
      catch (LiteException e)
      {
        tracer.ErrorMsg("LiteException occurred", e);
      }
      return null;
    }

    /// <summary>
    /// Get the DSCredentials for without decrypting
    /// </summary>
    /// <returns>The <see cref="DeviceDSCredentials"/></returns>
    public IReadOnlyCollection<DeviceDSCredentials> RetrieveCredentials(int deviceDocumentId)
    {
      try
      {
        lock (LiteDBLock.DbLock)
        {
          using (var db = new LiteDatabase(connectionString))
          {
            var collection = db.GetCollection<DeviceDSCredentials>(collectionName);
            var entities = collection.Find(x => x.DeviceDocumentId == deviceDocumentId);
            // Returns null, not an empty list, when the device has no records.
            // RetrieveJamCredentials returns an empty list in that case.
            if (entities == null || !entities.Any())
            {
              return null;
            }

            var retVal = entities.ToList();
            return retVal;
          }
        }
      }
      catch (LiteException e)
      {
        tracer.ErrorMsg("LiteException occurred", e);
      }
      return null;
    }

    public IReadOnlyCollection<DeviceDSCredentials> RetrieveJamCredentials()
    {
      try
      {
        lock (LiteDBLock.DbLock)
        {
          using (var db = new LiteDatabase(connectionString))
          {
            var collection = db.GetCollection<DeviceDSCredentials>(collectionName);
            // Matches both cloud credential types across every device, with no device filter.
            var entities = collection.Find(x => x.DSCredentialsType == DSCredentialsType.GlobalCloud.ToString() || x.DSCredentialsType == DSCredentialsType.Cloud.ToString());
            var retVal = entities?.ToList();
            // An empty match becomes an empty list; only a LiteException reaches the null below.
            return retVal ?? new List<DeviceDSCredentials>();
          }
        }
      }
      catch (LiteException e)
      {
        tracer.ErrorMsg("LiteException occurred", e);
      }
      return null;
    }

    public DSEntropy RetrieveEntropy()
    {
      try
      {
        lock (LiteDBLock.DbLock)
        {
          using (var db = new LiteDatabase(connectionString))
          {
            var collection = db.GetCollection<DSEntropy>(entropyCollectionName);
            var entities = collection.FindAll();
            // The entropy is created on first request and stored, so later calls return that same
            // value. It is Base64 text of the bytes from Encryption.GenerateRandomEntropy.
            if (entities == null || !entities.Any())
            {
              DSEntropy entropy = new DSEntropy()
              {
                Entropy = Convert.ToBase64String(Encryption.GenerateRandomEntropy())
              };
              collection.Insert(entropy);
              return entropy;
            }
            else
            {
              // If several entropy records exist, only the first one returned by the query is
              // used.
              var entropy = entities.FirstOrDefault();
              return entropy;
            }
          }
        }
      }
      catch (LiteException e)
      {
        tracer.ErrorMsg("LiteException occurred", e);
      }
      return null;
    }

    /// <summary>
		/// Drops the database collection. For internal use during testing only.
		/// </summary>
		public void DropCollection()
		{
      // No try/catch here, so a LiteException reaches the caller, unlike the other methods.
      lock (LiteDBLock.DbLock)
      {
        using (var db = new LiteDatabase(connectionString))
        {
          // The entropy collection is kept, so its stored value survives a drop.
          db.DropCollection(collectionName);
        }
      }
		}

    /// <summary>
    /// Nothing is held between calls, so disposing releases no database resources.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
			GC.SuppressFinalize(this);
    }
    /// <summary>
    /// Empty hook that subclasses can override to release their own resources.
    /// </summary>
    protected virtual void Dispose(bool disposing)
		{
		}
	}
}
