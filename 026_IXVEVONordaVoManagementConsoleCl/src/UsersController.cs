/*
 * Declares a public controller whose only member is an explicit parameterless constructor with an
 * empty body, so creating one sets no state and contacts no service.
 */
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference;
using System.ServiceModel;
using System.Xml.Serialization.Configuration;
using System.Data.SqlClient;
using System.ComponentModel.Design;
using System.Net.Http;
using Microsoft.Practices.Prism.Events;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    public class UsersController
    {

        #region Constructor

        public UsersController()
        {
        }

        #endregion
    }
}
