using System;
using System.Collections.Concurrent;
using System.Linq;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Ext.Web.SDA.Models;
using LiteDB;

namespace IXVEVO.Ralvidor.Connector.Ext.Persist
{
    public class SdaHolderDs : ISdaHolderDs, IDisposable
    {
        #region Private instance fields
        private const string CollectionName = "sdaholder";
        private readonly string connectionString;

        private static readonly ITracer Tracer =
            InstrumentationFactory.CreateTracer(typeof (SdaHolderDs));
        #endregion

        public SdaHolderDs()
        {
            connectionString = DirectoryFinder.GetDynamicConfigDirectory("ConnectorData.db");
            // Each call opens and disposes its own database under the shared static lock, so no
            // connection outlives a call and calls through that lock never overlap on the file.
            lock (LiteDBLock.DbLock)
            {
                using (var db = new LiteDatabase(connectionString))
                {
                    // A LiteException here is only logged, so the instance is still built even if
                    // the indexes were not created.
                    try
                    {                        
                        var col = db.GetCollection<DSSdaHolder>(CollectionName);
                        col.EnsureIndex(x => x.SdaId);
                        col.EnsureIndex(x => x.AnnouncementData);

                        Tracer.VerboseMsg("Connection created.");
                    }
                    catch (LiteException liteEx)
                    {
                        Tracer.ErrorMsg("Exception thrown while initializing data store", liteEx);
                    }
                }
            }
        }

        public bool AddSdaDevice(string sdaId, DeviceAnnouncement announcementData)
        {
            // Only announcementData is checked; sdaId goes to the store as given.
            Guard.ArgumentNotNull(announcementData, nameof(announcementData));
            try
            {
                lock (LiteDBLock.DbLock)
                {
                    using (var db = new LiteDatabase(connectionString))
                    {
                        var col = db.GetCollection<DSSdaHolder>(CollectionName);
                        col.Insert(new DSSdaHolder { SdaId = sdaId, AnnouncementData = announcementData });
                        return true;
                    }
                }
            }
            catch (LiteException liteEx)
            {
                Tracer.ErrorMsg("LiteException occurred", liteEx);
                return false;
            }
        }

        public void RemoveSdaDevice(string sdaId)
        {
            try
            {
                lock (LiteDBLock.DbLock)
                {
                    using (var db = new LiteDatabase(connectionString))
                    {
                        var col = db.GetCollection<DSSdaHolder>(CollectionName);
                        // Removes every document with this SdaId; none matching is a no-op.
                        col.DeleteMany(data => data.SdaId == sdaId);
                    }
                }
            }
            catch (LiteException liteEx)
            {
                Tracer.ErrorMsg("LiteException occurred", liteEx);
            }
        }

        public DSSdaHolder RetrieveSdaDevice(string sdaId)
        {
            try
            {
                lock (LiteDBLock.DbLock)
                {
                    using (var db = new LiteDatabase(connectionString))
                    {
                        var col = db.GetCollection<DSSdaHolder>(CollectionName);
                        var tested = col.Find(doc => doc.SdaId == sdaId);
                        if (tested == null || !tested.Any())
                        {
                            return null;
                        }
                        // If several documents share the SdaId, only the first found is returned.
                        return tested.FirstOrDefault();
                    }
                }
            }
            catch (LiteException liteEx)
            {
                Tracer.ErrorMsg("LiteException occurred", liteEx);
                return null;
            }
        }

        #region Public methods

        /// <summary>         /// This method is to drop the collection       /// </summary>         
        public void DropCollection()
        {
            // Unlike the other members, this has no catch, so a LiteException reaches the caller.
            // The constructor's indexes are dropped too.
            lock (LiteDBLock.DbLock)
            {
                using (var db = new LiteDatabase(connectionString))
                {
                    db.DropCollection(CollectionName);
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// No connection is held between calls, so there is nothing to release.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        #endregion
    }
}
