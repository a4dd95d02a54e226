/*
 * Declares a public controller type with no fields, methods or explicit constructor.
 */
using System.Windows;
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using Microsoft.Practices.Prism.Events;
using System.Net.Http;
using System.ServiceModel;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    public class ConnectorEventController
    {
    }
}
