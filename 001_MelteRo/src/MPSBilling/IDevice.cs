/*
 * Declares a device reached by address. It has calls to create and destroy an SNMP manager and to
 * query composite OIDs, and getters for model, firmware and serial number. It also has Pile
 * collections for toners, consumables, page counts, logs and EIO data, each declared twice, with
 * and without a Pile suffix.
 */
using System;

namespace MPSBilling
{
	public interface IDevice
	{

		void CreateSnmpMgr();
		void DestroySnmpMgr();
		void QueryCompositeSnmpOidsValues();

		String GetModelName();

		String GetFwVersion();
		String GetFwDateCode();
		String GetModelNumber();

		String GetSerialNumber();
		EapNetworkLib.DeviceAddress Address { get; }
		MPSBilling.Pile TonerInfos { get; }
		MPSBilling.Pile Consumables { get; }
		MPSBilling.Pile PageCounts { get; }
		MPSBilling.Pile DeviceLog { get; }
		MPSBilling.Pile EioInfo { get; }
		MPSBilling.Pile PageCountsPile { get; }
		bool IsHPDevice { get; }
		MPSBilling.Pile TonerInfoPile { get; }
		MPSBilling.Pile ConsumablesPile { get; }
		MPSBilling.Pile DeviceLogPile { get; }
		MPSBilling.Pile EioInfoPile { get; }
	}
}
