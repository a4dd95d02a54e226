using IXVEVO.NordaVo.ManagementConsole.Client.Common.Constants;
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.ModelObjects;
using Microsoft.Practices.Prism.Events;
using System.Data.SqlClient;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Utils;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.Constants;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
   /// <summary>
   /// Holds no connection or license data, so instances need no disposal.
   /// </summary>
   public class LicenseController
    {

    }
}
