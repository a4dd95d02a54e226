/*
 * Device data for billing. It exposes firmware version and date code, model number, and Piles of
 * toner, consumable, page count and EIO data, each offered under two property names.
 * DestroySnmpMgr disposes of the device's SNMP manager.
 */
namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// Device Protocol Native C# version
    /// </summary>
    public interface IDevice
    {
        string GetFwVersion();
        string GetFwDateCode();
        string GetModelNumber();
        Pile TonerInfos { get; }
        Pile Consumables { get; }
        Pile PageCounts { get; }
        Pile EioInfo { get; }
        Pile PageCountsPile { get; }
        Pile TonerInfoPile { get; }
        Pile ConsumablesPile { get; }
        Pile EioInfoPile { get; }
        void DestroySnmpMgr();
    }
}
