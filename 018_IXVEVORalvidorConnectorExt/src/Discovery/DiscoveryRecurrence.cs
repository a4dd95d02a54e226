/*
 * How often a discovery repeats, from once or every five minutes up to monthly, or none.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.Discovery
{
    public enum DiscoveryRecurrence
    {
        Unknown,
        Once,
        EveryTwelveHours,
        Daily,
        EveryThreeDays,
        Weekly,
        Monthly,
        FiveMinutes,
        None
    }
}
