/*
 * Four registration-status payload codes with explicit values 0 to 3, which stay fixed if members
 * are reordered.
 */
namespace IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad
{
   public enum JAMRegistrationStatusPayloadEnum
    {
        RegistrationDetailForRegisterClient = 0,
        RegistrationStatusForJAM = 1,
        NotifyJAMRegistrationDetail = 2,
        NotifyJAMVersionStateDetail = 3,
    }
}
