/*
 * Declares a public controller with only an explicit parameterless constructor, so creating one
 * sets up no state and calls no service.
 */
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference;
using Microsoft.Practices.Prism.Events;
using Newtonsoft.Json;
using System.Net.Http;
using System.ServiceModel;
using System.Windows;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    public class AllFleetController
    {
        public AllFleetController()
        {

        }

    }
}
