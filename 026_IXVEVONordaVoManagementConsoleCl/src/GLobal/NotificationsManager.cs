/*
 * Declares a static class, which cannot be instantiated, and it has no members.
 */
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using Microsoft.Practices.Prism.Events;
using System.IO.Packaging;
using System.Xml.Serialization;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller.GLobal
{
    public static class NotificationsManager
    {

    }
}
