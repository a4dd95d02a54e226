using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Constants;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Utils;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Events;
using System.ServiceModel;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.ModelObjects;
using System.Xml.Serialization.Configuration;
using System.Data.SqlClient;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Utils;
using System.ComponentModel.Design;
using System.Net.Http;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.HttpClient;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.Constants;
using Microsoft.Practices.Prism.Events;
using IXVEVO.NordaVo.MC.Logging;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    /// <summary>
    /// Keeps no user or role data, so all role checks must rely on values passed to the services.
    /// </summary>
    public class UsersController
    {

        #region Constructor

        /// <summary>
        /// Does nothing, so it can be constructed before any login or service setup.
        /// </summary>
        public UsersController()
        {
        }

        #endregion
    }
}
