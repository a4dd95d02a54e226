/*
 * Declares a public controller with no fields, and its parameterless constructor has an empty
 * body, so construction sets nothing beyond allocating the object.
 */
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference;
using Microsoft.Practices.Prism.Events;
using System.ServiceModel;
using System.Windows;
using System.Windows;


namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    public class AuthenticationController
    {

        #region Constructor

        public AuthenticationController()
        {

        }

        #endregion
    }
}
