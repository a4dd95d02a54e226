/*
 * Holds whether Okay was chosen plus a string value; IsOkaySelected starts false.
 */
namespace IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad
{
    public class OkayCancelResponsePayLoad
    {
        public bool IsOkaySelected { get; set; }
        public string StringValue { get; set; }
    }
}
