/*
 * Stores scheduled discoveries in a LiteDB collection and converts them to and from the domain
 * type through DSScheduledDiscovery. Every method takes the lock on LiteDBLock.DbLock, opens the
 * database, and disposes the handle before returning, so no connection outlives a call. Except in
 * DropCollection, LiteDB errors are logged and rethrown as PersistenceException carrying only the
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Ext.Discovery;
using LiteDB;

namespace IXVEVO.Ralvidor.Connector.Ext.Persist
{
	/// <summary>
	/// A single static lock that every database method in this class takes before opening the file.
	/// </summary>
	public static class LiteDBLock
	{
		public static readonly object DbLock = new object();
	}

	public class ScheduledDiscoveryDS : IScheduledDiscoveryDS
	{
		private static readonly ITracer tracer = InstrumentationFactory.CreateTracer(typeof(ScheduledDiscoveryDS));

		public static readonly string CollectionName = "discoveries";
		public static readonly string ConnectionString = DirectoryFinder.GetDynamicConfigDirectory("ConnectorData.db");

		public IEnumerable<ScheduledDiscovery> RetrieveDiscoveries()
		{
			try
			{
				lock (LiteDBLock.DbLock)
				{
					using (var db = new LiteDatabase(ConnectionString))
					{
						var collection = db.GetCollection<DSScheduledDiscovery>(CollectionName);
						IEnumerable<DSScheduledDiscovery> discoveries = collection.FindAll();
						// ToList runs the query before the database is disposed; returning the
						// lazy sequence would read through a closed handle.
						return discoveries.Select(d => d.ToScheduledDiscovery()).ToList();
					}
				}
			}
			catch (LiteException ex)
			{
				tracer.ErrorMsg("Error trying to retrieve scheduled discoveries", ex);
				throw new PersistenceException(ex.Message);
			}
		}

		public ScheduledDiscovery Create(DeviceDiscoverySettings settings)
		{
			Guard.ArgumentNotNull(settings, nameof(settings));

			// Store and return timestamps in utc time
			DateTime timeStamp = DateTime.UtcNow;

			// The source carries only settings, so Results starts from its default with NextRun
			// unset.
			DSScheduledDiscovery dsDiscovery = new DSScheduledDiscovery(new ScheduledDiscovery
			{
				Settings = settings,

			})
			{
				InsertTime = timeStamp,
				UpdateTime = timeStamp,
			};

			// 1st case of no scheduling info coming down
			// start a discovery immediately
			if (!dsDiscovery.Results.NextRun.HasValue)
			{
				// Uses local time, while InsertTime and UpdateTime are UTC.
				dsDiscovery.Results.NextRun = DateTime.Now;
			}

			try
			{
				lock (LiteDBLock.DbLock)
				{
					using (var db = new LiteDatabase(ConnectionString))
					{
						var collection = db.GetCollection<DSScheduledDiscovery>(CollectionName);
						// LiteDB fills in the integer Id on insert, and the log line and the
						// returned object then carry it.
						collection.Insert(dsDiscovery);
						tracer.InfoMsg("Inserted scheduled discovery with Id: {0}", null, dsDiscovery.Id);
					}
				}
				return dsDiscovery.ToScheduledDiscovery();
			}
			catch (LiteException ex)
			{
				tracer.ErrorMsg("Error trying to create a scheduled discovery", ex);
				throw new PersistenceException(ex.Message);
			}
		}

		public bool UpdateInfo(int id, DiscoveryScheduleInfo info)
		{
			// A null info returns false without opening the database.
			if (info == null)
				return false;

			bool result = false;
			try
			{
				lock (LiteDBLock.DbLock)
				{
					using (var db = new LiteDatabase(ConnectionString))
					{
						var collection = db.GetCollection<DSScheduledDiscovery>(CollectionName);
						var disc = collection.Find(d => d.Id == id).FirstOrDefault();
						if (disc != null)
						{
							disc.UpdateTime = DateTime.UtcNow;
							// Replaces all results at once, so any field left unset on info
							// becomes null or zero rather than keeping its stored value.
							disc.Results = new DSDiscoveryResults
							{
								DevicesFoundCount = info.DeviceFound,
								ElapsedSec = info.ElapsedTime?.TotalSeconds,
								LastRun = info.LastRun,
								NextRun = info.NextRun,
							};
							result = collection.Update(disc);
							if (result)
								tracer.InfoMsg("Updated results for scheduled discovery with Id: {0}", null, disc.Id);
							else
								tracer.WarningMsg("Failed to update scheduled discovery with Id: {0}", null, disc.Id);
						}
					}
				}
			}
			catch (LiteException ex)
			{
				tracer.ErrorMsg("Error trying to update scheduled discovery", ex);
				throw new PersistenceException(ex.Message);
			}

			// False when the id is not found or when Update reports false.
			return result;
		}

		public bool Delete(int id)
		{
			bool result;
			try
			{
				lock (LiteDBLock.DbLock)
				{
					using (var db = new LiteDatabase(ConnectionString))
					{
						var collection = db.GetCollection<DSScheduledDiscovery>(CollectionName);
						// Id is the collection key, so at most one record matches, and the result
						// is true only if that record was removed.
						result = collection.DeleteMany(d => d.Id == id) != 0;
						if (result)
							tracer.InfoMsg("Deleted scheduled discovery with Id: {0}", null, id);
						else
							tracer.WarningMsg("Failed to delete scheduled discovery with Id: {0}", null, id);
					}
				}
			}
			catch (LiteException ex)
			{
				tracer.ErrorMsg("Error trying to delete scheduled discovery", ex);
				throw new PersistenceException(ex.Message);
			}
			return result;
		}

		public void DropCollection()
		{
			// There is no catch here, so a LiteException reaches the caller unwrapped.
			lock (LiteDBLock.DbLock)
			{
				using (var db = new LiteDatabase(ConnectionString))
				{
					db.DropCollection(CollectionName);
				}
			}
		}
	}
}
