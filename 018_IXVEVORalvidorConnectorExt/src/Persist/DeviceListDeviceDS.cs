/*
 * Stores device-list records in the "devicelist" collection of a LiteDB file in the dynamic config
 * directory, using IPAddress as a unique key. Every operation takes the shared LiteDBLock.DbLock,
 * opens its own LiteDatabase and disposes it before leaving the lock. Calls are therefore
 * serialized with other code that uses that lock, and no connection is held between calls.
 */
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Ralvidor.Connector.Ext.Persist
{
    public class DeviceListDeviceDS : IDeviceListDeviceDS, IDisposable
    {
        private const string collectionName = "devicelist";
        private readonly string connectionString = DirectoryFinder.GetDynamicConfigDirectory("ConnectorData.db");
        private static readonly ITracer tracer = InstrumentationFactory.CreateTracer(typeof(DeviceListDeviceDS));

        public DeviceListDeviceDS()
        {
            lock (LiteDBLock.DbLock)
            {
                using (var db = new LiteDatabase(connectionString))
                {
                    try
                    {
                        var devices = db.GetCollection<DSDeviceListDevice>(collectionName);
                        // With a unique index, a second record with an IP address that is already
                        // stored is rejected with a LiteException, which is why UpsertDevices
                        // looks up existing records by IP address before inserting.
                        devices.EnsureIndex(x => x.IPAddress, true);
                        tracer.DebugMsg("DeviceListDeviceDS Connection created.");
                    }
                    catch (LiteException ex)
                    {
                        tracer.ErrorMsg("Exception thrown while initializing data store", ex);
                    }
                }
            }
        }

        public void UpsertDevices(IReadOnlyCollection<DSDeviceListDevice> devices)
        {
            Guard.ArgumentNotNull(devices, "devices");

            lock (LiteDBLock.DbLock)
            {
                try
                {
                    using (var db = new LiteDatabase(connectionString))
                    {
                        var mCollection = db.GetCollection<DSDeviceListDevice>(collectionName);

                        if (mCollection != null)
                        {
                            // Read once, so every record written in one call shares the same
                            // timestamp.
                            var currentTime = DateTime.UtcNow;

                            // A LiteException partway through ends the loop, so it is logged once
                            // and the remaining devices are not written. Duplicate IP addresses
                            // within a batch are handled in order: the first is inserted, and the
                            // later one finds it and updates it.
                            foreach (var device in devices)
                            {
                                var dev = device;
                                var mDev = mCollection.Find(d => d.IPAddress == dev.IPAddress)?.FirstOrDefault();

                                if (mDev == null)
                                {
                                    dev.InsertTime = currentTime;
                                    dev.UpdateTime = currentTime;
                                    mCollection.Insert(dev);
                                    continue;
                                }

                                // Taking the stored Id makes Update replace that document, and
                                // keeping its InsertTime preserves when the record was first
                                // inserted; the caller's objects are changed in place. Example: a
                                // device stored at 10:00 and upserted at 12:00 keeps InsertTime
                                // 10:00 and gets UpdateTime 12:00.
                                dev.Id = mDev.Id;
                                dev.InsertTime = mDev.InsertTime;
                                dev.UpdateTime = currentTime;
                                mCollection.Update(dev);
                            }
                        }
                    }
                }
                catch (LiteException ex)
                {
                    tracer.ErrorMsg("Exception while upserting device", ex);
                }
            }
        }

        public IReadOnlyCollection<DSDeviceListDevice> RetrieveDevices()
        {
            lock (LiteDBLock.DbLock)
            {
                using (var db = new LiteDatabase(connectionString))
                {
                    var dbCollection = db.GetCollection<DSDeviceListDevice>(collectionName);
                    var devices = dbCollection?.FindAll();

                    if (devices == null)
                    {
                        tracer.WarningMsg("No devices were found.");
                        return new List<DSDeviceListDevice>();
                    }

                    tracer.DebugMsg("Retrieved {0} devices from database.", null, devices.Count());
                    // ToList runs the query before the database is disposed at the end of the
                    // using block, so the caller never reads from a closed database. An empty
                    // collection gives an empty list.
                    return devices.ToList();
                }
            }
        }

        public void RemoveDevices(IReadOnlyCollection<DSDeviceListDevice> devices)
        {
            Guard.ArgumentNotNull(devices, "devices");

            lock (LiteDBLock.DbLock)
            {
                try
                {
                    using (var db = new LiteDatabase(connectionString))
                    {
                        var dbCollection = db.GetCollection<DSDeviceListDevice>(collectionName);

                        // Records are matched by IP address alone; the Id and the other fields of
                        // the passed devices play no part.
                        foreach (var mDev in devices)
                        {
                            // Delete returns how many records matched; zero converts to false. A
                            // device with no stored record is logged and skipped.
                            if (!Convert.ToBoolean(dbCollection.DeleteMany(d => d.IPAddress == mDev.IPAddress)))
                            {
                                tracer.ErrorMsg("Failed to remove device {0}", null, mDev.IPAddress);
                                continue;
                            }

                            tracer.InfoMsg("Removed device {0}", null, mDev.IPAddress);
                        }
                    }
                }
                catch (LiteException ex)
                {
                    tracer.ErrorMsg("Exception while removing device", ex);
                }
            }
        }

        public void DropCollection()
        {
            lock (LiteDBLock.DbLock)
            {
                using (var db = new LiteDatabase(connectionString))
                {
                    // Removes every stored record. Like RetrieveDevices, this method has no catch,
                    // so a LiteException reaches the caller.
                    db.DropCollection(collectionName);
                }
            }

        }

        #region IDisposable Support
        /// <summary>
        /// Nothing to release, because no connection outlives a single method call.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
        #endregion

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }

}
