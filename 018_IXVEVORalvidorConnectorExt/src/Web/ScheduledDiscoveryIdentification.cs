namespace IXVEVO.Ralvidor.Connector.Ext.Web
{
    /// <summary>
    /// Carries the id of a schedule created by a Post request.
    /// </summary>
    public class ScheduledDiscoveryIdentification
    {
        public int ScheduleId
        {
            get; set;
        }
    }
}
