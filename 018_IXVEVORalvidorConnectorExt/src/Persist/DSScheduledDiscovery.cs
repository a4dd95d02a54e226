/*
 * Maps a scheduled discovery to a storage shape and back. Enum settings are stored as their names,
 * and elapsed time is stored as seconds. The constructor copies only the parts present on the
 * source and otherwise keeps the defaults. ToScheduledDiscovery rebuilds the domain object from
 * the stored strings and numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Ralvidor.Connector.Ext.Discovery;

namespace IXVEVO.Ralvidor.Connector.Ext.Persist
{
	public class DSScheduledDiscovery
	{
		public DSScheduledDiscovery() { }

		public DSScheduledDiscovery(ScheduledDiscovery discovery)
		{
			// A null source leaves the default Settings and Results from the property
			// initializers.
			if (discovery == null)
				return;

			Id = discovery.ScheduleId;
			if (discovery.Settings != null)
			{
				Settings = new DSDiscoverySettings
				{
					DiscoveryType = discovery.Settings.DiscoveryType.ToString(),
					Recurrence = discovery.Settings.Recurrence.ToString()
				};
				if (discovery.Settings.AddressRanges != null)
				{
					// The projection is lazy, so it reads the source ranges each time IPRanges is
					// enumerated.
					Settings.IPRanges = discovery.Settings.AddressRanges.Select(r => new DSAddressRange
					{
						Start = r.StartAddress,
						End = r.EndAddress
					});
				}
			}
			if (discovery.Info != null)
			{
				// A TimeSpan of 90 seconds is stored as ElapsedSec 90.0, and a null ElapsedTime
				// stays null.
				Results = new DSDiscoveryResults
				{
					DevicesFoundCount = discovery.Info.DeviceFound,
					ElapsedSec = discovery.Info.ElapsedTime?.TotalSeconds,
					LastRun = discovery.Info.LastRun,
					NextRun = discovery.Info.NextRun,
				};
			}
		}

		/// <summary>
		/// Expects Settings, Settings.IPRanges and Results to be non-null; the property defaults
		/// supply them when the source lacked them.
		/// </summary>
		public ScheduledDiscovery ToScheduledDiscovery()
		{
			DiscoveryType discType;
			// A name that does not parse, null included, falls back to Unknown instead of failing.
			if (!Enum.TryParse(Settings.DiscoveryType, out discType))
				discType = DiscoveryType.Unknown;

			DiscoveryRecurrence recurrence;
			if (!Enum.TryParse(Settings.Recurrence, out recurrence))
				recurrence = DiscoveryRecurrence.Unknown;

			return new ScheduledDiscovery
			{
				ScheduleId = Id,
				Settings = new DeviceDiscoverySettings
				{
					DiscoveryType = discType,
					Recurrence = recurrence,
					AddressRanges = Settings.IPRanges.Select(r => new IPAddressRange
					{
						StartAddress = r.Start,
						EndAddress = r.End
					}).ToList()
				},
				Info = new DiscoveryScheduleInfo
				{
					DeviceFound = Results.DevicesFoundCount,
					ElapsedTime = Results.ElapsedSec == null ? (TimeSpan?)null : TimeSpan.FromSeconds(Results.ElapsedSec.Value),
					LastRun = Results.LastRun,
					NextRun = Results.NextRun,
				}
			};
		}

		public int Id { get; set; }

		public DateTime? InsertTime { get; set; }

		public DateTime? UpdateTime { get; set; }

		public DSDiscoverySettings Settings { get; set; } = new DSDiscoverySettings();

		public DSDiscoveryResults Results { get; set; } = new DSDiscoveryResults();
	}

	public class DSDiscoverySettings
	{
		public string DiscoveryType { get; set; }

		public string Recurrence { get; set; }

		/// <summary>
		/// Starts as an empty list, so a record without ranges round-trips to an empty
		/// AddressRanges.
		/// </summary>
		public IEnumerable<DSAddressRange> IPRanges { get; set; } = new List<DSAddressRange>();
	}

	public class DSAddressRange
	{
		public string Start { get; set; }

		public string End { get; set; }
	}

	public class DSDiscoveryResults
	{
		public DateTime? NextRun { get; set; }

		public DateTime? LastRun { get; set; }

		public int DevicesFoundCount { get; set; }

		public double? ElapsedSec { get; set; }
	}
}
