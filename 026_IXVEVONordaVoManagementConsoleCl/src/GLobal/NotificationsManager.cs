using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Events;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Utils;
using IXVEVO.NordaVo.MC.Logging;
using IXVEVO.NordaVo.MC.NotificationManager;
using Microsoft.Practices.Prism.Events;
using System.IO.Packaging;
using System.Xml.Serialization;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller.GLobal
{
    /// <summary>
    /// Static with no members, so it keeps no global notification state.
    /// </summary>
    public static class NotificationsManager
    {

    }
}
